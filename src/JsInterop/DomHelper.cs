/*
 * Gives Blazor code access to a JavaScript module of DOM helpers. The module is imported lazily on
 * the first call, and each method awaits that shared import before it calls the module function of
 * the same name. Callers get IJSObjectReference handles to elements or images and pass them back
 * to read or write properties and attributes, register a resize observer, or extract a bitmap
 * region. Disposal releases the module only if a call has started loading it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base.JsInterop;

public class DomHelper(IJSRuntime jsRuntime) : IAsyncDisposable
{
    /// <summary>
    /// Lazy makes callers that arrive together share one import task, so the module is not imported
    /// several times.
    /// </summary>
    private readonly Lazy<Task<IJSObjectReference>> moduleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
            "import", "./_content/Solrotix.Canvas.Base/domHelper.js").AsTask());

    public async ValueTask<IJSObjectReference> GetIJSObjectReference(ElementReference target)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("getIJSObjectReference", target);
    }
    
    public async ValueTask<T> GetProperty<T>(IJSObjectReference target, string property)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<T>("getProperty", target, property);
    }

    public async Task SetProperty<T>(IJSObjectReference target, string property, T value)
    {
        var module = await moduleTask.Value;
        await module.InvokeAsync<T>("setProperty", target, property, value);
    }

    public async ValueTask<T> GetAttribute<T>(IJSObjectReference target, string attribute)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<T>("getAttribute", target, attribute);
    }

    public async Task SetAttribute<T>(IJSObjectReference target, string attribute, T value)
    {
        var module = await moduleTask.Value;
        await module.InvokeAsync<T>("setAttribute", target, attribute, value);
    }

    public async ValueTask<IJSObjectReference> CreateElement(string type)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("createElement", type);
    }
    public async ValueTask<IJSObjectReference> CreateAndLoadImage(string url)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("createAndLoadImage", url);
    }

    public async Task RegisterResizeObserver<T>(IJSObjectReference target, DotNetObjectReference<T> csObj) where T : class
    {
        var module = await moduleTask.Value;
        await module.InvokeVoidAsync("registerResizeObserver", target, csObj);
    }

    public async Task<string?> AddDimensionsToSVG(string svg, string width = "100", string height = "100")
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<string?>("addDimensionsToSVG", svg, width, height);

    }

    public async Task<string?> ExtractBitmap(IJSObjectReference target, double top, double left, double width, double height, double? renderWidth, double? renderHeight)
    {
        var module = await moduleTask.Value;
        // If no render size is given, the region is rendered at its source size: width 200 and
        // height 100 with both nulls render at 200 by 100.
        renderWidth ??= width;
        renderHeight ??= height;
        return await module.InvokeAsync<string?>("extractBitmap", target, top, left, width, height, renderWidth, renderHeight);
    }

    public async ValueTask DisposeAsync()
    {
        // IsValueCreated keeps disposal from starting an import. If the import failed, awaiting it
        // here throws that failure again.
        if (moduleTask.IsValueCreated)
        {
            var module = await moduleTask.Value;
            await module.DisposeAsync();
        }
    }
}
