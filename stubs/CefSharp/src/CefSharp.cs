// Stand-in for CefSharp and CefSharp.Wpf (the Chromium renderer; not served by the registry, and a browser engine is
// not rebuilt here), written from its callers in QualaFen (BrowserContainer, WebPageDialog, the chart handlers,
// SuppressContextMenuHandler, AppStartup.Window). ChromiumWebBrowser is a plain control: it keeps the address it is
// given, loads nothing, runs no script and raises no events of its own, so the chart pages stay blank.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp
{
    public interface IWebBrowser { }

    public interface IBrowser
    {
        bool IsDisposed { get; }
        IFrame MainFrame { get; }
    }

    public interface IFrame
    {
        bool IsValid { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IContextMenuParams { }

    public interface IRunContextMenuCallback { }

    public interface IMenuModel
    {
        bool Clear();
    }

    public enum CefMenuCommand { }

    public enum CefEventFlags { }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public enum LogSeverity { Info, Warning, Error }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public LogSeverity Level { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public int Line { get; set; }
    }

    public class BrowserSettings
    {
        public int WindowlessFrameRate { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        bool IsBound(string name);
        void Register(string name, object objectToBind, bool isAsync = false);
    }

    public class CefSettings
    {
        public string CachePath { get; set; }
    }

    /// <summary>The engine's global start; the stand-in only records that it was started.</summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings) => IsInitialized = true;
    }
}

namespace CefSharp.Wpf
{
    using System.Collections.Generic;

    public class ChromiumWebBrowser : ContentControl, IWebBrowser, IDisposable
    {
        public BrowserSettings BrowserSettings { get; } = new BrowserSettings();
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new ObjectRepository();
        public IContextMenuHandler MenuHandler { get; set; }
        public string Address { get; set; }
        public bool IsBrowserInitialized => false;
        public bool IsDisposed { get; private set; }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public event DependencyPropertyChangedEventHandler TitleChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        /// <summary>No engine, so there is no browser behind the control.</summary>
        public IBrowser GetBrowser() => null;

        public void Load(string url) => Address = url;
        public void LoadUrl(string url) => Address = url;
        public Task LoadUrlAsync(string url)
        {
            Address = url;
            return Task.CompletedTask;
        }

        public void Reload() { }
        public void ExecuteScriptAsync(string script) { }
        public void ExecuteScript(string script) { }
        public void Dispose() => IsDisposed = true;

        private sealed class ObjectRepository : IJavascriptObjectRepository
        {
            private readonly Dictionary<string, object> _bound = new Dictionary<string, object>();
            public bool IsBound(string name) => _bound.ContainsKey(name);
            public void Register(string name, object objectToBind, bool isAsync = false) => _bound[name] = objectToBind;
        }
    }
}
