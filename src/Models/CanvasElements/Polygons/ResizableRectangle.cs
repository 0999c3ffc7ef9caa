/*
 * Provides an axis-aligned rectangle that the user moves by dragging its body or resizes by
 * dragging square anchors on its corners. The rectangle is kept as four edge coordinates.
 * UpdatePoints writes them into four fixed corner Point objects that are also the polygon's vertex
 * list, so edge changes reach the base polygon without rebuilding the list. Mouse down picks a
 * corner anchor first, then the body; mouse move applies the drag or, with nothing held, tracks
 * the hovered anchor; mouse up and mouse out end it.
 */
using Solrotix.Canvas.Base.Models.CanvasElements.Utils;

namespace Solrotix.Canvas.Base.Models.CanvasElements.Polygons;

public class ResizableRectangle : Polygon, IMouseDownUpCanvasElement, ICanvasElement, IMouseMoveCanvasElement, IMouseOutCanvasElement, IClickableCanvasElement
{
    public delegate Task OnUpdateEvent(ResizableRectangle polygon);

    public long AnchorSize { get; set; } = 40;
    public string AnchorColor { get; set; } = "red";
    public string FocusedAnchorColor { get; set; } = "#FFFF00";

    public long AddAnchorSize { get; set; } = 50;
    public string AddAnchorColor { get; set; } = "#008000";
    public string AddAnchorTextColor { get; set; } = "#FFFFFF";
    public double AddAnchorTextSize { get; set; } = 50;

    public bool TopLevelOnEdit { get; set; } = true;

    public OnUpdateEvent? OnUpdate { get; set; }

    protected Point _previousDragAndDropPosition = new(0,0);
    
    /// <summary>
    /// The corner objects are mutated and never replaced, so Vertices, _selectedPoint and
    /// _focusedPoint keep pointing at the same corner.
    /// </summary>
    private readonly Point _tl = new(0,0);
    private readonly Point _tr = new(0,0);
    private readonly Point _br = new(0,0);
    private readonly Point _bl = new(0,0);

    private double _left;
    private double _bottom;
    private double _right;
    private double _top;

    public double Top => _top;
    public double Left => _left;
    public double Right => _right;
    public double Bottom => _bottom;

    /// <summary>
    /// Height and Width use absolute values because dragging an anchor past the opposite edge can
    /// put _top below _bottom or _left right of _right.
    /// </summary>
    public double Height
    {
        get
        {
            return Math.Abs(_bottom - _top);
        }
    }

    public double Width
    {
        get
        {
            return Math.Abs(_left - _right);
        }
    }
    
    public List<Line> Edges = [];

    private bool _isSelected;
    private  Point? _selectedPoint;
    private  Point? _focusedPoint;
    /// <summary>
    /// Arguments are taken in top, bottom, left, right order.
    /// </summary>
    public ResizableRectangle(double top, double bottom, double left, double right)
    {
        _left = left;
        _right = right;
        _top = top;
        _bottom = bottom;
        _vertices.Clear();
        _vertices.Add(_tl);
        _vertices.Add(_tr);
        _vertices.Add(_br);
        _vertices.Add(_bl);
        UpdatePoints();
        UpdateEdges();
        _vertices.HasBeenEdited = true;
    }

    private void UpdatePoints()
    {
        _tl.X = _left;
        _tl.Y = _top;
        
        _bl.X = _left;
        _bl.Y = _bottom;
        
        _br.X = _right;
        _br.Y = _bottom;
        
        _tr.X = _right;
        _tr.Y = _top;
    }

    public ResizableRectangle(ManagedCanvas canvas) : base(canvas)
    {
        // Vertex 0 of the centred square becomes the top-left corner and vertex 2 the bottom-right
        // corner.
        var vertices = GetCenteredSquareVertices(canvas);
        _left = vertices[0].X;
        _top = vertices[0].Y;
        _right = vertices[2].X;
        _bottom = vertices[2].Y;
        _vertices.Clear();
        _vertices.Add(_tl);
        _vertices.Add(_tr);
        _vertices.Add(_br);
        _vertices.Add(_bl);
        UpdatePoints();
        UpdateEdges();
        _vertices.HasBeenEdited = true;
    }

    /// <summary>
    /// Builds one edge per vertex and closes the loop by starting from the last vertex, so tl, tr,
    /// br, bl give bl-tl, tl-tr, tr-br, br-bl.
    /// </summary>
    public void UpdateEdges()
    {
        _vertices.HasBeenEdited = true;
        AsBeenUpdated();
        Edges.Clear();
        if(Vertices.Count <= 1) return;
        var previous = Vertices.Last();
        foreach (var actual in Vertices)
        {
            Edges.Add(new Line(previous, actual));
            previous = actual;
        }
    }

