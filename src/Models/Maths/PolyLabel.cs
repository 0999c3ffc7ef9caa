using Solrotix.Canvas.Base.Models.CanvasElements.Utils;

namespace Solrotix.Canvas.Base.Models.Maths;

/// <summary>
/// The pole of inaccessibility of a polygon: the inside point farthest from its edges. A label
/// centred there stays inside even a concave shape whose centroid falls outside it.
/// </summary>
public class PolyLabel
{
    public Point Centroid { get; }

    private PolyLabel(Point centroid)
    {
        Centroid = centroid;
    }

    /// <summary>
    /// Square cells covering the bounding box are split in four, most promising first, until no
    /// cell can hold a point more than precision farther from the edges than the best one found.
    /// </summary>
    public static PolyLabel GetPolyLabel(IList<Point> vertices, double precision)
    {
        // A polygon with no vertices yet still gets a label position.
        if (vertices.Count == 0)
        {
            return new PolyLabel(new Point(0, 0));
        }

        double minX = vertices.Min(p => p.X);
        double minY = vertices.Min(p => p.Y);
        double width = vertices.Max(p => p.X) - minX;
        double height = vertices.Max(p => p.Y) - minY;
        double cellSize = Math.Min(width, height);
        // A flat shape has no inside to search.
        if (cellSize == 0)
        {
            return new PolyLabel(new Point(minX, minY));
        }

        // The queue hands out the cell with the largest possible distance first.
        var queue = new PriorityQueue<Cell, double>();
        void Enqueue(double x, double y, double half)
        {
            var cell = new Cell(x, y, half, SignedDistance(x, y, vertices));
            queue.Enqueue(cell, -cell.Max);
        }

        double h = cellSize / 2;
        for (double x = minX; x < minX + width; x += cellSize)
        {
            for (double y = minY; y < minY + height; y += cellSize)
            {
                Enqueue(x + h, y + h, h);
            }
        }

        // The area centroid and the box centre are the first guesses to beat.
        Cell best = AreaCentroid(vertices);
        double boxX = minX + width / 2;
        double boxY = minY + height / 2;
        var boxCell = new Cell(boxX, boxY, 0, SignedDistance(boxX, boxY, vertices));
        if (boxCell.Distance > best.Distance)
        {
            best = boxCell;
        }

        while (queue.TryDequeue(out var cell, out _))
        {
            if (cell.Distance > best.Distance)
            {
                best = cell;
            }
            if (cell.Max - best.Distance <= precision)
            {
                continue;
            }
            h = cell.Half / 2;
            Enqueue(cell.X - h, cell.Y - h, h);
            Enqueue(cell.X + h, cell.Y - h, h);
            Enqueue(cell.X - h, cell.Y + h, h);
            Enqueue(cell.X + h, cell.Y + h, h);
        }

        return new PolyLabel(new Point(best.X, best.Y));
    }

    /// <summary>
    /// Distance from the point to the nearest edge, negative outside the polygon (even-odd rule).
    /// </summary>
    private static double SignedDistance(double x, double y, IList<Point> vertices)
    {
        bool inside = false;
        double min = double.MaxValue;
        for (int i = 0, j = vertices.Count - 1; i < vertices.Count; j = i++)
        {
            Point a = vertices[i];
            Point b = vertices[j];
            if ((a.Y > y) != (b.Y > y) && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
            {
                inside = !inside;
            }
            min = Math.Min(min, new Line(a, b).DistanceFrom(x, y));
        }
        return inside ? min : -min;
    }

    private static Cell AreaCentroid(IList<Point> vertices)
    {
        double area = 0;
        double x = 0;
        double y = 0;
        for (int i = 0, j = vertices.Count - 1; i < vertices.Count; j = i++)
        {
            Point a = vertices[i];
            Point b = vertices[j];
            double cross = a.X * b.Y - b.X * a.Y;
            x += (a.X + b.X) * cross;
            y += (a.Y + b.Y) * cross;
            area += cross * 3;
        }
        if (area != 0)
        {
            x /= area;
            y /= area;
        }
        else
        {
            x = vertices[0].X;
            y = vertices[0].Y;
        }
        return new Cell(x, y, 0, SignedDistance(x, y, vertices));
    }

    /// <summary>
    /// A square of half-size Half centred at (X, Y); no point in it is farther from the edges than
    /// Max.
    /// </summary>
    private readonly record struct Cell(double X, double Y, double Half, double Distance)
    {
        public double Max => Distance + Half * Math.Sqrt(2);
    }
}
