/*
 * Runs app startup behind a splash dialog. Once loaded, it initializes the service modules on a
 * background thread, then either starts the main window or shows a supplied sub-dialog, and
 * finally closes itself. The constructor used decides the path: one gives main-window mode, the
 * other holds a factory that is called only after the startup checks. If module initialization
 * fails, an error dialog is shown and the application shuts down. On first launch it adopts the
 * detected OS language, warns about Windows versions before 10, then marks the settings
 * initialized.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Localization;
using Ixvanix.Common.Misc;
using Ixvanix.Models.Settings;
using Ixvanix.Requests;
using Autofac;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

namespace Ixvanix.App.ViewModels
{
    public class InitializationDialogViewModel : DialogViewModel<InitializationDialogView>
    {
        /// <summary>
        /// Factory for the dialog shown after startup; it is called only when no main window view
        /// model was given.
        /// </summary>
        private readonly Func<DialogViewModel> _dialogFunc;
        /// <summary>
        /// Hosted sub-dialog; Title and Icon forward to it, and while it is null they fall back to
        /// the localized init title and no icon.
        /// </summary>
        private DialogViewModel _subDialog;
        private readonly MainWindowViewModel _mainWindowViewModel;
        private bool _stretchSubDialogContent;

        #region ctors
        public InitializationDialogViewModel(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
            IsMainAppMode = true;
        }

        public InitializationDialogViewModel(Func<DialogViewModel> dialogFunc)
        {
            _dialogFunc = dialogFunc;
        }
        #endregion

        #region public properties
        public ISettingService SettingsService { get; set; }

        public override string Title => GetDialogVm()?.Title ?? Loc.Get("InitDialog.Title");

        public override object Icon => GetDialogVm()?.Icon;

        private bool IsMainWindowMode() => _mainWindowViewModel != null;

        public bool StretchSubDialogContent
        {
            get => _stretchSubDialogContent;
            set => _stretchSubDialogContent = value;
        }

        public Action<InitializationDialogView> InitDialogCallback { get; set; }

        public bool IsMainAppMode { get; }
        #endregion

        #region private methods
        private DialogViewModel GetDialogVm()
        {
            return _subDialog;
        }

        /// <summary>
        /// Title and Icon are computed from the sub-dialog with no backing fields, so both changes
        /// are raised here.
        /// </summary>
        private void SetDialogVm(DialogViewModel e)
        {
            _subDialog = e;

            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => Icon);
        }

        protected override async Task OnLoaded()
        {
            try
            {
                // Runs on the thread pool, so the blocking Wait inside InitializeModules does not
                // stall the UI thread.
                await Task.Run(InitializeModules);
            }
            catch (Exception e)
            {
                await Dialog.overlay.ShowDialog(DialogsUtil.ErrorV2(e), false);
                // Returning after Shutdown keeps LoadData from running against services that
                // failed to start.
                Application.Current.Shutdown();
                return;
            }

            LoadData();
        }

        private Task InitializeModules()
        {
            var assemblyTypes = new[] {
                typeof(RequestsServiceModule),
            };

            ContainerService.GetContainer().Resolve<IModulesLifetimeService>().InitializeServices().Wait();

            ErrorMessageDialogViewModel.ErrorMessageService = new ErrorMessageService2().BuildUp();

            // Called only after InitializeServices has finished waiting, so the container's
            // services are ready when this instance is built up.
            this.BuildUp();

            return Task.CompletedTask;
        }

        private async Task LoadData()
        {
            // Hides the dialog host before either startup path runs.
            GuiUtils.Invoke(HideContent, true);

            if (IsMainWindowMode())
            {
                _mainWindowViewModel.InitializeAsync();
                // Dims the splash while the main window initializes and the startup checks run.
                Dialog.rootGrid.Opacity = 0.5;

                AppLifecycle.OnInitialized();
                await RunStartupChecks();
                await CloseDialog(true);
            }
            else
            {
                await RunStartupChecks();

                // The sub-dialog is created after the checks, so any language set on first launch
                // is already in effect when the factory runs.
                SetDialogVm(_dialogFunc());

                await Dialog.overlay.ShowDialog(GetDialogVm(), true);

                await CloseDialog(true);
            }
        }

        private async Task RunStartupChecks()
        {
            await ShowFirstLaunchContent();
        }

        private async Task ShowFirstLaunchContent()
        {
            var settings = ContainerService.GetContainer().Resolve<ISettingService>()
                .GetSettings<SettingsCommon>();
            try
            {
                if (settings.IsInitialized) // we have already run the app before, not a first launch
                    return;

                Global.IsFirstLaunch = true;

                var osLanguage = Loc.DetectOsLanguage();
                if (osLanguage != null)
                {
                    settings.Language = osLanguage;
                    Loc.Current.SetLanguage(osLanguage);
                }

                if (!OsVersionInfo.IsWindow10OrLater())
                    await Dialog.overlay.ShowDialog(DialogsUtil.Information(Loc.Get("Init.OutdatedWindows")),
                        StretchSubDialogContent);

                // If any earlier step throws, this is skipped and the flag stays false.
                settings.IsInitialized = true;
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown, so startup still continues to the main window
                // or sub-dialog.
                ErrorLogger.LogError("FIRST LAUNCH", e);
            }
        }
        #endregion

        public void RaiseInitDialogCallback(InitializationDialogView dlg)
        {
            InitDialogCallback?.Invoke(dlg);
        }

        private void HideContent()
        {
            Dialog.dialogHost.Visibility = Visibility.Hidden;
        }
    }
}
