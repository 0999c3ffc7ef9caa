/*
 * Tests point-in-polygon and pole-of-inaccessibility on a concave C, point-to-segment distance,
 * change tracking in ObservedList and container-fit ratios; the shared C vertices feed the first
 * two tests.
 */
using Solrotix.Canvas.Base.Helpers;
using Solrotix.Canvas.Base.Models.CanvasElements.Polygons;
using Solrotix.Canvas.Base.Models.CanvasElements.Utils;
using Solrotix.Canvas.Base.Models.Maths;

namespace Solrotix.Canvas.Base.Tests;

public class RuleTests
{
    /// <summary>
    /// A C opening to the right, 300 square with bars 100 thick: its area centroid, near
    /// (136, 150), lies in the opening.
    /// </summary>
    private static readonly List<Point> C =
        [new(0, 0), new(300, 0), new(300, 100), new(100, 100), new(100, 200), new(300, 200), new(300, 300), new(0, 300)];

    [Fact]
    public void IsInsideFollowsTheEvenOddRuleOnAConcaveShape()
    {
        var polygon = new Polygon { Vertices = C };

        Assert.True(polygon.IsInside(50, 150, null!));
        Assert.True(polygon.IsInside(250, 50, null!));
        // A horizontal ray from (200, 150) crosses the outline an even number of times: none to
        // the right, and x = 100 and x = 0 to the left.
        Assert.False(polygon.IsInside(200, 150, null!));
        Assert.False(polygon.IsInside(350, 150, null!));
    }

    [Fact]
    public void PolyLabelLiesInsideAConcaveShapeAtItsWidestPlace()
    {
        var pole = PolyLabel.GetPolyLabel(C, 1).Centroid;

        Assert.True(new Polygon { Vertices = C }.IsInside(pole.X, pole.Y, null!));
        // The widest circle, in a corner of the C, has a radius of 100 / (1 + 1 / sqrt 2) = 58.6.
        var edges = C.Select((p, i) => new Line(p, C[(i + 1) % C.Count]));
        // The range lets the pole fall up to one unit short of the exact radius.
        Assert.InRange(edges.Min(e => e.DistanceFrom(pole.X, pole.Y)), 57.6, 58.6);
    }

    [Fact]
    public void LineDistanceIsToTheSegmentNotTheInfiniteLine()
    {
        var line = new Line(new(0, 0), new(10, 0));

        Assert.Equal(3, line.DistanceFrom(5, 3), 6);
        // (13, 4) lies past the end (10, 0), so the distance is sqrt(3² + 4²) = 5 rather than 4 to
        // the infinite line; (-3, -4) mirrors this before the start.
        Assert.Equal(5, line.DistanceFrom(13, 4), 6);
        Assert.Equal(5, line.DistanceFrom(-3, -4), 6);
        Assert.Equal((5.0, 0.0), (line.Center.X, line.Center.Y));
    }

    [Fact]
    public void ObservedListMarksAndReportsEveryChangeAndNoRead()
    {
        var updates = 0;
        var list = new ObservedList<int>([1, 2], () => updates++);
        _ = list[0] + list.Count + list.IndexOf(2);
        Assert.False(list.HasBeenEdited);

        // Run in order, the list goes [1, 2, 3], [4, 1, 2, 3], [4, 2, 3], [2, 3], [5, 3], [], so
        // every change acts on an item that exists.
        Action<ObservedList<int>>[] changes = [l => l.Add(3), l => l.Insert(0, 4), l => l.Remove(1), l => l.RemoveAt(0), l => l[0] = 5, l => l.Clear()];
        foreach (var change in changes)
        {
            // Reset before each change so each one must set the flag itself.
            list.HasBeenEdited = false;
            change(list);
            Assert.True(list.HasBeenEdited);
        }
        // One callback per change, and none for the reads above.
        Assert.Equal(changes.Length, updates);
    }

    /// <summary>
    /// HEIGHT gives 100 / 200 = 0.5, WIDTH gives 100 / 50 = 2, and BOTH gives 0.5, the smaller of
    /// the two.
    /// </summary>
    [Theory]
    [InlineData(ScalingMode.HEIGHT, 0.5)]
    [InlineData(ScalingMode.WIDTH, 2.0)]
    [InlineData(ScalingMode.BOTH, 0.5)]
    public void RatioFitsTheContainerByTheScalingMode(ScalingMode mode, double expected)
    {
        // Content 200 high and 50 wide in a 100 square container.
        Assert.Equal(expected, CalculationsHelper.CalculateRatioFromContainerDimensions(100, 100, 200, 50, mode));
    }
}