    public override async Task Draw(ManagedCanvas canvas)
    {
        if (canvas.CanvasContext == null) return;
        await base.Draw(canvas);

        double anchorSize = AnchorSize;
        
        foreach (var p in Vertices)
        {
            await canvas.CanvasContext.SetFillStyleAsync(this.AnchorColor);
            if (p == _focusedPoint)
            {
                await canvas.CanvasContext.SetFillStyleAsync(this.FocusedAnchorColor);
            }
            // Each anchor is an AnchorSize square centred on its corner, the same box that
            // IsOverPointAnchor tests.
            await canvas.CanvasContext.FillRectAsync(p.X - anchorSize / 2, p.Y - anchorSize / 2, anchorSize, anchorSize);
        }
    }
    
    private  bool IsOverPointAnchor(double x, double y, Point point, double anchorSize, ManagedCanvas canvas)
    {
        return x >= point.X - anchorSize / 2 && x <= point.X + anchorSize / 2 && y >= point.Y - anchorSize / 2 && y <= point.Y + anchorSize / 2;
    }
    public async Task<bool> OnMouseDown(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (alreadyCatched) return false;
        // Anchors are tested before the body, so a press on an anchor that also lies inside the
        // rectangle resizes it instead of moving it.
        foreach (var p in Vertices)
        {
            if (IsOverPointAnchor(x, y, p, AnchorSize, canvas))
            {
                // Set before the await, so a mouse up handled during it ends the drag.
                _selectedPoint = p;
                if (TopLevelOnEdit)
                    await canvas.AddOrUpdateCanvasElement(this);
                AsBeenUpdated();
                return true;
            }
        }
        // The press position is stored even when the press misses; the body drag in OnMouseMouse
        // measures its deltas from it.
        _isSelected = IsInside(x, y, canvas);
        _previousDragAndDropPosition.X = x;
        _previousDragAndDropPosition.Y = y;
        return _isSelected;
    }
    
    public async Task<bool> OnMouseMouse(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (_selectedPoint != null)
        {
            _focusedPoint = _selectedPoint;
            // Each corner controls one horizontal and one vertical edge. Dragging _bl to (30, 200)
            // sets _bottom to 200 and _left to 30 and leaves _top and _right as they were.
            if (_selectedPoint == _tl || _selectedPoint == _tr)
            {
                _top = y;
            }
            else
            {
                _bottom = y;
            }

            if (_selectedPoint == _br || _selectedPoint == _tr)
            {
                _right = x;
            }
            else
            {
                _left = x;
            }
            UpdatePoints();
            if (OnUpdate != null)
            {
                await OnUpdate.Invoke(this);
            }
            _vertices.HasBeenEdited = true;
            AsBeenUpdated();
            return true;
        }

        var focused = false;
        if (_focusedPoint != null)
        {
            AsBeenUpdated();
        }

        _focusedPoint = null;
        // The loop does not stop at the first match, so when anchors overlap the last listed
        // corner gets the focus.
        foreach (var p in Vertices)
        {
            if (IsOverPointAnchor(x, y, p, AnchorSize, canvas))
            {
                
                _focusedPoint = p;
                AsBeenUpdated();
                focused = true;
            }
        }

        if (_isSelected)
        {
            // All four edges move by the pointer delta. Going from (100, 100) to (120, 90) gives
            // dx -20 and dy 10, so the rectangle shifts 20 right and 10 up.
            var dx = _previousDragAndDropPosition.X - x;
            var dy = _previousDragAndDropPosition.Y - y;
                
            _left -= dx;
            _top -= dy;
            _bottom -= dy;
            _right -= dx;
                
            _previousDragAndDropPosition.X = x;
            _previousDragAndDropPosition.Y = y;
            UpdatePoints();
            UpdateEdges();
            focused = true;
        }

        return focused;
    }

    public async Task<bool> OnMouseUp(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        // Ends either kind of drag but reports a change only when an anchor drag ended.
        _isSelected = false;
        var modified = false;
        if (_selectedPoint!= null)
        {
            modified = true;
        }
        _selectedPoint = null;
        return modified;
    }

    public async Task<bool> OnMouseOut(ManagedCanvas canvas, bool alreadyCatched)
    {
        _isSelected = false;
        var modified = false;
        if (_selectedPoint != null || _focusedPoint != null)
        {
            modified = true;
        }
        _selectedPoint = null;
        _focusedPoint = null;
        return modified;
    }

    public async Task<bool> OnMouseClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        // Clicks are never consumed, so other elements can still handle them.
        return false;
    }

    public async Task<bool> OnMouseDblClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        return false;
    }
}
