/*
 * Shows a string in a read-only, wrapped, monospaced text box inside a non-modal window, and
 * returns a task that ends only when the user closes that window.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace EvtaRia.Windows
{
    public class ViewTextArgs
    {
        public string Text { get; set; }
    }

    /// <summary>A window that shows a read-only text (input.Text), owned by the main window.</summary>
    public class ViewTextDialog : Window
    {
        /// <summary>
        /// A null input leaves the text box empty, because the text is read as input?.Text.
        /// </summary>
        public ViewTextArgs input { get; set; }

        /// <summary>Shows the text; completes when the window is closed.</summary>
        public Task ShowAsync()
        {
            // Only the Closed handler completes this source, so the returned task never faults or
            // cancels.
            var closed = new TaskCompletionSource<bool>();
            Content = new TextBox
            {
                Text = input?.Text, IsReadOnly = true, TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto, FontFamily = new System.Windows.Media.FontFamily("Consolas")
            };
            Width = 720;
            Height = 560;
            // With no running application or no main window, Owner stays null and the window
            // centres on the screen instead.
            Owner = Application.Current?.MainWindow;
            WindowStartupLocation = Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            Closed += (_, __) => closed.TrySetResult(true);
            // Show, not ShowDialog, so the caller is not blocked here; awaiting the returned task
            // is how it waits for the close.
            Show();
            return closed.Task;
        }
    }
}
