namespace Ixvanix.Models.Models
{
    public class ScreenerPreset
    {
        private string _name;
        private string _code;
        private string _description;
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

        /// <summary>
        /// Stored in the field named _description; only the name differs.
        /// </summary>
        public string IconName
        {
            get => _description;
            set => _description = value;
        }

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
