/// <summary>
/// Minimum and maximum coordinates on three axes.
/// </summary>
public struct Bounds3D
{
    /// <summary>
    /// No check keeps the minimums at or below the maximums.
    /// </summary>
    public double MinX;
    public double MinY;
    public double MinZ;
    public double MaxX;
    public double MaxY;
    public double MaxZ;

}
