using Newtonsoft.Json;

/// <summary>
/// JSON shape of a Telegram user; property names map to snake_case keys.
/// </summary>
public sealed class TelegramUser
{
    /// <summary>
    ///     User id
    /// </summary>
    [JsonProperty("id")]
    public long Id { get; set; }

    /// <summary>
    /// True when the account is a bot.
    /// </summary>
    [JsonProperty("is_bot")]
    public bool IsBot { get; set; }

    /// <summary>
    ///     User first name
    /// </summary>
    [JsonProperty("first_name")]
    public string FirstName { get; set; }

    /// <summary>
    ///     Username
    /// </summary>
    [JsonProperty("username")]
    public string Username { get; set; }

    /// <summary>
    ///     Language
    /// </summary>
    [JsonProperty("language_code")]
    public string LanguageCode { get; set; }
}
