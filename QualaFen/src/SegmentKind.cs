/// <summary>
/// Kind of a price token (PriceFormatter): a digit, a separator or sign, or the count of leading zeros drawn as a subscript.
/// </summary>
public enum SegmentKind
{
    Digit,
    Decimal,
    Count
}
