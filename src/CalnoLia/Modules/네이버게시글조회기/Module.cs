/*
 * Host entry point that reads settings from a string-keyed context dictionary with fallbacks, then
 * opens the lookup window modally while the main window is hidden. The main window is shown and
 * activated again once the dialog closes. Terminate closes an open window through its dispatcher,
 * so it can be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CalnoLia.Abstractions;

namespace CalnoLia.Modules.네이버게시글조회기;

public sealed class Module : IAppModule
{
    private GeneratedWindow? _window;

    public string AppName => "네이버게시글조회기";

    public void Execute(object context)
    {
        // Each missing or null key falls back: a local API address, the machine name as the
        // hardware ID, and the app name for both module ID and title. The icon stays null.
        var apiBaseUrl = ReadString(context, HostContextKeys.ApiBaseUrl) ?? "http://127.0.0.1:5100";
        var hwid = ReadString(context, HostContextKeys.Hwid) ?? Environment.MachineName;
        var moduleId = ReadString(context, HostContextKeys.ModuleId) ?? AppName;
        var displayName = ReadString(context, HostContextKeys.DisplayName) ?? AppName;
        var iconDataUrl = ReadString(context, HostContextKeys.IconDataUrl);
        var owner = Application.Current?.MainWindow;

        _window = new GeneratedWindow();
        _window.Owner = owner;
        _window.ApplyHostContext(displayName, iconDataUrl, apiBaseUrl, hwid, moduleId);

        // The main window is hidden only after the dialog is set up, and the finally block shows
        // it again even if ShowDialog throws.
        owner?.Hide();

        try
        {
            _window.ShowDialog();
        }
        finally
        {
            if (owner is not null)
            {
                owner.Show();
                owner.Activate();
            }
        }
    }

    /// <summary>
    /// Does nothing if no window was ever shown. Invoke runs Close on the window's own thread, and
    /// _window is cleared even if Close throws.
    /// </summary>
    public void Terminate()
    {
        if (_window is null)
        {
            return;
        }

        try
        {
            _window.Dispatcher.Invoke(() => _window.Close());
        }
        finally
        {
            _window = null;
        }
    }

    /// <summary>
    /// Returns null unless context implements IReadOnlyDictionary&lt;string, object?&gt; and holds
    /// a non-null value for the key. Non-string values come back through ToString.
    /// </summary>
    private static string? ReadString(object? context, string key)
    {
        if (context is not IReadOnlyDictionary<string, object?> values)
        {
            return null;
        }

        return values.TryGetValue(key, out var value) && value is not null ? value.ToString() : null;
    }
}
