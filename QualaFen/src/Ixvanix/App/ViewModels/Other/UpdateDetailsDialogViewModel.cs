/*
 * Backs the what's-new dialog by reading the highlights, an optional intro and an optional
 * upcoming section for the current UI language once, when the view model is created. It exposes
 * them as bindable properties, falling back to left-to-right flow when a section is absent. The
 * full-notes command sends a navigation message carrying the current version, and closing with the
 * box ticked turns the update-details setting off.
 */
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.App.Models;
using Ixvanix.Models.Settings;
using GalaSoft.MvvmLight.Messaging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QualaFen.Views;

namespace Ixvanix.App.ViewModels.Other
{
    public sealed class UpdateDetailsDialogViewModel : DialogViewModel<UpdateDetailsDialog>
    {
        private bool _doNotShowAgain;
        private ISettingService _settingsService;
        /// <summary>
        /// These three values are read once per instance with the language current at construction,
        /// so a later language switch does not refresh them, unlike Headline and MoreText, which
        /// re-query on every read.
        /// </summary>
        private readonly IReadOnlyList<ReleaseHighlight> _highlights = ReleaseNotes.GetHighlights(Loc.Current.CurrentLanguage);
        private readonly (string Lead, string Text, FlowDirection Flow)? _intro = ReleaseNotes.GetNotes(Loc.Current.CurrentLanguage);
        private readonly (string Heading, IReadOnlyList<ReleaseSoonItem> Items, FlowDirection Flow)? _soon = ReleaseNotes.GetUpcoming(Loc.Current.CurrentLanguage);

        public UpdateDetailsDialogViewModel()
        {
        }

        public override string Title => Loc.Get("WhatsNew.WindowTitle");

        public override object Icon => FlatIcon.Get("UpdateIcon");

        protected override ICommand EscCommand => base.CloseCommand;

        /// <summary>"What's new in version X" for the current version.</summary>
        public string Headline => Loc.Get("WhatsNew.Headline", ReleaseNotes.CurrentVersion());
        public IReadOnlyList<ReleaseHighlight> Highlights => _highlights;
        /// <summary>
        /// A null tuple means the section is missing: the Has flags let the view hide it, and the
        /// text and list getters then return null.
        /// </summary>
        public bool HasIntro => _intro.HasValue;
        public string IntroLead => _intro?.Lead;
        public string IntroText => _intro?.Text;
        public FlowDirection IntroFlow => _intro?.Flow ?? FlowDirection.LeftToRight;
        public bool HasSoon => _soon.HasValue;
        public string SoonHeading => _soon?.Heading;
        public IReadOnlyList<ReleaseSoonItem> SoonItems => _soon?.Items;
        public FlowDirection SoonFlow => _soon?.Flow ?? FlowDirection.LeftToRight;
        public string MoreText => Loc.GetCount("WhatsNew.More", ReleaseNotes.HighlightCount());
        /// <summary>
        /// Calls HighlightCount on every read, as MoreText does, so the two stay consistent with
        /// each other.
        /// </summary>
        public bool HasMore => ReleaseNotes.HighlightCount() > 0;
        /// <summary>
        /// Each read builds a new command, and running it sends an UpdateDetailsNavigationMessage
        /// with the current version through the default messenger without closing the dialog.
        /// </summary>
        public ICommand OpenFullNotesCommand => new DelegateCommand(
            () => Messenger.Default.Send(new UpdateDetailsNavigationMessage(
                ReleaseNotes.CurrentVersion())));
        public bool DoNotShowAgain
        {
            get { return _doNotShowAgain; }
            set { _doNotShowAgain = value; }
        }
        public ISettingService SettingsService
        {
            get { return _settingsService; }
            set { _settingsService = value; }
        }

        /// <summary>
        /// SettingsService must be assigned before the dialog closes with DoNotShowAgain set, since
        /// it is used without a null check, and the base closing logic runs in either case.
        /// </summary>
        protected override Task OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DoNotShowAgain)
            {
                SettingsService.GetSettings<SettingsCommon>().ShowUpdateDetails = false;
            }

            return base.OnClosing(e);
        }

        /// <summary>
        /// Counts as focused when keyboard focus is anywhere inside the dialog, not only on the
        /// dialog element itself.
        /// </summary>
        protected override bool IsFocused()
        {
            return this.Dialog.IsKeyboardFocusWithin;
        }
    }
}
