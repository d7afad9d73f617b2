using System;
using System.Collections.Generic;
using CalnoLia.Abstractions;
using CalnoLia.Modules.네이버게시글조회기;

namespace CalnoLia.Examples.Host;

/// <summary>
/// The shortest host: loads the module as the launcher does and hands it the host context.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        var module = new Module();
        module.Execute(new Dictionary<string, object?>
        {
            [HostContextKeys.ApiBaseUrl] = args.Length > 0 ? args[0] : "http://127.0.0.1:5100",
            [HostContextKeys.Hwid] = Environment.MachineName,
            [HostContextKeys.ModuleId] = module.AppName,
            [HostContextKeys.DisplayName] = module.AppName,
        });
    }
}
