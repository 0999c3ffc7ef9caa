/*
 * Hosts an HTML canvas in a Blazor component, scales it to fit its container, and redraws a list
 * of canvas elements over a cached background. After the first render, OnFirstRenderAsync gets JS
 * references to the container and canvas, registers a resize observer that calls Rescale, loads
 * the background, and draws. Draw renders the background layer only when flagged. It saves that
 * layer as a PNG snapshot and then paints the snapshot plus the foreground elements on later
 * draws. Element lists are changed under the same semaphore that Draw uses. Mouse events go to
 * matching elements from last to first, and each event ends with a Draw.
 */
using System.Globalization;
using Solrotix.Canvas.Base.Canvas2D;
using Solrotix.Canvas.Base.Extents;
using Solrotix.Canvas.Base.Helpers;
using Solrotix.Canvas.Base.JsInterop;
using Solrotix.Canvas.Base.Models.CanvasElements;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base;

public class ManagedCanvas : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Receives the JS canvas reference; Draw calls it after clearing the canvas and before drawing
    /// the background image and background elements.
    /// </summary>
    public delegate Task BackgroundRenderMethod(IJSObjectReference jsCanvas);
    
    public delegate Task OnDropEvent(DragEventArgs e, ManagedCanvas canvas);

    /// <summary>
    /// Fallback internal canvas size, used until a background image sets its own size and whenever
    /// BackgroundSrc is null.
    /// </summary>
    [Parameter]
    public long DefaultInternalWidth { get; set; } = 2000;

    [Parameter]
    public long DefaultInternalHeight { get; set; } = 2000;

    /// <summary>
    /// CSS scale applied to the canvas element. Rescale recomputes it in every mode except NONE,
    /// where it keeps whatever value it holds (1 by default).
    /// </summary>
    public double ScaleRatio = 1;

    [Parameter]
    public ScalingMode ScalingMode { get; set; } = ScalingMode.BOTH;

    [Parameter]
    public string? BackgroundSrc { get; set; }
    
    [Parameter]
    public BackgroundRenderMethod? BackgroundRender { get; set; }

    /// <summary>
    /// Loaded source image for BackgroundSrc, drawn stretched to the full internal size when the
    /// background layer is rebuilt.
    /// </summary>
    private IJSObjectReference? _backgroundImg;

    /// <summary>
    /// Null until InitializeBackgroundImg runs, so CurrentInternalWidth falls back to the default
    /// until then.
    /// </summary>
    private long? _internalWidth = null;
    public long CurrentInternalWidth => _internalWidth ?? DefaultInternalWidth;
    
    private long? _internalHeight = null;
    public long CurrentInternalHeight => _internalHeight ?? DefaultInternalHeight;

    /// <summary>
    /// Sizes the inner div around the canvas. WIDTH fixes its height to the scaled internal height,
    /// and HEIGHT fixes its width to the scaled internal width. For example, with height 2000 and
    /// ScaleRatio 0.5, WIDTH gives "height:1000px". Any mode not listed throws.
    /// </summary>
    private string _style
    {
        get
        {
            return ScalingMode switch
            {
                ScalingMode.WIDTH => $"width:100%;height:{(CurrentInternalHeight * ScaleRatio).ToString(_cssCultureInfo)}px;display:flex;align-content:center;justify-content:center;align-items:center;overflow:hidden;",
                ScalingMode.HEIGHT => $"width:{(CurrentInternalWidth * ScaleRatio).ToString(_cssCultureInfo)}px;height:100%;display:flex;align-content:center;justify-content:center;align-items:center;overflow:hidden;",
                ScalingMode.BOTH => "width:100%;height:100%;display:flex;align-content:center;justify-content:center;align-items:center;overflow:hidden;",
                ScalingMode.NONE => "width:100%;height:100%;display:flex;flex-wrap:wrap;align-content:space-around;justify-content:space-around;overflow:auto;",
                _ => throw new NotSupportedException(ScalingMode.ToString()),
            };
        }
    }

    /// <summary>
    /// Forces a dot as the decimal separator in CSS numbers. For example, 333.25 stays "333.25"
    /// rather than a comma form under another current culture.
    /// </summary>
    private readonly CultureInfo _cssCultureInfo = CultureInfo.CreateSpecificCulture("en-US");

    [Inject]
    private IJSRuntime _js { get; set; }

    /// <summary>
    /// Captured by BuildRenderTree and measured by Rescale through offsetHeight and offsetWidth.
    /// </summary>
    private ElementReference _containerDiv;
    private IJSObjectReference? _jsContainerDiv;
    private IJSObjectReference? _jsCanvas;
    private Canvas2DContext? _canvasContext;
    private double _containerHeight;
    private double _containerWidth;
    private DomHelper? _domHelper;
    /// <summary>
    /// PNG snapshot of the last rendered background layer; the non-background path of Draw paints
    /// it instead of redrawing background elements.
    /// </summary>
    private IJSObjectReference? background;

    public BECanvas? Canvas { get; set; }

    public Canvas2DContext? CanvasContext => _canvasContext;

    public DomHelper? DomHelper => _domHelper;

    public IJSRuntime JsRuntime => _js;

    #region Canvas Elements

    /// <summary>
    /// Foreground elements in drawing order. Later entries paint over earlier ones and receive
    /// mouse events first.
    /// </summary>
    private List<ICanvasElement> _elements = new();

    /// <summary>
    /// Elements baked into the background snapshot; a change to this list must set _drawBackground
    /// so the snapshot is rebuilt.
    /// </summary>
    private List<IBackgroundCanvasElement> _backgroundElements = new();

    /// <summary>
    /// Starts true so the first Draw builds the snapshot. While true, the canvas is hidden and the
    /// loading content is shown.
    /// </summary>
    private bool _drawBackground = true;

    #endregion Canvas Elements

    CancellationTokenSource source = new CancellationTokenSource();
    
    #region Events

    #region Lifecycle events

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Created here so it exists before OnFirstRenderAsync needs it.
        _domHelper = new DomHelper(_js);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // JS interop and the captured component and element references are only usable after
            // the first render, so all canvas setup happens here.
            await OnFirstRenderAsync();
        }
    }
    
    [Parameter]
    public RenderFragment? Loading { get; set; }

    #endregion Lifecycle events

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "managed-canvas-container");
        builder.AddAttribute(2, "style", "width:100%;height:100%;display:flex;align-content:center;justify-content:center;align-items:center;overflow:auto;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", _style);
        builder.AddEventPreventDefaultAttribute(5, "ondragover", true);
        builder.AddEventPreventDefaultAttribute(6, "ondrop", true);
        // The inner div, not the outer container, is the element whose size drives scaling.
        builder.AddElementReferenceCapture(7, reference => _containerDiv = reference);
        // The loading content and the canvas display share this condition: _display hides the
        // canvas exactly when this placeholder is shown.
        if (_drawBackground || _forceLoading)
        {
            if (Loading != null)
            {
                builder.AddContent(8, Loading);
            }
            else
            {
                builder.AddMarkupContent(9, "<b>Chargement...</b>");
            }
        }
        builder.OpenComponent<BECanvas>(10);
        builder.AddComponentParameter(11, "Height", CurrentInternalHeight);
        builder.AddComponentParameter(12, "Width", CurrentInternalWidth);
        builder.AddComponentParameter(13, "OnMouseMove", new Action<MouseEventArgs>(OnMouseMove));
        builder.AddComponentParameter(14, "OnMouseDown", new Action<MouseEventArgs>(OnMouseDown));
        builder.AddComponentParameter(15, "OnMouseUp", new Action<MouseEventArgs>(OnMouseUp));
        builder.AddComponentParameter(16, "OnClick", new Action<MouseEventArgs>(OnMouseClick));
        builder.AddComponentParameter(17, "OnDblClick", new Action<MouseEventArgs>(OnMouseDblClick));
        builder.AddComponentParameter(18, "OnMouseOut", new Action<MouseEventArgs>(OnMouseOut));
        builder.AddComponentParameter(19, "OnDrop", new Action<DragEventArgs>(OnDrop));
        builder.AddComponentParameter(20, "OnDragOver", new Action<DragEventArgs>(OnDragOver));
        builder.AddComponentParameter(21, "OnDragEnd", new Action<DragEventArgs>(OnDragEnd));
        // Canvas is set only once the component is rendered, which is why OnFirstRenderAsync
        // checks it.
        builder.AddComponentReferenceCapture(22, component => Canvas = (BECanvas)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion Rendering
    
    /// <summary>
    /// Set only after the first full draw. SetParametersAsync skips its own refresh until then,
    /// because OnFirstRenderAsync does that work.
    /// </summary>
    public bool _rendered { get; set; } = false;
    public bool Disposed {get; private set;} = false;
    /// <summary>
    /// One-shot request consumed by Draw, used when no element reports NeedToRedraw but the canvas
    /// still changed, such as after a removal.
    /// </summary>
    public bool ForceRedraw {get;set;} = false;

    /// <summary>
    /// Single slot that guards both drawing and changes to the element lists.
    /// </summary>
    private SemaphoreSlim _drawSemaphore = new SemaphoreSlim(1);

    /// <summary>
    /// Held while a background image loads; WaitUntilBackgroundInitilized waits on it.
    /// </summary>
    private SemaphoreSlim _initBackgroundSemaphore = new SemaphoreSlim(1);
    private bool _forceLoading = false;

    protected async Task OnFirstRenderAsync()
    {
        if (DomHelper == null)
        {
            throw new ArgumentNullException(nameof(_domHelper));
        }

        if (Canvas == null)
        {
            throw new ArgumentNullException(nameof(Canvas));
        }
        
        // Passed to the resize observer so JS can call back into Rescale when the container size
        // changes.
        var dotNetRef = DotNetObjectReference.Create(this);
        _jsContainerDiv = await DomHelper.GetIJSObjectReference(_containerDiv);
        await DomHelper.RegisterResizeObserver(_jsContainerDiv, dotNetRef);

        _jsCanvas = await DomHelper.GetIJSObjectReference(Canvas.CanvasReference);
        // Browsers fire drop only when dragover's default is prevented, so the canvas itself is
        // set up to accept drops.
        await DomHelper.SetAttribute(_jsCanvas, "ondragover", "event.preventDefault()");
        await DomHelper.SetAttribute(_jsCanvas, "ondrop", "event.preventDefault()");
        _canvasContext = await Canvas.CreateCanvas2DAsync();
        // Loads the background and sets the internal size first, so Rescale computes the ratio
        // against the final dimensions.
        await InitializeBackgroundImg();
        await Rescale();
        await Draw();
        _rendered = true;
    }

    /// <summary>
    /// Acquires and releases at once, so it returns only after any background load in progress has
    /// finished.
    /// </summary>
    public async Task WaitUntilBackgroundInitilized()
    {
        await _initBackgroundSemaphore.WaitAsync();
        _initBackgroundSemaphore.Release();
    }
    
    public async Task ForceLoading(bool forceLoading)
    {
        _forceLoading = forceLoading;
        StateHasChanged();
        // The short delay yields so the render requested by StateHasChanged can run. Rescale then
        // sets the canvas display style.
        await Task.Delay(1);
        await Rescale();
    }

    public async Task InitializeBackgroundImg()
    {
        if (DomHelper == null)
        {
            return;
        }
        await _initBackgroundSemaphore.WaitAsync();
        try
        {
            if (BackgroundSrc != null)
            {
                _backgroundImg = await DomHelper.CreateAndLoadImage(BackgroundSrc);
                var imgHeight = await DomHelper.GetProperty<double>(_backgroundImg, "height");
                var imgWidth = await DomHelper.GetProperty<double>(_backgroundImg, "width");
                // Fits the image inside the default size and keeps its aspect ratio. For example,
                // if the helper returns 1.5 for a 1000x600 image, the internal size becomes
                // 1500x900, with fractions truncated by the casts.
                var ratio = CalculationsHelper.CalculateRatioFromContainerDimensions(DefaultInternalHeight, DefaultInternalWidth, imgHeight, imgWidth, ScalingMode.BOTH);
                _internalHeight = (long)(imgHeight * ratio);
                _internalWidth = (long)(imgWidth * ratio);
            }
            else
            {
                _backgroundImg = null;
                _internalHeight = DefaultInternalHeight;
                _internalWidth = DefaultInternalWidth;
            }

            // A new background source invalidates the cached snapshot, so the next Draw rebuilds
            // it.
            _drawBackground = true;
        }
        finally
        {
            // Released even when the image fails to load, so later waits go on.
            _initBackgroundSemaphore.Release();
        }
        await Rescale();

    }

    /// <summary>
    /// Called from JS by the resize observer and from within this class. It returns quietly before
    /// the first render, while the JS references are still null.
    /// </summary>
    [JSInvokable]
    public async Task Rescale()
    {
        if (DomHelper == null || _jsContainerDiv == null || _jsCanvas == null)
        {
            return;
        }

        _containerHeight = await DomHelper.GetProperty<long>(_jsContainerDiv, "offsetHeight");
        _containerWidth = await DomHelper.GetProperty<long>(_jsContainerDiv, "offsetWidth");
        if (ScalingMode != ScalingMode.NONE)
        {
            ScaleRatio = GetFitScaleRatio(ScalingMode);
        }

        // Applies both the scale and the visibility in one style write; Draw calls this after
        // building the snapshot so the canvas becomes visible.
        await DomHelper.SetAttribute(_jsCanvas, "style", $"scale:{ScaleRatio.ToString(CultureInfo.InvariantCulture)}; display:{_display}");
        // Re-renders so _style and the loading placeholder reflect the new ratio and flags.
        StateHasChanged();
        
    }

    private string _display
    {
        get
        {
            if (!_drawBackground && !_forceLoading)
            {
                return "block";
            }
            else
            {
                return "none";
            }
        }
    }

    /// <summary>
    /// Compares the measured container size against the current internal size using the given mode.
    /// </summary>
    public double GetFitScaleRatio(ScalingMode scalingMode)
        => CalculationsHelper.CalculateRatioFromContainerDimensions(_containerHeight, _containerWidth, CurrentInternalHeight, CurrentInternalWidth, scalingMode);

    /// <summary>
    /// Reversed so the element drawn last, which sits on top, is offered the event first.
    /// </summary>
    private List<T> GetElementsByType<T>() where T : ICanvasElement
     => _elements.Where(e => e is T).Select(e => (T)e).Reverse().ToList();
    
    /// <summary>
    /// Acquires and releases at once to wait for a draw or list change in progress.
    /// </summary>
    public async Task WaitUntilDrawFinished()
    {
        await _drawSemaphore.WaitAsync();
        _drawSemaphore.Release();
    }
    
    public async Task Draw(bool forceDrawBackgroud = false)
    {
        // Set before the guards, so the request is kept even if drawing cannot happen yet.
        if (forceDrawBackgroud)
        {
            _drawBackground = true;
        }
        if (DomHelper == null || _canvasContext == null)
        {
            return;
        }

        // Returns early when nothing changed, which keeps the frequent Draw calls from mouse moves
        // cheap.
        bool elementToRedraw = _elements.Any(e => e.NeedToRedraw);
        if (!elementToRedraw && !_drawBackground && !ForceRedraw)
        {
            return;
        }

        // Cleared before taking the semaphore. If another draw holds it for more than 1 ms, this
        // call returns without drawing.
        ForceRedraw = false;
        
        if (! await _drawSemaphore.WaitAsync(1))
        {
            return;
        }
        try
        {
            if (_drawBackground)
            {
                await _canvasContext.ClearRectAsync(0, 0, CurrentInternalWidth, CurrentInternalHeight);
                if (BackgroundRender != null)
                {
                    // Runs outside the batch, directly on the JS canvas, after the clear and
                    // before the image and background elements.
                    await BackgroundRender(_jsCanvas);
                }
                await _canvasContext.BeginBatchAsync();
                if (_backgroundImg != null)
                {
                    await _canvasContext.DrawImageAsync(_backgroundImg, 0, 0, CurrentInternalWidth, CurrentInternalHeight);
                }

                foreach (var backgroundElement in _backgroundElements)
                {
                    await backgroundElement.Draw(this);
                }
                
                await _canvasContext.EndBatchAsync();
                // Captures the cleared canvas with the custom render, background image and
                // background elements as a PNG data URL, and reloads it as an image for later
                // draws.
                var url = await _jsCanvas.InvokeAsync<string>("toDataURL", "image/png");
                // The previous snapshot is no longer painted, so the browser can let it go.
                if (background != null)
                {
                    await background.DisposeAsync();
                }
                background = await DomHelper.CreateAndLoadImage(url);
                _drawBackground = false;
                // _drawBackground is now false, so Rescale shows the canvas and the loading
                // placeholder disappears.
                await Rescale();
                // Opens the batch that the foreground elements share with the other branch; it is
                // closed after the element loop.
                await _canvasContext.BeginBatchAsync();
            }
            else
            {
                await _canvasContext.BeginBatchAsync();
                await _canvasContext.ClearRectAsync(0, 0, CurrentInternalWidth, CurrentInternalHeight);
                // Reuses the snapshot instead of redrawing every background element on each pass.
                await _canvasContext.DrawImageAsync(background, 0, 0, CurrentInternalWidth, CurrentInternalHeight);
            }

            foreach (var element in _elements)
            {
                await element.Draw(this);
            }

            await _canvasContext.EndBatchAsync();

        }
        catch (Exception)
        {
            // Once DisposeAsync has run, drawing failures are swallowed; before that they
            // propagate to the caller.
            if (!Disposed)
            {
                throw;
            }
        }
        finally
        {
            // Always released, so a failed draw does not block later draws or list changes.
            _drawSemaphore.Release(1);
        }
    }

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // Must be read before the base call assigns the new value, or the comparison would always
        // see equal values.
        var backgroundSrcUpdated = parameters.DidParameterChange(nameof(BackgroundSrc), BackgroundSrc);

        await base.SetParametersAsync(parameters);

        if (!_rendered)
        {
            return;
        }

        if (backgroundSrcUpdated)
        {
            await InitializeBackgroundImg();
        }

        await Rescale();
        await Draw();

    }

    public async Task<ICanvasElement> AddOrUpdateCanvasElement(ICanvasElement element, bool keepPosition = true, bool draw = true)
    {
        // Held only while the lists change. It is released before Draw, which takes the same
        // semaphore and would give up after 1 ms if still held.
        await _drawSemaphore.WaitAsync();
        // An element with a given Id lives in only one list, so it is removed from the other list
        // before it is inserted.
        if(element is IBackgroundCanvasElement bgElement)
        {
            // With keepPosition an existing entry is replaced in place, keeping its drawing order.
            // Without it the entry moves to the end, drawn on top.
            if(keepPosition)
            {
                _elements.RemoveAll(e => e.Id == bgElement.Id);
                var index = _backgroundElements.FindIndex(e => e.Id == bgElement.Id);
                if(index>=0)
                {
                    _backgroundElements[index] = bgElement;
                }
                else
                {
                    _backgroundElements.Add(bgElement);
                }
            }
            else
            {
                _elements.RemoveAll(e => e.Id == bgElement.Id);
                _backgroundElements.RemoveAll(e => e.Id == bgElement.Id);
                _backgroundElements.Add(bgElement);
            }
            _drawBackground = true;
            await Rescale();
        }
        else if(keepPosition)
        {
            // An element moving from the background to the foreground also invalidates the
            // snapshot.
            var removed = _backgroundElements.RemoveAll(e => e.Id == element.Id);
            if(removed > 0)
            {
                _drawBackground = true;
                await Rescale();
            }
            var index = _elements.FindIndex(e => e.Id == element.Id);
            if(index>=0)
            {
                _elements[index] = element;
            }
            else
            {
                _elements.Add(element);
            }
        }
        else
        {
            var removed = _backgroundElements.RemoveAll(e => e.Id == element.Id);
            if(removed > 0)
            {
                _drawBackground = true;
                await Rescale();
            }
            _elements.RemoveAll(e => e.Id == element.Id);
            _elements.Add(element);
        }
        element.AsBeenUpdated();
        _drawSemaphore.Release();
        if(draw)
        {
            await Draw();
        }
        return element;
    }

    public async Task<bool> RemoveCanvasElement(ICanvasElement element, bool draw = true)
    {
        await _drawSemaphore.WaitAsync();
        var res = _elements.RemoveAll(e => e.Id == element.Id);
        var resBg = _backgroundElements.RemoveAll(e => e.Id == element.Id);
        if(resBg > 0)
        {
            _drawBackground = true;
            await Rescale();
        }
        res += resBg;
        _drawSemaphore.Release();
        if(res>0)
        {
            // A removed element cannot report NeedToRedraw, so this flag makes Draw repaint
            // without it.
            ForceRedraw = true;
            if(draw)
            {
                await Draw();
            }
        }
        
        return res>0;
    }

    public async Task<bool> RemoveAllCanvasElements(bool removeBackgroundElements = true,bool draw = true)
    {
        await _drawSemaphore.WaitAsync();
        var res = _elements.RemoveAll(e => true);
        // The predicate ignores the element, so this removes every background element or none of
        // them.
        var resBg = _backgroundElements.RemoveAll(e => removeBackgroundElements);
        if(resBg > 0)
        {
            _drawBackground = true;
            await Rescale();
        }
        res += resBg;
        _drawSemaphore.Release();
        if(res>0)
        {
            ForceRedraw = true;
            if(draw)
            {
                await Draw();
            }
        }
        return res>0;
    }

    /// <summary>
    /// Each handler reads offsets relative to the canvas and passes the current caught flag. Once
    /// an element returns true, the remaining elements are skipped. Every event then ends with a
    /// Draw so element changes appear.
    /// </summary>
    private async void OnMouseMove(MouseEventArgs args)
    {
        var x = args.OffsetX;
        var y = args.OffsetY;
        bool eventCaught = false;
        var elems = this.GetElementsByType<IMouseMoveCanvasElement>();
        foreach (var element in elems)
        {
            if(!eventCaught)
            {
                // OnMouseMouse is the member name the move interface exposes.
                eventCaught = await element.OnMouseMouse(x, y, this, eventCaught);
            }
        }
        await Draw();
    }

    private async void OnMouseClick(MouseEventArgs args)
    {
        var x = args.OffsetX;
        var y = args.OffsetY;
        bool eventCaught = false;
        var elems = this.GetElementsByType<IClickableCanvasElement>();
        foreach (var element in elems)
        {
            if(!eventCaught)
            {
                eventCaught = await element.OnMouseClick(x, y, this, eventCaught);
            }
        }
        await Draw();
    }

    private async void OnMouseDblClick(MouseEventArgs args)
    {
        var x = args.OffsetX;
        var y = args.OffsetY;
        bool eventCaught = false;
        var elems = this.GetElementsByType<IClickableCanvasElement>();
        foreach (var element in elems)
        {
            if(!eventCaught)
            {
                eventCaught = await element.OnMouseDblClick(x, y, this, eventCaught);
            }
        }
        await Draw();
    }

    private async void OnMouseUp(MouseEventArgs args)
    {
        var x = args.OffsetX;
        var y = args.OffsetY;
        bool eventCaught = false;
        var elems = this.GetElementsByType<IMouseDownUpCanvasElement>();
        foreach (var element in elems)
        {
            if(!eventCaught)
            {
                eventCaught = await element.OnMouseUp(x, y, this, eventCaught);
            }
        }
        await Draw();
    }

    private async void OnMouseDown(MouseEventArgs args)
    {
        var x = args.OffsetX;
        var y = args.OffsetY;
        bool eventCaught = false;
        var elems = this.GetElementsByType<IMouseDownUpCanvasElement>();
        foreach (var element in elems)
        {
            if(!eventCaught)
            {
                eventCaught = await element.OnMouseDown(x, y, this, eventCaught);
            }
        }
        await Draw();
    }

    private async void OnMouseOut(MouseEventArgs args)
    {
        var x = args.OffsetX;
        var y = args.OffsetY;
        bool eventCaught = false;
        var elems = this.GetElementsByType<IMouseOutCanvasElement>();
        foreach (var element in elems)
        {
            if(!eventCaught)
            {
                // Mouse-out passes no coordinates, only the canvas and the caught flag.
                eventCaught = await element.OnMouseOut(this, eventCaught);
            }
        }
        await Draw();
    }

    public event OnDropEvent? OnDropHandler;
    
    /// <summary>
    /// Lets the host handle a drop with access to this canvas, then redraws so any elements added
    /// by the handler appear.
    /// </summary>
    public async void OnDrop(DragEventArgs arg)
    {
        if (OnDropHandler != null)
        {
            await OnDropHandler(arg, this);
        }
        await Draw();
    }
     public async void OnDragOver(DragEventArgs arg)
    {
    }

    public async void OnDragEnd(DragEventArgs arg)
    {
    }

    #endregion Events

    #region Public helpers

    public async Task<string> ExtractBitmap(double top, double left, double width, double height, double? renderWidth = null, double? renderHeight = null)
    {
        // Delegates to the DOM helper with the live canvas reference; after DisposeAsync,
        // DomHelper is null.
        return await DomHelper.ExtractBitmap(_jsCanvas, top, left, width, height, renderWidth, renderHeight);
    }

    #endregion Public helpers

    #region Dispose

    public async ValueTask DisposeAsync()
    {
        // After these references are cleared, Rescale and Draw return at their guards, and a draw
        // already running no longer rethrows its failures.
        Disposed = true;
        _js = null;
        _jsCanvas = null;
        Canvas = null;
        _domHelper = null;
    }

    #endregion Dispose
}
