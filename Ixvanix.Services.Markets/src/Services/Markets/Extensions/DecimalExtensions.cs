namespace Ixvanix.Services.Markets.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Digits after the decimal point, trailing zeros not counted: 0.125 gives 3, 1.50 gives 1.
        /// </summary>
        public static int GetDecimalPlaces(this decimal value) => (decimal.GetBits(value / 1.0000000000000000000000000000m)[3] >> 16) & 0xFF;
    }
}
