/*
 * A plain settable record of one notification: its kind, a title, content text and a timestamp.
 * Nothing fills Time automatically, so it stays DateTime's default until a caller sets it.
 */
using Ixvanix.Models.Enums;
using System;

namespace Ixvanix.Models.Models
{
    /// <summary>
    /// Class for communication from background script to UI
    /// </summary>
    public class ChromeNotification
    {
        private ChromeNotificationType _type;
        private string _title;
        private string _content;
        private DateTime _time;

        public ChromeNotificationType Type
        {
            get => _type;
            set => _type = value;
        }

        public string Title
        {
            get => _title;
            set => _title = value;
        }

        public string Content
        {
            get => _content;
            set => _content = value;
        }

        public DateTime Time
        {
            get => _time;
            set => _time = value;
        }
    }
}
