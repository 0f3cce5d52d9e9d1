/// <summary>
/// A tile's rectangle, with the font size and vertical offset of its text.
/// </summary>
public struct Bounds3D
{
    public double Left;
    public double Top;
    public double Width;
    public double Height;
    public double FontSize;
    public double VerticalOffset;

}
