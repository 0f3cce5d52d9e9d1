using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixvanix.Common.Localization;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

namespace Ixvanix.App.ViewModels.Mcp
{
    /// <summary>
    /// Picks an MCP client, connects it and shows the matching
    /// per-client instructions to paste into its "Add MCP Server" form.
    /// </summary>
    internal class McpConnectDialogViewModel : DialogViewModel<McpConnectDialog>
    {
        private McpServerEntry _selected;
        private string _resultMessage;
        private bool _resultIsError;
        private bool _showManualSteps;

        public McpConnectDialogViewModel()
        {
            // An empty catalog leaves Selected null, which every dependent property handles.
            Clients = new ObservableCollection<McpServerEntry>(McpClientCatalog.GetClients());
            // prefer a client that already has this MCP connected, otherwise the first found one
            Selected = Clients.FirstOrDefault(c => McpConfigService.IsRegistered(c)) ?? Clients.FirstOrDefault();
        }

        public override string Title => Loc.Get("Mcp.Connect.Title");

        // Esc closes the dialog
        protected override ICommand EscCommand => CloseCommand;

        protected override bool IsFocused() => Dialog.IsKeyboardFocusWithin;

        protected override Task OnLoaded()
        {
            GuiUtils.Invoke(() =>
            {
                Dialog.Focusable = true;
                Dialog.Focus();
            });
            return base.OnLoaded();
        }

        public ObservableCollection<McpServerEntry> Clients { get; }

        public McpServerEntry Selected
        {
            get => _selected;
            set
            {
                // Changing the client clears the previous result and collapses the manual steps.
                _selected = value;
                _resultMessage = null;
                _resultIsError = false;
                _showManualSteps = false;
                RaiseAll();
            }
        }

        // string binding target for the client picker ComboBox
        public string SelectedId
        {
            get => Selected?.Id;
            set
            {
                // Unknown ids are ignored so the selection never becomes null through the picker.
                var client = Clients.FirstOrDefault(c => c.Id == value);
                if (client != null)
                    Selected = client;
            }
        }

        public bool IsAutomatic => Selected != null && Selected.GetTransport() == McpConnectionMode.Automatic;
        public bool IsCommand => Selected != null && Selected.GetTransport() == McpConnectionMode.Command;
        public bool IsManual => Selected != null && Selected.GetTransport() == McpConnectionMode.Manual;

        // steps panel shows by default for manual clients; otherwise it stays collapsed
        // behind "Show manual setup" until the user opts in or a connect attempt fails
        public bool AreStepsVisible => this.IsManual || this._showManualSteps;

        /// <summary>
        /// Offered only for automatic clients, and hidden once the steps are already shown.
        /// </summary>
        public bool CanShowManualSteps => this.IsAutomatic && !this._showManualSteps;

        public IEnumerable<string> Steps => Selected?.Steps ?? new List<string>();

        public string Snippet => Selected?.Snippet;

        public string Command => Selected?.Command;

        public string ConfigPath => Selected?.GetConfigPath();

        public bool HasConfigPath => !string.IsNullOrEmpty(Selected?.GetConfigPath());

        // displayed path of the client's config file (null when the client has none)
        public string ConfigPathLabel =>
            this.HasConfigPath ? Loc.Get("Mcp.Connect.Auto.Path", Selected.GetConfigPath()) : null;

        public bool IsSelectedInstalled => Selected != null && Selected.IsInstalled();

        // shown for a client that isn't installed, except the generic "other" entry
        public string NotInstalledHint => Selected != null && !Selected.IsInstalled() && Selected.Id != "other"
            ? Loc.Get("Mcp.Connect.NotInstalled.Hint", Selected.DisplayName)
            : null;

        // "Get it" button: shown when the client has a home page and isn't installed yet
        public bool HasHomeUrl => !string.IsNullOrEmpty(Selected?.GetHomeUrl()) && !IsSelectedInstalled;

        public string GetItLabel => Selected != null
            ? Loc.Get("Mcp.Connect.Get", Selected.DisplayName)
            : null;

        // already connected on this machine: "Update" label + Disconnect button
        public bool IsConnected => this.IsAutomatic && McpConfigService.IsRegistered(this.Selected);

        public string ConnectButtonLabel =>
            this.Selected == null
                ? null
                : Loc.Get(this.IsConnected ? "Mcp.Connect.Auto.Update" : "Mcp.Connect.Auto.Button", this.Selected.DisplayName);

        public string AutoBody => Selected != null
            ? Loc.Get("Mcp.Connect.Auto.Body", Selected.DisplayName)
            : null;

        public bool CanDisconnect => this.IsAutomatic && this.IsConnected;

