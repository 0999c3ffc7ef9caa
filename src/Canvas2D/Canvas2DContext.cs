using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base.Canvas2D;

/// <summary>
/// The 2D context of one canvas, drawn through blazor.extensions.canvas.js. Each call is sent as
/// [name, ...args]: the script calls a context method of that name, or sets the property.
/// </summary>
public class Canvas2DContext
{
    private const string DrawFunction = "solrotixCanvas.draw";

    private readonly IJSRuntime _js;
    private readonly ElementReference _canvas;
    // Calls queued since BeginBatchAsync; null outside a batch, where each call is sent at once.
    private List<object?[]>? _batch;

    internal Canvas2DContext(IJSRuntime js, ElementReference canvas)
    {
        _js = js;
        _canvas = canvas;
    }

    public Task SetFontAsync(string value) => CallAsync("font", value);

    public Task SetTextBaselineAsync(TextBaseline value) => CallAsync("textBaseline", value.ToString().ToLowerInvariant());

    public Task SetTextAlignAsync(TextAlign value) => CallAsync("textAlign", value.ToString().ToLowerInvariant());

    public Task SetFillStyleAsync(string value) => CallAsync("fillStyle", value);

    public Task FillTextAsync(string text, double x, double y) => CallAsync("fillText", text, x, y);

    public Task FillRectAsync(double x, double y, double width, double height) => CallAsync("fillRect", x, y, width, height);

    public Task ClearRectAsync(double x, double y, double width, double height) => CallAsync("clearRect", x, y, width, height);

    public Task DrawImageAsync(IJSObjectReference image, double x, double y, double width, double height) => CallAsync("drawImage", image, x, y, width, height);

    public Task FillAsync(Path2D path) => CallAsync("fill", path.Reference);

    public Task BeginBatchAsync()
    {
        _batch ??= new();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sends the queued calls in one interop call, in the order they were made.
    /// </summary>
    public async Task EndBatchAsync()
    {
        var calls = _batch;
        _batch = null;
        if (calls is { Count: > 0 })
        {
            await _js.InvokeVoidAsync(DrawFunction, _canvas, calls);
        }
    }

    private async Task CallAsync(params object?[] call)
    {
        if (_batch != null)
        {
            _batch.Add(call);
            return;
        }
        await _js.InvokeVoidAsync(DrawFunction, _canvas, new[] { call });
    }
}
