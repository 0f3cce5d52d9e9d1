namespace Ixvanix.Services.Exchanges
{
    /// <summary>
    /// Store name and user-facing texts of the exchange service (ExchangeService).
    /// </summary>
    internal static class Text
    {
        // One store for the program's own data (Ixvanix.Common.Constants.ApplicationDatabase).
        public const string DatabaseName = Ixvanix.Common.Constants.ApplicationDatabase;
        public const string AccountTitleCantBeEmpty = "The exchange name can't be empty.";
        public const string ExchangeNameAlreadyExists = "An exchange with this name already exists.";
        public const string ExchangeWithSameKeyAlreadyExists = "This exchange has already been added.";
        public const string OtherAccountGroup = "Other";
        // Image = placeholder + assembly name + extension, e.g. .../Exchanges/Ixvanix.Exchange.Binance.Adapter.png
        public const string ImageResourcePlaceholder = "pack://application:,,,/QualaFen;component/Resources/Images/Exchanges/";
        public const string ImageResourceSmallFixPlaceholder = "-small";
        public const string ImageResourceExtension = ".png";
        public const string SignupPrefix = "Sign up for ";
        public const string SignupSufix = "";
    }

    internal static class Constants
    {
        public const string UpdateTickersJobName = "UpdateTickersJob-";
    }
}
