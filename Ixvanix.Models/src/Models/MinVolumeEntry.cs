/*
 * Pairs a symbol with a minimum volume threshold, which is stored as a double rather than a
 * decimal.
 */
namespace Ixvanix.Models.Models
{
    public class MinVolumeEntry
    {
        private string _symbol;
        private double _minVolume;

        public string Symbol
        {
            get => _symbol;
            set => _symbol = value;
        }

        public double MinVolume
        {
            get => _minVolume;
            set => _minVolume = value;
        }
    }
}
