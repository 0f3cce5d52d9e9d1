using Newtonsoft.Json;

/// <summary>The "message" of a chat bot <see cref="Update"/>: its sender and its chat.</summary>
public sealed class ChatMessage
{
    [JsonProperty("from")]
    public TelegramUser From { get; set; }

    [JsonProperty("chat")]
    public UserInfo Chat { get; set; }
}
