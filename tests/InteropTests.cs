using Bunit;
using Solrotix.Canvas.Base.Extents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Solrotix.Canvas.Base.Tests;

public class InteropTests : CanvasTest
{
    [Fact]
    public async Task DomHelperMethodsReachTheirScriptFunctions()
    {
        var canvas = Render<ManagedCanvas>();
        var dom = canvas.Instance.DomHelper!;

        var element = await dom.CreateElement("div");
        await dom.SetProperty(element, "textContent", "text");
        await dom.GetProperty<string>(element, "textContent");
        await dom.SetAttribute(element, "title", "title");
        await dom.GetAttribute<string>(element, "title");
        await dom.CreateAndLoadImage("cat.png");
        await dom.AddDimensionsToSVG("<svg/>", "10", "20");

        object?[] Sent(string function) => DomModule.Invocations[function].Last().Arguments.ToArray();
        Assert.Equal(["div"], Sent("createElement"));
        Assert.Equal([element, "textContent", "text"], Sent("setProperty"));
        Assert.Equal([element, "textContent"], Sent("getProperty"));
        Assert.Equal([element, "title", "title"], Sent("setAttribute"));
        Assert.Equal([element, "title"], Sent("getAttribute"));
        Assert.Equal(["cat.png"], Sent("createAndLoadImage"));
        Assert.Equal(["<svg/>", "10", "20"], Sent("addDimensionsToSVG"));
        // ManagedCanvas takes references to its container and canvas, and observes the container.
        Assert.Equal([canvas.Instance.Canvas!.CanvasReference], Sent("getIJSObjectReference"));
        Assert.IsAssignableFrom<Microsoft.JSInterop.IJSObjectReference>(Sent("registerResizeObserver")[0]);
    }

    [Fact]
    public async Task BareCanvasDrawsAtOnceOrInAnOrderedBatch()
    {
        MouseEventArgs? clicked = null;
        var canvas = Render<BECanvas>(p => p
            .Add(c => c.Width, 300L)
            .Add(c => c.Height, 150L)
            .Add(c => c.OnClick, e => clicked = e));
        var element = canvas.Find("canvas");
        Assert.Equal((canvas.Instance.Id, "300", "150"), (element.Id, element.GetAttribute("width"), element.GetAttribute("height")));
        element.Click(At(1, 2));
        Assert.Equal(1, clicked?.OffsetX);

        var context = await canvas.Instance.CreateCanvas2DAsync();
        await context.FillRectAsync(0, 0, 10, 10);
        await context.BeginBatchAsync();
        await context.SetFillStyleAsync("blue");
        await context.FillTextAsync("x", 1, 2);
        Assert.Single(JSInterop.Invocations["solrotixCanvas.draw"]);
        await context.EndBatchAsync();

        var sent = JSInterop.Invocations["solrotixCanvas.draw"];
        Assert.Equal(canvas.Instance.CanvasReference, sent[1].Arguments[0]);
        Assert.Equal([["fillRect", 0.0, 0.0, 10.0, 10.0]], (IEnumerable<object?[]>)sent[0].Arguments[1]!);
        Assert.Equal([["fillStyle", "blue"], ["fillText", "x", 1.0, 2.0]], (IEnumerable<object?[]>)sent[1].Arguments[1]!);
    }

    [Fact]
    public void DidParameterChangeOnlyForAPassedDifferentValue()
    {
        var parameters = ParameterView.FromDictionary(new Dictionary<string, object?> { ["BackgroundSrc"] = "a.png" });

        Assert.True(parameters.DidParameterChange("BackgroundSrc", "b.png"));
        Assert.False(parameters.DidParameterChange("BackgroundSrc", "a.png"));
        Assert.False(parameters.DidParameterChange("Loading", "a.png"));
    }
}
