/*
 * Registers named window messages with Windows and records each id-to-name pair in one static
 * dictionary. MessageWindow hooks a WPF window's message procedure and raises CustomMessage with
 * the name whenever an incoming message id is in that dictionary. Because the dictionary is
 * shared, a name registered through any MessageWindow or through WindowProcUtil is reported by
 * every hooked window.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace EvtaRia.Misc
{
    public class CustomMessageArgs : EventArgs
    {
        public string MessageId { get; set; }
    }

    /// <summary>Registered window messages by name (RegisterWindowMessage), shared by every window.</summary>
    public static class WindowProcUtil
    {
        internal static readonly Dictionary<int, string> Registered = new Dictionary<int, string>();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string name);

        public static int RegisterCustomMessages(string name)
        {
            // RegisterWindowMessage returns the same id for the same name system-wide, so
            // registering a name again just rewrites the same pair.
            int id = RegisterWindowMessage(name);
            lock (Registered) Registered[id] = name;
            return id;
        }
    }

    /// <summary>Listens on a window's message loop and raises CustomMessage for registered messages.</summary>
    public sealed class MessageWindow : IDisposable
    {
        private HwndSource _source;

        public MessageWindow(Window window)
        {
            // If the window has no handle yet, hooking waits for SourceInitialized, when its
            // HwndSource exists.
            if (new WindowInteropHelper(window).Handle != IntPtr.Zero) Hook(window);
            else window.SourceInitialized += (_, __) => Hook(window);
        }

        public event EventHandler<CustomMessageArgs> CustomMessage;

        public void RegisterCustomMessages(string name) => WindowProcUtil.RegisterCustomMessages(name);

        private void Hook(Window window)
        {
            _source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
            _source?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            string name;
            lock (WindowProcUtil.Registered) WindowProcUtil.Registered.TryGetValue(msg, out name);
            if (name != null) CustomMessage?.Invoke(this, new CustomMessageArgs { MessageId = name });
            // handled stays false and zero is returned, so the window still processes every
            // message, registered or not.
            return IntPtr.Zero;
        }

        public void Dispose() => _source?.RemoveHook(WndProc);
    }
}
