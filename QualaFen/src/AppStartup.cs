using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.App.Models;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Misc;
using Ixvanix.Common.Models;
using Mcp.Bridge;
using Newtonsoft.Json.Linq;

[assembly: InternalsVisibleTo("QualaFen.Tests")]

/// <summary>
/// A browse launch (LaunchDispatcher): the mode from the command line, the outdated-shortcut check, one instance per
/// data folder, the container, the scheduler, then the window (AppStartup.Window.cs).
/// </summary>
public sealed partial class AppStartup
{
    public void HandleLaunch(LaunchVerb verb)
    {
        var browse = (BrowseVerb)verb;
        Start(browse, AppDomain.CurrentDomain.BaseDirectory);
        ShowWindow(browse);
    }

    partial void ShowWindow(BrowseVerb verb);

    /// <summary>
    /// The launch up to the window. Squirrel runs the app with its flags when it installs, updates or removes it:
    /// such a run starts nothing.
    /// </summary>
    internal static void Start(BrowseVerb verb, string baseDirectory)
    {
        ApplyMode(verb);
        if (verb.SquirrelInstall || verb.SquirrelUpdated || verb.SquirrelUninstall)
            throw new OperationCanceledException("Squirrel event");
        OutdatedShortcutChecker.CheckForOutdatedShortcut();
        WaitForOtherInstance(AppInfoProvider.Instance.DataDir);
        InitializeContainer(baseDirectory);
        // Waited for off the UI thread, whose dispatcher the awaits inside would otherwise wait for.
        Task.Run(() => ContainerService.GetContainer().Resolve<ISchedulerService>().Start()).Wait();
    }

    /// <summary>
    /// --test-mode and --simulate-first-launch choose the data folder (AppInfoService); --settings-page opens that
    /// page alone instead of the main window.
    /// </summary>
    internal static void ApplyMode(BrowseVerb verb)
    {
        Global.LaunchVerb = verb;
        Global.IsTestMode = verb.TestMode;
        Global.SimulateFirstLaunch = verb.SimulateFirstLaunch;
        Global.IsMainMode = string.IsNullOrEmpty(verb.SettingsPageToOpen);
    }

    /// <summary>
    /// Another QualaFen on this data folder that answers is brought forward (/app/showwindow) and this one quits;
    /// one that is shutting down is waited for (SingleInstanceGuard, up to 30 s).
    /// </summary>
    internal static void WaitForOtherInstance(string dataDir)
    {
        if (Utilities.CountRunningQualaFens() > 1 && ShowOtherInstance(dataDir))
            throw new OperationCanceledException("Another instance runs on this data folder");
        SingleInstanceGuard.WaitForInstance(dataDir, () => Utilities.CountRunningQualaFens() <= 1);
    }

    /// <summary>
    /// The running instance is found through the discovery file its HTTP server writes to the data folder.
    /// </summary>
    private static bool ShowOtherInstance(string dataDir)
    {
        var url = (string)BridgeDiscovery.Read<JObject>(dataDir, BridgeDiscovery.DiscoveryFileName)?["Url"];
        if (url == null) return false;
        try
        {
            using var client = new RalroRel.HttpClient(url + "/app/showwindow", "GET");
            return Task.Run(() => client.GetResponseAsync(true)).Wait(TimeSpan.FromSeconds(5)) && client.ResponseText == "OK";
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The container of the Ixvanix assemblies beside the app (services, requests, common), the app's own
    /// registrations and handlers, and the plug-ins of the module folders there (Modules/Exchanges, Orders, Services).
    /// </summary>
    internal static void InitializeContainer(string baseDirectory)
    {
        foreach (var file in Directory.GetFiles(baseDirectory, "Ixvanix.*.dll"))
            Assembly.Load(AssemblyName.GetAssemblyName(file));
        ContainerService.Initialize(new[] { "Exchanges", "Orders", "Services" }
            .Select(kind => Path.Combine(baseDirectory, "Modules", kind)).Where(Directory.Exists).ToArray());
    }
}
