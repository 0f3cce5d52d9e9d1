/// <summary>
/// Describes one segment of a file by offset, length and type string, as a Json.NET data object
/// with fixed keys; values are stored unchecked.
/// </summary>
public sealed class FileSegment {
    private long offset;
    private long length;
    private string type;

    public FileSegment() {
    }

    [Newtonsoft.Json.JsonPropertyAttribute("offset")]
    public long Offset {
        get { return offset; }
        set { offset = value; }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("length")]
    public long Length {
        get { return length; }
        set { length = value; }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("type")]
    public string Type {
        get { return type; }
        set { type = value; }
    }
}
