/*
 * Builds filled, labelled canvas polygons from a vertex list and adds hover, click and
 * vertex-editing behaviour in subclasses. Any change to the vertices calls AsBeenUpdated, which
 * raises NeedToRedraw. The list's HasBeenEdited flag makes the next Draw rebuild the JS Path2D and
 * the label position. Mouse handlers return true when they caught the event or need a redraw.
 * EditablePolygon also keeps an Edges ring, and must call UpdateEdges after any vertex insert or
 * removal so that hover and insertion use current edges.
 */
using Solrotix.Canvas.Base.Canvas2D;
using Solrotix.Canvas.Base.Helpers;
using Solrotix.Canvas.Base.Models.CanvasElements.Utils;
using Solrotix.Canvas.Base.Models.Maths;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Solrotix.Canvas.Base.Models.CanvasElements.Polygons;

public class Polygon : ICanvasElement
{
    public object? Metadata { get; set; }
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string? Name { get; set; } = "";
    public virtual string Color { get; set; } = "#FF0000FF";
    public virtual string TextColor { get; set; } = "#000000";
    public virtual double TextSize { get; set; } = 40;
    public virtual double TextInterline { get; set; } = 10;
    /// <summary>
    /// Raised by AsBeenUpdated and cleared only at the end of a completed Draw, so a skipped draw
    /// leaves it set.
    /// </summary>
    public bool NeedToRedraw { get; internal set; } = false;
    /// <summary>
    /// Cached JS-side path that Draw rebuilds only when the vertices were edited or no path exists
    /// yet.
    /// </summary>
    private Path2D? _path2D = null;
    private PolyLabel? _polyLabel = null;


    /// <summary>
    /// A public field: writing it directly skips the Vertices setter, so no callback is attached
    /// and no redraw is flagged.
    /// </summary>
    public ObservedList<Point> _vertices;
    public virtual IList<Point> Vertices { get => _vertices; set
        {
            // A passed ObservedList is kept by reference and gets this polygon's callback, so
            // later edits through the caller's list also flag a redraw.
            if (value is ObservedList<Point> observedPoints) {
                _vertices = observedPoints;
                _vertices.OnUpdate += AsBeenUpdated;
            }
            else
            {
                _vertices = new ObservedList<Point>(value, AsBeenUpdated);
            }
            // The path built from the previous list must be rebuilt from this one.
            _vertices.HasBeenEdited = true;
            AsBeenUpdated();
        } 
    }

    public Polygon() 
    {
        _vertices = new ObservedList<Point>(new List<Point>(), AsBeenUpdated);
    }

    /// <summary>
    /// A polygon on the centred square of the canvas.
    /// </summary>
    public Polygon(ManagedCanvas canvas)
    {
        _vertices = new ObservedList<Point>(GetCenteredSquareVertices(canvas), AsBeenUpdated);
    }


    /// <summary>
    /// Shared callback for list changes and state changes that only flags the element for redraw.
    /// </summary>
    public void AsBeenUpdated()
    {
        NeedToRedraw = true;
    }

    public virtual async Task Draw(ManagedCanvas canvas)
    {
        // Without a context nothing is drawn and NeedToRedraw stays set.
        if (canvas.CanvasContext == null)
        {
            return;
        }

        if (_vertices.HasBeenEdited || _path2D == null)
        {
            string? svgPath = GetSvgPath(_vertices);
            if (_path2D != null)
            {
                // Releases the old JS path before replacing it, so repeated rebuilds do not leave
                // earlier paths allocated.
                await _path2D.DisposeAsync();
            }
            _path2D = new Path2D(canvas.JsRuntime);
            await _path2D.Initialize(svgPath);
            _polyLabel = PolyLabel.GetPolyLabel(Vertices, 1);
            _vertices.HasBeenEdited = false;
        }

        // Fill comes before the name, so the text is painted over the shape.
        await canvas.CanvasContext.SetFillStyleAsync(Color);
        await canvas.CanvasContext.FillAsync(_path2D);

        if (Name != null)
        {
            // _polyLabel is set in the rebuild block above, which always runs before the first
            // text draw.
            await DrawTextHelper.DrawMultilineText(canvas.CanvasContext, _polyLabel.Centroid.X, _polyLabel.Centroid.Y, Name, TextSize, TextInterline, TextColor, "sans-serif", TextBaseline.Middle);
        }
  

        NeedToRedraw = false;
    }

