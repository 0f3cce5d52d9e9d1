using Ixvanix.Common.Localization;
using Ixvanix.App.ViewModels.Other;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using QualaFen.Views;

sealed class AboutViewModel : DialogViewModel<AboutDialog> {
    string _version;
    string _copyRight;
    public string Version { get => _version; set => _version = value; }
    public string CopyRight { get => _copyRight; set => _copyRight = value; }

    public ICommand NavigateCommand => new RelayCommand<string>(Navigate);

    public ICommand OpenNoticesCommand => new RelayCommand(() => GuiUtils.Invoke(() => _ = OpenNotices(), true));

    protected override ICommand EscCommand => CloseCommand;

    protected override bool IsFocused() => Dialog.IsKeyboardFocusWithin;

    internal AboutViewModel() {
        CopyRight = Loc.Get("About.Copyright", DateTime.Now.Year);
        Version v = Assembly.GetEntryAssembly().GetName().Version;
        Version = $"{v.Major}.{v.Minor}.{v.Build}";
    }

    public ObservableCollection<AboutInfoItemViewModel> InfoItems { get; private set; }

    protected override Task OnLoaded() {
        InfoItems = new ObservableCollection<AboutInfoItemViewModel> {
            new AboutInfoItemViewModel(Loc.Get("About.Version"), Version),
            new AboutInfoItemViewModel(Loc.Get("About.LicenseType"), Loc.Get("About.LicenseFree")),
        };
        // InfoItems has a private setter that raises no notification, so the binding only sees the
        // new list through this explicit call.
        RaisePropertyChanged(() => InfoItems);
        GuiUtils.Invoke(FocusDialog, true);
        return base.OnLoaded();
    }

    static void Navigate(string v) {
        Process.Start(v);
    }

    static async Task OpenNotices() {
        try {
            using var client = new HttpClient();
            string noticesURL = "https://downloads.example/notices/3rdParty.txt";
            // Whatever body the server returns becomes the dialog text. Exceptions from the
            // request or the dialog are caught and dropped, so a failure shows nothing.
            var response = await client.GetAsync(noticesURL);
            EvtaRia.Windows.ViewTextDialog dialog = new() {
                Title = "Notices"
            };
            dialog.input = new EvtaRia.Windows.ViewTextArgs() {
                Text = await response.Content.ReadAsStringAsync()
            };
            await dialog.ShowAsync();
        }
        catch { }
    }

    void FocusDialog() {
        Dialog.Focusable = true;
        Dialog.Focus();
    }
}
