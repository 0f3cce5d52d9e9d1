// Stand-in for Squirrel's UpdateManager (the installer/update framework and its release server; not served by the
// registry and not rebuilt), written from its callers in QualaFen: SettingsStore (the update checker) and
// CommonSettingsViewModel. There is no installer here: UpdateApp applies nothing; RestartAppWhenExited is real.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Squirrel
{
    public class UpdateManager : IDisposable
    {
        public UpdateManager(string updateUrl)
        {
        }

        /// <summary>Would download and install the release the server offers; the stand-in has no installer, so nothing changes.</summary>
        public Task UpdateApp() => Task.CompletedTask;

        public void Dispose() { }

        /// <summary>Starts the program again, with the same arguments, once this process exits.</summary>
        public static Task RestartAppWhenExited()
        {
            var exe = Assembly.GetEntryAssembly()?.Location;
            var args = string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(a => "\"" + a + "\""));
            if (exe != null)
                AppDomain.CurrentDomain.ProcessExit += (_, __) => Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false });
            return Task.CompletedTask;
        }
    }
}