    /// <summary>
    /// Builds an SVG path with invariant-culture numbers, so decimals use a period whatever the
    /// locale; [(0,0),(10,5)] gives "M 0,0 L 10,5 Z ". An empty list yields null.
    /// </summary>
    private string? GetSvgPath(ObservedList<Point> vertices)
    {
        if (!vertices.Any())
        {
            return null;
        }

        Point first = vertices.First();
        string res = $"M {first.X.ToString(CultureInfo.InvariantCulture)},{first.Y.ToString(CultureInfo.InvariantCulture)} ";

        for (int i = 1; i < vertices.Count; i++)
        {
            Point p = vertices[i];
            res += $"L {p.X.ToString(CultureInfo.InvariantCulture)},{p.Y.ToString(CultureInfo.InvariantCulture)} ";

        }
        res += $"Z ";
        return res;
    }

    /// <summary>
    /// Even-odd ray casting: each edge straddling y whose crossing lies right of x flips the
    /// result. Square (0,0),(10,0),(10,10),(0,10) with point (5,5) has crossings at x=10 and x=0,
    /// and only the first flips, so the result is true. An empty list returns false.
    /// </summary>
    public virtual bool IsInside(double x, double y, ManagedCanvas canvas)
    {
        bool inside = false;
        for (int i = 0, j = Vertices.Count - 1; i < Vertices.Count; j = i++) {
            // The division runs only when the Y comparison differs, so a horizontal edge never
            // divides by zero.
            if (((Vertices[i].Y > y) != (Vertices[j].Y > y)) && (x < (Vertices[j].X - Vertices[i].X) * (y - Vertices[i].Y) / (Vertices[j].Y - Vertices[i].Y) + Vertices[i].X)) {
                inside = !inside;
            }
        }

        return inside;
    }

    /// <summary>
    /// Gives a rectangle a quarter of the canvas in each dimension, starting at three eighths. It
    /// is square only on a square canvas. For width 800 it spans x 300..500, centred on 400.
    /// Integer division makes odd sizes approximate: 810 gives 303..505.
    /// </summary>
    public static List<Point> GetCenteredSquareVertices(ManagedCanvas canvas)
    {

        List<Point> vertices = new();
        long width = canvas.CurrentInternalWidth / 4;
        long height = canvas.CurrentInternalHeight / 4;

        long centerX = canvas.CurrentInternalWidth / 8 * 3;
        long centerY = canvas.CurrentInternalHeight / 8 * 3;

        vertices.Add(new Point(centerX, centerY));
        vertices.Add(new Point(centerX + width, centerY));
        vertices.Add(new Point(centerX + width, centerY + height));
        vertices.Add(new Point(centerX, centerY + height));

        return vertices;
    }
}

public class BackgroundPolygon : Polygon, IBackgroundCanvasElement
{
    public BackgroundPolygon() : base() { }
}

public class ClickablePolygon : Polygon, IClickableCanvasElement, IMouseMoveCanvasElement, IMouseOutCanvasElement
{
    public delegate Task OnClickEvent(ClickablePolygon polygon);
    public OnClickEvent? OnClickCallback { get; set; }
    public OnClickEvent? OnDblClickCallback { get; set; }

    private bool _focused = false;
    public string FocusedColor { get; set; } = "#FF0000BB";
    /// <summary>
    /// The setter writes the base colour, so focusing swaps only what is read and the normal colour
    /// survives.
    /// </summary>
    public override string Color
    {
        get => _focused ? FocusedColor : base.Color;
        set => base.Color = value;
    }


    public ClickablePolygon() : base() { }

    public async Task<bool> OnMouseClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (!alreadyCatched && OnClickCallback != null && IsInside(x, y, canvas))
        {
            await OnClickCallback(this);
            return true;
        }
        return false;
    }

    public async Task<bool> OnMouseDblClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (!alreadyCatched && OnDblClickCallback != null && IsInside(x, y, canvas))
        {
            await OnDblClickCallback(this);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Calls AsBeenUpdated only when focus changes, so moving within or outside the shape requests
    /// no redraw.
    /// </summary>
    public async Task<bool> OnMouseMouse(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (!alreadyCatched && IsInside(x, y, canvas))
        {
            if (!_focused)
            {
                AsBeenUpdated();
            }
            _focused = true;
            return true;
        }
        else
        {
            if (_focused)
            {
                AsBeenUpdated();
            }
            _focused = false;
            return false;
        }
    }

    /// <summary>
    /// Returns true only when focus was actually cleared.
    /// </summary>
    public async Task<bool> OnMouseOut(ManagedCanvas canvas, bool alreadyCatched)
    {
        bool redraw = false;
        if (_focused)
        {
            AsBeenUpdated();
            redraw = true;
        }
        _focused = false;
        return redraw;
    }

    public ClickablePolygon(ManagedCanvas canvas) : base(canvas) { }
}

