using Bunit;
using Solrotix.Canvas.Base.Models.CanvasElements.Polygons;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base.Tests;

public class ManagedCanvasTests : CanvasTest
{
    [Fact]
    public async Task ShowsLoadingUntilTheFirstDrawThenFitsAndRescales()
    {
        var draw = JSInterop.SetupVoid("solrotixCanvas.draw", _ => true);
        var canvas = Render<ManagedCanvas>(p => p.Add(c => c.Loading, "<i>Wait</i>"));
        Assert.Contains("<i>Wait</i>", canvas.Markup);

        draw.SetVoidResult();
        canvas.WaitForAssertion(() => Assert.DoesNotContain("Wait", canvas.Markup));
        // 2000 by 2000 fitted in 1000 by 800.
        Assert.Equal("scale:0.4; display:block", LastStyle());

        // The resize observer calls Rescale on the reference it was handed.
        SetProperty("offsetHeight", 1600L);
        var observed = (DotNetObjectReference<ManagedCanvas>)DomModule.Invocations["registerResizeObserver"].Single().Arguments[1]!;
        await canvas.InvokeAsync(() => observed.Value.Rescale());
        Assert.Equal("scale:0.5; display:block", LastStyle());
    }

    [Fact]
    public async Task NoneScalingKeepsTheScaleRatio()
    {
        var canvas = Render<ManagedCanvas>(p => p.Add(c => c.ScalingMode, ScalingMode.NONE));
        canvas.Instance.ScaleRatio = 0.3;
        await canvas.InvokeAsync(() => canvas.Instance.Rescale());
        Assert.Equal("scale:0.3; display:block", LastStyle());
    }

