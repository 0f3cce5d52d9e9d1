/*
 * Holds JSON models for Telegram Bot API users and updates, mapped to snake_case field names
 * through Newtonsoft attributes. Update pairs an update_id with an optional message.
 */
using Newtonsoft.Json;
using System;

public sealed class UserInfo
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("first_name")]
    public string FirstName { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }
}

public sealed class Update
{
    [JsonProperty("update_id")]
    public long UpdateId { get; set; }

    [JsonProperty("message")]
    public ChatMessage Message { get; set; }
}
