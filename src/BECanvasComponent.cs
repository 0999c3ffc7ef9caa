using Solrotix.Canvas.Base.Canvas2D;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base;

/// <summary>
/// The parameters and element reference of the canvas that BECanvas renders. The event parameters
/// are Actions because ManagedCanvas hands Actions, and Blazor sets a parameter only from a value
/// of its own type.
/// </summary>
public class BECanvasComponent : ComponentBase
{
    [Parameter]
    public long Height { get; set; }

    [Parameter]
    public long Width { get; set; }

    [Parameter] public Action<MouseEventArgs>? OnClick { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnContextMenu { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnDblClick { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnMouseDown { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnMouseMove { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnMouseOut { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnMouseOver { get; set; }
    [Parameter] public Action<MouseEventArgs>? OnMouseUp { get; set; }
    [Parameter] public Action<WheelEventArgs>? OnMouseWheel { get; set; }
    [Parameter] public Action<PointerEventArgs>? OnPointerDown { get; set; }
    [Parameter] public Action<PointerEventArgs>? OnPointerUp { get; set; }
    [Parameter] public Action<PointerEventArgs>? OnPointerMove { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDrag { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDragEnd { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDragEnter { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDragExit { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDragLeave { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDragOver { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDragStart { get; set; }
    [Parameter] public Action<DragEventArgs>? OnDrop { get; set; }

    [Inject]
    private IJSRuntime _js { get; set; } = default!;

    /// <summary>
    /// The id attribute of the canvas, unique to each component.
    /// </summary>
    public string Id { get; } = Guid.NewGuid().ToString();

    protected ElementReference _canvasRef;

    public ElementReference CanvasReference => _canvasRef;

    /// <summary>
    /// Call it once the canvas has rendered: before then the reference holds no element.
    /// </summary>
    public Task<Canvas2DContext> CreateCanvas2DAsync() => Task.FromResult(new Canvas2DContext(_js, _canvasRef));
}