    [Fact]
    public async Task BackgroundImageSetsTheSizeAndIsCachedWithBackgroundElements()
    {
        SetProperty("height", 500.0);
        SetProperty("width", 1000.0);
        DomModule.Setup<string>("toDataURL", "image/png").SetResult("data:snapshot");
        int? sentBeforeRender = null;
        var canvas = Render<ManagedCanvas>(p => p
            .Add(c => c.BackgroundSrc, "one.png")
            .Add(c => c.BackgroundRender, new ManagedCanvas.BackgroundRenderMethod(js =>
            {
                sentBeforeRender ??= CanvasCalls.Count;
                return Task.CompletedTask;
            })));

        // 1000 by 500 grown toward 2000 by 2000 keeps its ratio.
        var element = canvas.Find("canvas");
        Assert.Equal(("2000", "1000"), (element.GetAttribute("width"), element.GetAttribute("height")));
        // BackgroundRender runs after the clear and before the image is drawn.
        Assert.Equal(1, sentBeforeRender);
        Assert.Equal([0.0, 0.0, 2000.0, 1000.0], Calls("drawImage").First()[1..]);

        var mark = CanvasCalls.Count;
        await Add(canvas, new BackgroundPolygon { Name = null, Color = "background", Vertices = Square(0) });
        await Add(canvas, new Polygon { Name = null, Color = "foreground", Vertices = Square(0) });
        // The background polygon is drawn once, into the snapshot that later passes paint.
        Assert.Equal(["background", "foreground"], Calls("fillStyle", CanvasCalls.Skip(mark)).Select(a => a[0]));
        Assert.Equal("data:snapshot", DomModule.Invocations["createAndLoadImage"].Last().Arguments[0]);

        canvas.Render(p => p.Add(c => c.BackgroundSrc, "two.png"));
        Assert.Contains(DomModule.Invocations["createAndLoadImage"], i => (string?)i.Arguments[0] == "two.png");
        Assert.Equal(["background", "foreground"], PassFills());

        // A background whose size cannot be read leaves the initialization gate open.
        DomModule.Setup<double>("getProperty", i => (string?)i.Arguments[1] == "height").SetException(new JSException("Not loaded"));
        Assert.ThrowsAny<JSException>(() => canvas.Render(p => p.Add(c => c.BackgroundSrc, "three.png")));
        await canvas.Instance.WaitUntilBackgroundInitilized().WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task CanvasShowsExactlyTheElementList()
    {
        var canvas = Render<ManagedCanvas>();
        var a = new Polygon { Name = null, Color = "a", Vertices = Square(0) };
        var b = new Polygon { Name = null, Color = "b", Vertices = Square(0) };
        var backgroundB = new BackgroundPolygon { Id = b.Id, Name = null, Color = "B", Vertices = Square(0) };
        await Add(canvas, a);
        await Add(canvas, b);
        await Add(canvas, a, keepPosition: true);
        Assert.Equal(["a", "b"], PassFills());
        await Add(canvas, a, keepPosition: false);
        Assert.Equal(["b", "a"], PassFills());

        // One Id in one list: b moves to the background and back.
        await Add(canvas, backgroundB);
        Assert.Equal(["B", "a"], PassFills());
        await Add(canvas, b);
        Assert.Equal(["a", "b"], PassFills());

        await canvas.InvokeAsync(() => canvas.Instance.RemoveCanvasElement(a));
        Assert.Equal(["b"], PassFills());

        await Add(canvas, backgroundB);
        await canvas.InvokeAsync(() => canvas.Instance.RemoveAllCanvasElements(removeBackgroundElements: false));
        await canvas.InvokeAsync(() => canvas.Instance.Draw(forceDrawBackgroud: true));
        Assert.Equal(["B"], PassFills());
        await canvas.InvokeAsync(() => canvas.Instance.RemoveAllCanvasElements());
        await canvas.InvokeAsync(() => canvas.Instance.Draw(forceDrawBackgroud: true));
        Assert.Empty(PassFills());
    }

    [Fact]
    public void DropCallsOnDropHandlerWithTheEventAndTheCanvas()
    {
        var canvas = Render<ManagedCanvas>();
        (DragEventArgs Args, ManagedCanvas Canvas)? dropped = null;
        canvas.Instance.OnDropHandler += (e, c) =>
        {
            dropped = (e, c);
            return Task.CompletedTask;
        };

        canvas.Find("canvas").Drop(new DragEventArgs { OffsetX = 5 });

        Assert.Equal(5, dropped?.Args.OffsetX);
        Assert.Same(canvas.Instance, dropped?.Canvas);
        // The browser allows a drop only where dragover is cancelled.
        Assert.Contains(DomModule.Invocations["setAttribute"], i => (string?)i.Arguments[1] == "ondragover" && (string?)i.Arguments[2] == "event.preventDefault()");
    }

    [Fact]
    public async Task ExtractBitmapAsksForTheRegionAtTheRenderSize()
    {
        DomModule.Setup<string?>("extractBitmap", _ => true).SetResult("data:image/png;base64,AA");
        var canvas = Render<ManagedCanvas>();

        var url = await canvas.InvokeAsync(() => canvas.Instance.ExtractBitmap(10, 20, 30, 40));
        await canvas.InvokeAsync(() => canvas.Instance.ExtractBitmap(10, 20, 30, 40, 60, 80));

        Assert.Equal("data:image/png;base64,AA", url);
        var calls = DomModule.Invocations["extractBitmap"];
        Assert.Equal([10.0, 20.0, 30.0, 40.0, 30.0, 40.0], calls[0].Arguments.Skip(1));
        Assert.Equal([10.0, 20.0, 30.0, 40.0, 60.0, 80.0], calls[1].Arguments.Skip(1));
    }

    [Fact]
    public async Task ForceLoadingShowsTheLoadingTextAndHidesTheCanvas()
    {
        var canvas = Render<ManagedCanvas>();

        await canvas.InvokeAsync(() => canvas.Instance.ForceLoading(true));
        Assert.Contains("Chargement...", canvas.Markup);
        Assert.EndsWith("display:none", LastStyle());

        await canvas.InvokeAsync(() => canvas.Instance.ForceLoading(false));
        Assert.DoesNotContain("Chargement...", canvas.Markup);
        Assert.EndsWith("display:block", LastStyle());
    }
}
