/*
 * Adds mouse dragging and double-click removal to an image element. A mouse down inside the image
 * starts a drag and stores the pointer position. Each mouse move then shifts Center by the pointer
 * delta and notifies OnUpdate, until mouse up or mouse out clears the focus flag. Handlers return
 * whether they consumed the event, and the down, move, click and double-click handlers do nothing
 * when alreadyCatched says another element took it.
 */
using Solrotix.Canvas.Base.Models.CanvasElements.Utils;

namespace Solrotix.Canvas.Base.Models.CanvasElements.Images;

public class DragableImageElement : ImageElement, IMouseMoveCanvasElement, ICanvasElement, IMouseDownUpCanvasElement, IMouseOutCanvasElement, IClickableCanvasElement
{
    public delegate Task OnUpdateEvent(DragableImageElement image);

    public OnUpdateEvent? OnUpdate { get; set; }
    public OnUpdateEvent? OnRemove { get; set; }
    public bool RemoveOnDblClick { get; set; } = true;
    public bool TopLevelOnDrag { get; set; } = true;
    public bool _focused = false;
    private Point _previousDragAndDropPosition = new(0, 0);
    public async Task<bool> OnMouseDown(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if(alreadyCatched) return false;
        if (IsInside(x,y, canvas))
        {
            _focused = true;
            // When TopLevelOnDrag is set, the element passes itself to
            // canvas.AddOrUpdateCanvasElement and is marked for redraw before the drag starts.
            if (this.TopLevelOnDrag)
            {
                await canvas.AddOrUpdateCanvasElement(this);
                AsBeenUpdated();
            }
            _previousDragAndDropPosition.X = x;
            _previousDragAndDropPosition.Y = y;
            return true;
        }

        return false;
    }

    public async Task<bool> OnMouseMouse(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (alreadyCatched) return false;
        if (_focused)
        {
            if (Center != null)
            {
                // Center moves by the pointer delta and is changed in place. Going from (100, 100)
                // to (110, 95) adds 10 to X and subtracts 5 from Y. OnUpdate sees the moved Center
                // before the stored position advances.
                Center.X -= _previousDragAndDropPosition.X - x;
                Center.Y -= _previousDragAndDropPosition.Y - y;
                AsBeenUpdated();
                if (OnUpdate != null)
                {
                    await OnUpdate.Invoke(this);
                }
                _previousDragAndDropPosition.X = x;
                _previousDragAndDropPosition.Y = y;
                return true;
            }
        }
        return false;
    }

    public async Task<bool> OnMouseOut(ManagedCanvas canvas, bool alreadyCatched)
    {
        _focused = false;
        return true;
    }

    /// <summary>
    /// Ignores alreadyCatched so that a drag always ends. It returns true only when a drag was in
    /// progress.
    /// </summary>
    public async Task<bool> OnMouseUp(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        var modified = false;
        if (_focused)
        {
            modified = true;
        }
        _focused = false;
        return modified;
    }

    public async Task<bool> OnMouseClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (alreadyCatched) return false;
        if (IsInside(x,y, canvas))
        {
            return true;
        }

        return false;
    }

    public async Task<bool> OnMouseDblClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched)
    {
        if (alreadyCatched) return false;
        if (IsInside(x,y, canvas))
        {
            if (RemoveOnDblClick)
            {
                // OnRemove runs before the canvas removes the element. A hit returns true even
                // when RemoveOnDblClick is off, so the double click still counts as handled.
                if (OnRemove != null)
                {
                    await OnRemove.Invoke(this);
                }
                await canvas.RemoveCanvasElement(this);
            }
            return true;
        }

        return false;
    }
}
