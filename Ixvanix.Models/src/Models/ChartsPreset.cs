/*
 * A named chart preset with a code, a description and a flag for whether it needs 24-hour change
 * data.
 */
namespace Ixvanix.Models.Models
{
    public class ChartsPreset
    {
        private string _name;
        private string _code;
        private string _description;
        private bool _requires24hrChangeInfo;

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

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public bool Requires24hrChangeInfo
        {
            get => _requires24hrChangeInfo;
            set => _requires24hrChangeInfo = value;
        }

        /// <summary>
        /// Returns Name so that list controls show the preset's name. If Name was never set, this
        /// returns null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
