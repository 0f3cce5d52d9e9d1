using Ixvanix.App.Models;

internal static partial class ReleaseNotes {
    private sealed partial class HighlightsState {
        /// <summary>The feature at this position: its icon, and its title and text from Lines (two
        /// strings per feature), laid out in Flow.</summary>
        public ReleaseHighlight CreateHighlight((string Icon, bool Centered) feature, int index) => new ReleaseHighlight {
            Icon = EvtaRia.Controls.FlatIcon.Get(feature.Icon), Title = Lines[index * 2], Body = Lines[index * 2 + 1], Flow = Flow
        };
    }
}
