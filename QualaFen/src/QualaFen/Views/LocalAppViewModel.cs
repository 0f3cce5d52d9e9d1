/*
 * Wraps one local app entry for binding. It shows the entry's path, file name and icon, and writes
 * edits to its arguments back into the entry. Every property notification first saves the settings
 * object passed in, so any edit is persisted.
 */
#pragma warning disable
using Ixvanix.Models.Settings;
using GalaSoft.MvvmLight;
using Ixvanix.Models.Models.Services;
using System.Windows.Media;

namespace QualaFen.Views
{
    public sealed class LocalAppViewModel : GalaSoft.MvvmLight.ViewModelBase {
        private readonly SettingsLocalApps settings;
        private readonly Ixvanix.Models.Models.Services.LocalAppEntry model;
        public LocalAppViewModel( SettingsLocalApps mainSetting, Ixvanix.Models.Models.Services.LocalAppEntry entry) {
            this.settings = mainSetting;
            this.model = entry;
        }
        public Ixvanix.Models.Models.Services.LocalAppEntry Model => this.model;
        public string Path => this.Model.Path;
        public string FileName => this.GetFileName();

        /// <summary>
        /// An invalid path gives an empty string instead of an exception.
        /// </summary>
        private string GetFileName() {
            try {
                return System.IO.Path.GetFileName( this.Path);
            } catch {
                return "";
            }
        }

        public string AdditionalArguments
        {
            get => this.Model.AdditionalArguments;
            set {
                if (value == this.Model.AdditionalArguments)
                    return;
                this.Model.AdditionalArguments = value;
                // A null property name notifies every property, so bindings to FileName and Image
                // read their values again.
                this.RaisePropertyChanged( null);
            }
        }

        /// <summary>
        /// Extracts the icon again on every read, and returns null when the file has no icon or
        /// extraction fails.
        /// </summary>
        public ImageSource Image => LoadIcon( this.Path);

        private static ImageSource LoadIcon( string filePath) {
            try {
                var icon = System.Drawing.Icon.ExtractAssociatedIcon(filePath);
                if (icon == null)
                    return null;

                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle,
                    new System.Windows.Int32Rect(0, 0, icon.Width, icon.Height),
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Saves the settings before notifying, so every change notification, including the null
        /// one, writes the settings.
        /// </summary>
        public override void RaisePropertyChanged( string propertyName = null) {
            this.settings.Save();
            base.RaisePropertyChanged( propertyName);
        }
    }
}
