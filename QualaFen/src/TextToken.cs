/// <summary>
/// Immutable pair of a segment kind and its text, compared by value. Equal kind and text give equal
/// tokens, and a null text hashes as zero.
/// </summary>
public readonly struct TextToken(SegmentKind kind, string text) : System.IEquatable<TextToken>
{
    private readonly SegmentKind _kind = kind;
    private readonly string _text = text;

    public SegmentKind GetCategory() => _kind;

    public string Text => _text;

    public bool Equals(TextToken other) =>
        GetCategory() == other.GetCategory() && Text == other.Text;

    public override bool Equals(object obj) =>
        obj is TextToken other && Equals(other);

    public override int GetHashCode() =>
        ((int)GetCategory() * 397) ^ (Text?.GetHashCode() ?? 0);
}
