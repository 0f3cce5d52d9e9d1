using Ixvanix.Common.Implementation;
using Ixvanix.Common.Localization;
using Ixvanix.Common.Models;
using CommandLine;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
namespace QualaFen.Views
{
    public sealed class EntryApplication : Application, IComponentConnector
    {
        private static readonly IntPtr PerMonitorAwareV2Context = new IntPtr(-4);

        private bool contentLoaded;

        [DllImport("user32.dll", EntryPoint = "SetProcessDpiAwarenessContext")]
        private static extern bool SetProcessDpiAwarenessContext(IntPtr value);

        [DllImport("shcore.dll", EntryPoint = "SetProcessDpiAwareness")]
        private static extern int SetProcessDpiAwareness(int value);

        [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
        private static extern bool SetProcessDPIAware();

        public EntryApplication()
        {
            Loc.CaptureOsCulture();
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            AppDomain.CurrentDomain.UnhandledException += EntryApplication.OnUnhandledException;
            Application.Current.DispatcherUnhandledException += EntryApplication.OnDispatcherUnhandledException;
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                AppInfoProvider.Set(AppInfoService.Create());
                this.StartProfileOptimization();
                EntryApplication.SetDpiAwareness();
                ParserResult<object> result = Parser.Default.ParseArguments(e.Args, EntryApplication.GetLaunchVerbTypes());
                if (result.WithParsed<LaunchVerb>(LaunchDispatcher.Dispatch).Errors.Any())
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                CrashReporter.Report(ex, "FATAL");
                Application.Current.Shutdown();
            }
        }

        private static void SetDpiAwareness()
        {
            try
            {
                if (EntryApplication.SetProcessDpiAwarenessContext(EntryApplication.PerMonitorAwareV2Context))
                {
                    return;
                }
            }
            catch (EntryPointNotFoundException)
            {
            }
            catch (DllNotFoundException)
            {
            }
            try
            {
                EntryApplication.SetProcessDpiAwareness(2);
                return;
            }
            catch (EntryPointNotFoundException)
            {
            }
            catch (DllNotFoundException)
            {
            }
            try
            {
                EntryApplication.SetProcessDPIAware();
            }
            catch (EntryPointNotFoundException)
            {
            }
            catch (DllNotFoundException)
            {
            }
        }

        private static Type[] GetLaunchVerbTypes()
        {
            return Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetCustomAttribute<LaunchVerbAttribute>() != null).ToArray();
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                ErrorLogger.LogError("FATAL", exception);
            }
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception != null)
            {
                ErrorLogger.LogError("DOMAIN UNHANDLED", e.Exception);
            }
            e.Handled = true;
        }

        private void StartProfileOptimization()
        {
            try
            {
                string profileRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QualaFen");
                Directory.CreateDirectory(profileRoot);
                ProfileOptimization.SetProfileRoot(profileRoot);
                ProfileOptimization.StartProfile("StartupProfile");
            }
            catch (Exception)
            {
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator = new Uri("/QualaFen;component/app.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this.contentLoaded = true;
        }
    }
}
