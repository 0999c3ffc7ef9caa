namespace Solrotix.Canvas.Base.Canvas2D;

/// <summary>
/// Sent lower-cased, as the canvas keywords.
/// </summary>
public enum TextBaseline
{
    Top,
    Middle,
    Bottom
}

public enum TextAlign
{
    Center
}
