/*
 * Defines command-line options for the CommandLineParser library, plus a small record of
 * per-market chart state. The browse verb is marked as the default, so it applies when no verb is
 * given, and it is hidden from help output.
 */
using Ixvanix.Common.Models;
using CommandLine;
using EvtaRia.ViewModels;

namespace Ixvanix.App.Models
{
    [Verb("browse", true, Hidden = true, HelpText = "Opens app for browsing")]
    public class BrowseVerb : LaunchVerb
    {
        /// <summary>
        /// First positional argument after the verb.
        /// </summary>
        [Value(0)]
        public string LocalPath { get; set; }

        [Option("test-mode", Hidden = true)]
        public bool TestMode { get; set; }

        [Option("simulate-first-launch", Hidden = true)]
        public bool SimulateFirstLaunch { get; set; }

        [Option("squirrel-install")]
        public bool SquirrelInstall { get; set; }

        [Option("squirrel-updated")]
        public bool SquirrelUpdated { get; set; }

        [Option("squirrel-uninstall")]
        public bool SquirrelUninstall { get; set; }

        [Option("settings-page")]
        public string SettingsPageToOpen { get; set; }

        [Option("bad-shortcut-detected")]
        public bool BadShortcutDetected { get; set; }

        /// <summary>
        /// Has no parser attribute, so only code sets it, never the command line.
        /// </summary>
        public DialogViewModel PageToOpen { get; set; }
    }

    class MarketProps
    {
        public string MarketId { get; set; }

        public bool IsFavorite { get; set; }

        public string ChartResolution { get; set; }

        public string ChartState { get; set; }
    }
}
