namespace Solrotix.Canvas.Base;

/// <summary>
/// How the canvas is fitted to its container: to its width, its height, both (the smaller ratio),
/// or not at all, where ScaleRatio is kept as set.
/// </summary>
public enum ScalingMode
{
    WIDTH,
    HEIGHT,
    BOTH,
    NONE
}