        /// <summary>
        /// Searches PATH each time it is read; RaiseAll re-reads it on every change.
        /// </summary>
        public bool IsCommandOnPath => IsCommand && ResolveOnPath(Selected.GetExecutable()) != null;

        public string CommandHint
        {
            get
            {
                if (!IsCommand)
                    return null;

                return !IsCommandOnPath
                    ? Loc.Get("Mcp.Connect.Command.NotOnPath", Selected.GetExecutable(), Selected.DisplayName)
                    : Loc.Get("Mcp.Connect.Command.OnPath");
            }
        }

        public string ResultMessage => _resultMessage;

        public bool HasResult => !string.IsNullOrEmpty(_resultMessage);

        public bool ResultIsError => _resultIsError;

        /// <summary>
        /// Each access builds a new command object.
        /// </summary>
        public ICommand ConnectCommand => new DelegateCommand(OnConnect);

        public ICommand DisconnectCommand => new DelegateCommand(OnDisconnect);

        public ICommand CopySnippetCommand => new DelegateCommand(() => Copy(Snippet));

        public ICommand CopyCommandCommand => new DelegateCommand(() => Copy(Command));

        public ICommand OpenFolderCommand => new DelegateCommand(OnOpenFolder);

        public ICommand ShowManualStepsCommand => new DelegateCommand(OnShowManualSteps);

        public ICommand OpenHomeUrlCommand => new DelegateCommand(OnOpenHomeUrl);

        private void OnConnect()
        {
            if (!IsAutomatic)
                return;

            // Only automatic clients are written to their config; other modes rely on the shown
            // steps and snippets.
            var result = McpConfigService.Connect(Selected);
            _resultMessage = result.GetMessage();
            _resultIsError = !result.IsSuccess();
            // a success means the client is all configured now, so the collapsible steps stay hidden;
            // a failure keeps them visible so the user has the manual instructions right away
            if (!result.IsSuccess())
                _showManualSteps = true;

            RaiseAll();
        }

        private void OnDisconnect()
        {
            // Unlike OnConnect, a failure here does not reveal the manual steps.
            var result = McpConfigService.Disconnect(Selected);
            _resultMessage = result.GetMessage();
            _resultIsError = !result.IsSuccess();
            RaiseAll();
        }

        private void OnOpenFolder()
        {
            var path = Selected?.GetConfigPath();
            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                // An existing file is highlighted in Explorer; otherwise its folder is created if
                // needed and opened.
                if (File.Exists(path))
                {
                    Process.Start("explorer.exe", "/select,\"" + path + "\"");
                    return;
                }

                var dir = Path.GetDirectoryName(path);
                // A bare file name has no folder to open, so nothing happens.
                if (string.IsNullOrEmpty(dir))
                    return;

                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                Process.Start("explorer.exe", "\"" + dir + "\"");
            }
            catch (System.Exception e)
            {
                ErrorLogger.LogError("MCP connect: open folder", e);
            }
        }

        // opens the client's home page in the default browser
        private void OnOpenHomeUrl()
        {
            try
            {
                if (!string.IsNullOrEmpty(Selected?.GetHomeUrl()))
                    Process.Start(Selected.GetHomeUrl());
            }
            catch (System.Exception e)
            {
                ErrorLogger.LogError("MCP connect: open url", e);
            }
        }

        private void OnShowManualSteps()
        {
            _showManualSteps = true;
            RaiseAll();
        }

        // mirrors what the OS shell does, PATH entries times PATHEXT extensions, no process started
        private static string ResolveOnPath(string executable)
        {
            if (string.IsNullOrEmpty(executable))
                return null;

            try
            {
                // Falls back to .EXE, .CMD and .BAT when PATHEXT is unset.
                var extensions = (Environment.GetEnvironmentVariable("PATHEXT") ?? ".EXE;.CMD;.BAT")
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var dirs = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var dir in dirs)
                {
                    foreach (var ext in extensions)
                    {
                        // Each directory is tried with every extension in turn, so the first
                        // directory containing any match wins, e.g. "npx" finds npx.cmd in the
                        // earliest PATH entry that has it.
                        var candidate = Path.Combine(dir.Trim(), executable + ext);
                        if (File.Exists(candidate))
                            return candidate;
                    }
                }
            }
            catch (System.Exception)
            {
                // unreadable env or directory, treat as not found
            }

            return null;
        }

        private static void Copy(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                Clipboard.SetText(text);
            }
            catch (System.Exception)
            {
                // clipboard busy, nothing meaningful to show
            }
        }

        // every property here reads the selection, so any change refreshes all of them at once
        private void RaiseAll()
        {
            // An empty property name tells WPF bindings that every property changed.
            RaisePropertyChanged(string.Empty);
        }
    }
}
