/// <summary>
/// Maps a JSON reply with an "ok" flag and a "result" account object for Newtonsoft.Json.
/// </summary>
public sealed class ApiResponse {
    bool ok;
    SeqUserAccount result;
    [Newtonsoft.Json.JsonProperty("ok")]
    public bool Ok { get => ok; set => ok = value; }
    [Newtonsoft.Json.JsonProperty("result")]
    public SeqUserAccount Result { get => result; set => result = value; }
}
