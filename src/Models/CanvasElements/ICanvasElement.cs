namespace Solrotix.Canvas.Base.Models.CanvasElements;

/// <summary>
/// An element that ManagedCanvas keeps in its list and draws. Ids are compared to find an element
/// again, so an update replaces the element that has the same Id.
/// </summary>
public interface ICanvasElement
{
    string Id { get; }
    bool NeedToRedraw { get; }
    void AsBeenUpdated();
    Task Draw(ManagedCanvas canvas);
}

/// <summary>
/// Drawn once into the cached background snapshot instead of on every pass.
/// </summary>
public interface IBackgroundCanvasElement : ICanvasElement
{
}

/// <summary>
/// Mouse handlers return true when they caught the event, so the elements below are skipped.
/// </summary>
public interface IClickableCanvasElement : ICanvasElement
{
    Task<bool> OnMouseClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched);
    Task<bool> OnMouseDblClick(double x, double y, ManagedCanvas canvas, bool alreadyCatched);
}

public interface IMouseMoveCanvasElement : ICanvasElement
{
    Task<bool> OnMouseMouse(double x, double y, ManagedCanvas canvas, bool alreadyCatched);
}

public interface IMouseDownUpCanvasElement : ICanvasElement
{
    Task<bool> OnMouseDown(double x, double y, ManagedCanvas canvas, bool alreadyCatched);
    Task<bool> OnMouseUp(double x, double y, ManagedCanvas canvas, bool alreadyCatched);
}

public interface IMouseOutCanvasElement : ICanvasElement
{
    Task<bool> OnMouseOut(ManagedCanvas canvas, bool alreadyCatched);
}
