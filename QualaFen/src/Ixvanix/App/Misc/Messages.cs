using System.Windows;
using EvtaRia.ViewModels;

namespace Ixvanix.App.Misc
{
    /// <summary>Ready-made message dialogs for the settings pages: a notice and an error, each with an OK button.</summary>
    public static class Messages
    {
        public static DialogViewModel Information(string text) => DialogsUtil.Information(text);

        public static DialogViewModel Error(string text) => new TextMessageDialogViewModel(text, MessageBoxButton.OK, MessageBoxImage.Error);
    }
}
