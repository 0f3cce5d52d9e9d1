/*
 * A named screener preset with a code, an icon name and a flag for needing 24-hour change data.
 * ToString returns Name for display, or null when Name is unset.
 */
namespace Ixvanix.Models.Models
{
    public class ScreenerPreset
    {
        private string _name;
        private string _code;
        private string _iconName;
        private bool _requiresChange24Hr;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string Code
        {
            get => _code;
            set => _code = value;
        }

        public string IconName
        {
            get => _iconName;
            set => _iconName = value;
        }

        /// <summary>
        /// Stored in _requiresChange24Hr, whose name orders its words differently from this
        /// property's.
        /// </summary>
        public bool Requires24HrChange
        {
            get => _requiresChange24Hr;
            set => _requiresChange24Hr = value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
