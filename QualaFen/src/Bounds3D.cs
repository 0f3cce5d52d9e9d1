/// <summary>
/// Minimum and maximum coordinates on three axes.
/// </summary>
public struct Bounds3D
{
    /// <summary>
    /// No check keeps the minimums at or below the maximums.
    /// </summary>
    public double Left;
    public double Top;
    public double Width;
    public double Height;
    public double FontSize;
    public double VerticalOffset;

}