public class EditablePolygon : Polygon, IMouseDownUpCanvasElement, IMouseMoveCanvasElement, IMouseOutCanvasElement, IClickableCanvasElement
{
    public delegate Task OnUpdateEvent(EditablePolygon polygon);
    public OnUpdateEvent? OnUpdate { get; set; }
    /// <summary>
    /// Replacing the list must also rebuild Edges, or hover and insertion would use the old ring.
    /// </summary>
    public override IList<Point> Vertices { get => base.Vertices; 
        set
        {
            base.Vertices = value;
            UpdateEdges();
        }
    }

    public long AnchorSize { get; set; } = 40;
    public string AnchorColor { get; set; } = "#FF5500";
    /// <summary>
    /// Vertex being dragged, set on mouse down and cleared on mouse up or out.
    /// </summary>
    private Point? _selectedPoint = null;
    public string FocusedAnchorColor { get; set; } = "#FFFF00";

    public long AddAnchorSize { get; set; } = 50;
    public string AddAnchorColor { get; set; } = "#008000";
    public string AddAnchorTextColor { get; set; } = "#FFFFFF";
    public double AddAnchorTextSize { get; set; } = 50;
    /// <summary>
    /// Hovered vertex, drawn in FocusedAnchorColor.
    /// </summary>
    private Point? _focusedPoint = null;
    /// <summary>
    /// Hovered edge, whose midpoint shows the "+" add anchor.
    /// </summary>
    private Line? _focusedEdge = null;
    /// <summary>
    /// When true, the element is passed to canvas.AddOrUpdateCanvasElement on drag start, insertion
    /// and removal.
    /// </summary>
    public bool TopLevelOnEdit { get; set; } = true;

    public EditablePolygon() : base() 
    {
        UpdateEdges();
        _vertices.HasBeenEdited = true;
    }


    public List<Line> Edges = new();
    public EditablePolygon(ManagedCanvas canvas) : base(canvas) 
    {
        UpdateEdges();
        _vertices.HasBeenEdited = true;
    }

    /// <summary>
    /// Builds a closed ring starting with the closing edge. For A,B,C it gives (C,A),(A,B),(B,C).
    /// Zero or one vertex gives no edges, and two vertices give both directions.
    /// </summary>
    public void UpdateEdges()
    {
        _focusedEdge = null;
        _vertices.HasBeenEdited = true;
        AsBeenUpdated();

        Edges.Clear();

        if (Vertices.Count <= 1)
        {
            return;
        }
        Point previous = Vertices.Last();
        foreach (Point p in Vertices)
        {
            Edges.Add(new Line(previous, p));

            previous = p;
        }
    }

    public override async Task Draw(ManagedCanvas canvas)
    {
        if (canvas.CanvasContext == null)
        {
            return;
        }
        await base.Draw(canvas);

        // Anchors are drawn after the base fill so they sit on top, as squares centred on each
        // vertex: size 40 at (100,100) covers 80..120.
        double anchorSize = AnchorSize;
        foreach (Point p in Vertices)
        {
            await canvas.CanvasContext.SetFillStyleAsync(AnchorColor);
            // Compares with the == operator, so the focused vertex must be the same Point as the
            // one in the list.
            if (p == _focusedPoint)
            {
                await canvas.CanvasContext.SetFillStyleAsync(FocusedAnchorColor);
            }
            await canvas.CanvasContext.FillRectAsync(p.X - anchorSize / 2, p.Y - anchorSize / 2, anchorSize, anchorSize);
        }

        if(_focusedEdge != null)
        {
            double addAnchorSize = AddAnchorSize;

            await canvas.CanvasContext.SetFillStyleAsync(AddAnchorColor);
            Point p = _focusedEdge.Center;
            await canvas.CanvasContext.FillRectAsync(p.X - addAnchorSize / 2, p.Y - addAnchorSize / 2, addAnchorSize, addAnchorSize);

            await canvas.CanvasContext.SetFontAsync($"{AddAnchorTextSize.ToString(CultureInfo.InvariantCulture)}px sans-serif");

            await canvas.CanvasContext.SetTextBaselineAsync(TextBaseline.Middle);
            await canvas.CanvasContext.SetTextAlignAsync(TextAlign.Center);
            await canvas.CanvasContext.SetFillStyleAsync(AddAnchorTextColor);
            await canvas.CanvasContext.FillTextAsync("+", p.X, p.Y);
        }
    }

    /// <summary>
    /// Bounds are inclusive: size 40 at (100,100) accepts x and y from 80 to 120.
    /// </summary>
    private bool IsOverPointAnchor(double x, double y, Point point, double anchorSize, ManagedCanvas canvas)
    {
        return x >= point.X - anchorSize / 2 && x <= point.X + anchorSize / 2 &&
               y >= point.Y - anchorSize / 2 && y <= point.Y + anchorSize / 2;
    }

