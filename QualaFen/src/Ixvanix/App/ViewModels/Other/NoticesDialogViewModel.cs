/*
 * Builds a read-only text of bundled library notices once per instance, by reading each listed
 * file under kline/lib in the application's base directory. Each library gets its heading and an
 * Apache License 2.0 line. Every file that exists then follows, as a dashed block naming its
 * folder and file, then its trimmed contents. Missing files are skipped silently, so a library
 * with no files found still shows its heading.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using Ixvanix.Common.Localization;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

namespace Ixvanix.App.ViewModels.Other
{
    /// <summary>
    /// Bundled open-source notices (NOTICE/LICENSE) shown read-only.
    /// </summary>
    internal sealed class NoticesDialogViewModel : DialogViewModel<NoticesDialogView>
    {
        // each library that ships a notice, read from the kline folder
        private static readonly (string Heading, string Folder, string[] Files)[] LibraryNoticeSources =
        {
            (
                "KLineChart 10.1.1 - https://github.com/klinecharts/KLineChart",
                "klinecharts",
                new[] { "NOTICE", "LICENSE", "LICENSE-lightweight-charts" }
            ),
            (
                "@klinecharts/extension 0.1.0 - https://github.com/klinecharts/extension",
                "klinecharts-extension",
                new[] { "LICENSE" }
            )
        };

        /// <summary>
        /// Built during construction, so a file that exists but cannot be read throws here and the
        /// dialog is not created.
        /// </summary>
        private readonly string _text = BuildText();

        public NoticesDialogViewModel()
        {
        }

        public override string Title => Loc.Get("Notices.Title");

        public override object Icon => FlatIcon.Get("AboutOutlineIcon");

        // Esc closes the dialog
        protected override ICommand EscCommand => CloseCommand;

        public string Text => _text;

        protected override bool IsFocused() => Dialog.IsKeyboardFocusWithin;

        private static string BuildText()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var libRoot = Path.Combine(baseDir, "kline", "lib");
            var builder = new StringBuilder();
            // Seventy-two dashes, placed above and below each file's label.
            var separator = new string('-', 72);

            foreach (var library in LibraryNoticeSources)
            {
                builder.AppendLine(library.Heading);
                builder.AppendLine("Apache License 2.0");
                builder.AppendLine();

                foreach (var file in library.Files)
                {
                    // For example, folder klinecharts and file NOTICE resolve to
                    // kline/lib/klinecharts/NOTICE under the base directory.
                    var path = Path.Combine(libRoot, library.Folder, file);
                    if (!File.Exists(path))
                        continue;

                    builder.AppendLine(separator);
                    builder.AppendLine(library.Folder + "/" + file);
                    builder.AppendLine(separator);
                    builder.AppendLine();
                    builder.AppendLine(File.ReadAllText(path).Trim());
                    builder.AppendLine();
                    builder.AppendLine();
                }
            }

            return builder.ToString();
        }
    }
}
