namespace Solrotix.Canvas.Base.Models.CanvasElements.Utils;

/// <summary>
/// A class rather than a struct: anchors and edges hold the same instances as the vertex list and
/// move them in place.
/// </summary>
public class Point(double x, double y)
{
    public double X { get; set; } = x;
    public double Y { get; set; } = y;
}
