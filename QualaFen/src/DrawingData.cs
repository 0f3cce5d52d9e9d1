/*
 * Holds one chart drawing as a plain Json.NET data object: a start and an end point, each given as
 * a time and a price, plus a shape name, optional text and three flags. Each property maps to a
 * fixed JSON key, and values are stored as given, with no validation or ordering checks.
 */
using Newtonsoft.Json;

public sealed class DrawingData
{
    private long startTime;
    private long endTime;
    private decimal startPrice;
    private decimal endPrice;
    private string shape;
    private bool locked;
    private bool disableSave;
    private bool disableUndo;
    private string text;

    /// <summary>
    /// The parameterless constructor lets Json.NET create the object and then fill it through the
    /// setters.
    /// </summary>
    public DrawingData() {}

    [JsonProperty("startTime")]
    public long StartTime
    {
        get { return startTime; }
        set { startTime = value; }
    }

    [JsonProperty("endTime")]
    public long EndTime
    {
        get { return endTime; }
        set { endTime = value; }
    }

    [JsonProperty("startPrice")]
    public decimal StartPrice
    {
        get { return startPrice; }
        set { startPrice = value; }
    }

    [JsonProperty("endPrice")]
    public decimal EndPrice
    {
        get { return endPrice; }
        set { endPrice = value; }
    }

    [JsonProperty("shape")]
    public string Shape
    {
        get { return shape; }
        set { shape = value; }
    }

    /// <summary>
    /// Serialized under the key "lock", not "locked".
    /// </summary>
    [JsonProperty("lock")]
    public bool Locked
    {
        get { return locked; }
        set { locked = value; }
    }

    [JsonProperty("disableSave")]
    public bool DisableSave
    {
        get { return disableSave; }
        set { disableSave = value; }
    }

    [JsonProperty("disableUndo")]
    public bool DisableUndo
    {
        get { return disableUndo; }
        set { disableUndo = value; }
    }

    [JsonProperty("text")]
    public string Text
    {
        get { return text; }
        set { text = value; }
    }
}
