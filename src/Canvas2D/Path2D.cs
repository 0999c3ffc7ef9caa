using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base.Canvas2D;

/// <summary>
/// A browser Path2D, held by reference so it is built once and filled on every draw.
/// </summary>
public class Path2D(IJSRuntime jsRuntime) : IAsyncDisposable
{
    internal IJSObjectReference? Reference { get; private set; }

    /// <summary>
    /// Builds the path from SVG path data; null gives an empty path.
    /// </summary>
    public async Task Initialize(string? svgPath)
    {
        Reference = await jsRuntime.InvokeAsync<IJSObjectReference>("solrotixCanvas.createPath2D", svgPath);
    }

    public async ValueTask DisposeAsync()
    {
        if (Reference != null)
        {
            await Reference.DisposeAsync();
            Reference = null;
        }
    }
}
