/*
 * Stores the launch verb in a shared static field, then runs startup only for browse verbs. A
 * cancellation shuts the WPF application down; any other exception is reported as fatal before
 * shutdown.
 */
using System;
using Ixvanix.App.Models;
using Ixvanix.Common.Models;

public static class LaunchDispatcher
{
    public static LaunchVerb currentVerb;

    public static void Dispatch(LaunchVerb verb)
    {
        currentVerb = verb;

        //determine the launch type and configure the application
        AppStartup logic = verb is BrowseVerb ? new AppStartup() : null;

        //execute the launch
        try
        {
            logic?.HandleLaunch(verb);
        }
        catch (OperationCanceledException)
        {
            System.Windows.Application.Current?.Shutdown();
        }
        catch (Exception e)
        {
            CrashReporter.Report(e, "FATAL");
            System.Windows.Application.Current?.Shutdown();
        }
    }
}
