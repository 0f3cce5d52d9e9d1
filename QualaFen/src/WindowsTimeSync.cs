using System;
using System.Runtime.InteropServices;

/// <summary>
/// Windows API calls: the clock sync of the Windows Time service, and the foreground window and key events the
/// UI automation sends. Elsewhere the libraries are missing and each call throws DllNotFoundException.
/// </summary>
internal static class WindowsTimeSync
{
    /// <summary>
    /// Asks the time service of the computer to resync now; flags 8 = update the configuration and resync.
    /// </summary>
    [DllImport("w32time.dll", EntryPoint = "W32TimeSyncNow", CharSet = CharSet.Unicode)]
    public static extern uint SyncTime(string computerName, bool wait, uint flags);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);
}