    public async Task<bool> OnMouseDown(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (alreadyCatched)
        {
            return false;
        }

        // Only the first vertex whose anchor contains the pointer is picked.
        foreach (Point p in Vertices)
        {
            if (IsOverPointAnchor(x, y, p, AnchorSize, canvas))
            {
                // The drag starts before the element is passed back to the canvas when
                // TopLevelOnEdit is set, so a mouse up handled during that await ends it.
                _selectedPoint = p;
                if (TopLevelOnEdit)
                {
                    await canvas.AddOrUpdateCanvasElement(this);
                }
                AsBeenUpdated();
                return true;
            }
        }

        return false;
    }

    public async Task<bool> OnMouseMouse(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        // While dragging, the Point in the list is changed in place, so the list sees no edit.
        // That is why HasBeenEdited is set directly below.
        if (_selectedPoint != null)
        {
            _focusedPoint = _selectedPoint;
            _focusedEdge = null;
            _selectedPoint.X = x;
            _selectedPoint.Y = y;

            if(OnUpdate != null)
            {
                await OnUpdate(this);
            }

            _vertices.HasBeenEdited = true;
            AsBeenUpdated();
            return true;
        }

        _focusedPoint = null;
        bool redraw = false;
        // Hover on vertices uses the larger add-anchor size, and the last matching vertex wins.
        foreach (Point p in Vertices)
        {
            if (IsOverPointAnchor(x, y, p, AddAnchorSize, canvas))
            {
                _focusedPoint = p;
                _focusedEdge = null;
                AsBeenUpdated();
                redraw = true;
            }
        }
        // Edge focus is checked even when a vertex is hovered, so both can be set at once.
        return CheckEdgeFocus(x, y, canvas) || redraw;
    }

    /// <summary>
    /// Takes the first edge within AddAnchorSize of the pointer. Each hit requests a redraw, and a
    /// miss requests one only when an edge was focused.
    /// </summary>
    private bool CheckEdgeFocus(double x, double y, ManagedCanvas canvas)
    {
        foreach (Line e in Edges)
        {
            if (e.DistanceFrom(x, y) <= AddAnchorSize)
            {
                _focusedEdge = e;
                AsBeenUpdated();
                return true;
            }
        }
        if(_focusedEdge != null)
        {
            AsBeenUpdated();
        }
        _focusedEdge = null;
        return false;
    }

    /// <summary>
    /// Ends a drag, and reports a redraw only when a drag was in progress.
    /// </summary>
    public async Task<bool> OnMouseUp(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        bool redraw = false;
        if (_selectedPoint != null)
        {
            redraw = true;
        }
        _selectedPoint = null;
        return redraw;
    }

    public async Task<bool> OnMouseOut(ManagedCanvas canvas, bool alreadyCatched)
    {
        bool redraw = false;
        // Leaving the canvas drops every drag and hover state, so no anchor stays lit.
        if (_selectedPoint != null || _focusedEdge != null || _focusedPoint != null)
        {
            redraw = true;
        }
        _selectedPoint = null;
        _focusedPoint = null;
        _focusedEdge = null;

        return redraw;
    }

    public async Task<bool> OnMouseClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if(_focusedEdge != null)
        {
            Point p = _focusedEdge.Center;
            if (IsOverPointAnchor(x, y, p, AddAnchorSize, canvas))
            {
                // Inserting at the index of the edge's end places the midpoint between its start
                // and end. For edge (C,A) on A,B,C, A is at 0, giving M,A,B,C, so the ring runs C
                // to M to A.
                Vertices.Insert(Vertices.IndexOf(_focusedEdge.End), p);

                // Edges are rebuilt before the canvas update and OnUpdate, so both see the new
                // ring.
                UpdateEdges();

                _focusedEdge = null;
                if (TopLevelOnEdit)
                {
                    await canvas.AddOrUpdateCanvasElement(this);
                }
                if (OnUpdate != null)
                {
                    await OnUpdate(this);
                }

                return true;
            }
        }

        return false;
    }
    public async Task<bool> OnMouseDblClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        // Removal stops at three vertices, so the shape stays a polygon.
        if(Vertices.Count <= 3)
        {
            return false;
        }

        foreach (Point p in Vertices)
        {
            if (IsOverPointAnchor(x, y, p, AnchorSize, canvas))
            {
                // The method returns right after removal, so the loop never continues over the
                // changed list.
                Vertices.Remove(p);

                UpdateEdges();

                if (TopLevelOnEdit)
                {
                    await canvas.AddOrUpdateCanvasElement(this);
                }
                if (OnUpdate != null)
                {
                    await OnUpdate(this);
                }

                return true;
            }
        }

        return false;
    }

}
