namespace CalnoLia.Abstractions;

/// <summary>
/// Keys of the host context, an <c>IReadOnlyDictionary&lt;string, object?&gt;</c> that the launcher
/// hands to <see cref="IAppModule.Execute"/>.
/// </summary>
public static class HostContextKeys
{
    public const string ApiBaseUrl = "ApiBaseUrl";
    public const string Hwid = "Hwid";
    public const string ModuleId = "ModuleId";
    public const string DisplayName = "DisplayName";
    public const string IconDataUrl = "IconDataUrl";
}
