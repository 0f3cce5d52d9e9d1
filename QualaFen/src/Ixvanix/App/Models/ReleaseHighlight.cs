/*
 * Plain data items for release notes: highlighted entries with an icon, title, body and a "new"
 * flag, and short labelled upcoming items, each with its own text direction.
 */
using System.Windows;

namespace Ixvanix.App.Models
{
    public class ReleaseHighlight
    {
        public object Icon { get; set; }

        public bool IsNew { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public FlowDirection Flow { get; set; }
    }

    public class ReleaseSoonItem
    {
        public string Label { get; set; }
        public string Text { get; set; }

        public FlowDirection Flow { get; set; }
    }
}
