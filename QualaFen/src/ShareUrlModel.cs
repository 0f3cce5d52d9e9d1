/// <summary>
/// Holds one settable Url string and nothing else.
/// </summary>
public sealed class ShareUrlModel
{
    public ShareUrlModel()
    {
    }

    public string Url { get; set; }
}
