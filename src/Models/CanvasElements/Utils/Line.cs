namespace Solrotix.Canvas.Base.Models.CanvasElements.Utils;

/// <summary>
/// A segment between two vertices, holding the vertex instances themselves.
/// </summary>
public class Line(Point start, Point end)
{
    public Point Start { get; } = start;
    public Point End { get; } = end;

    /// <summary>
    /// A new point each time, so a vertex inserted there is not shared with the edge.
    /// </summary>
    public Point Center => new((Start.X + End.X) / 2, (Start.Y + End.Y) / 2);

    /// <summary>
    /// Distance to the segment: beyond either end it is the distance to that end.
    /// </summary>
    public double DistanceFrom(double x, double y)
    {
        double dx = End.X - Start.X;
        double dy = End.Y - Start.Y;
        double lengthSquared = dx * dx + dy * dy;
        // t is the projection on the segment, clamped to [0, 1]; a zero-length segment is a point.
        double t = lengthSquared == 0 ? 0 : Math.Clamp(((x - Start.X) * dx + (y - Start.Y) * dy) / lengthSquared, 0, 1);
        return Math.Sqrt(Math.Pow(x - (Start.X + t * dx), 2) + Math.Pow(y - (Start.Y + t * dy), 2));
    }
}
