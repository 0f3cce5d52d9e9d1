namespace Ixvanix.Services.Strings.Static
{
    /// <summary>
    /// Common log and message texts of the services.
    /// </summary>
    public enum CommonString
    {
        Failed
    }

    public static class CommonStringExtensions
    {
        public static string GetResourceValue(this CommonString value) => value switch
        {
            CommonString.Failed => "Loading the markets of exchange {ExchangeId} failed or timed out",
            _ => value.ToString()
        };
    }
}
