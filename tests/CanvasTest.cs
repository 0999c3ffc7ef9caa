using Bunit;
using Solrotix.Canvas.Base.Models.CanvasElements;
using Solrotix.Canvas.Base.Models.CanvasElements.Utils;
using Microsoft.AspNetCore.Components.Web;

namespace Solrotix.Canvas.Base.Tests;

/// <summary>
/// Renders the library's components as a host page does, with bUnit's JS interop standing in for
/// the browser and recording what reaches it. The canvas container measures 1000 by 800.
/// </summary>
public abstract class CanvasTest : BunitContext
{
    protected readonly BunitJSModuleInterop DomModule;

    protected CanvasTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        DomModule = JSInterop.SetupModule("./_content/Solrotix.Canvas.Base/domHelper.js");
        SetProperty("offsetHeight", 800L);
        SetProperty("offsetWidth", 1000L);
    }

    /// <summary>
    /// What getProperty answers from now on for that property name.
    /// </summary>
    protected void SetProperty<T>(string property, T value)
        => DomModule.Setup<T>("getProperty", i => (string?)i.Arguments[1] == property).SetResult(value);

    /// <summary>
    /// Every canvas call sent so far, batched or not, in order, as [name, ...args].
    /// </summary>
    protected List<object?[]> CanvasCalls
        => JSInterop.Invocations["solrotixCanvas.draw"].SelectMany(i => (IEnumerable<object?[]>)i.Arguments[1]!).ToList();

    /// <summary>
    /// The arguments of each call of that name, in order.
    /// </summary>
    protected List<object?[]> Calls(string name, IEnumerable<object?[]>? calls = null)
        => (calls ?? CanvasCalls).Where(c => (string?)c[0] == name).Select(c => c[1..]).ToList();

    /// <summary>
    /// The fill styles of the last pass, from its clearRect on: one color per element drawn.
    /// </summary>
    protected List<object?> PassFills()
    {
        var calls = CanvasCalls;
        var pass = calls.Skip(calls.FindLastIndex(c => (string?)c[0] == "clearRect"));
        return Calls("fillStyle", pass).Select(a => a[0]).ToList();
    }

    protected string? LastStyle()
        => (string?)JSInterop.Invocations["setAttribute"].Last(i => (string?)i.Arguments[1] == "style").Arguments[2];

    protected static MouseEventArgs At(double x, double y) => new() { OffsetX = x, OffsetY = y };

    protected static List<Point> Square(double left, double size = 100)
        => [new(left, left), new(left + size, left), new(left + size, left + size), new(left, left + size)];

    protected static Task Add(IRenderedComponent<ManagedCanvas> canvas, ICanvasElement element, bool keepPosition = true)
        => canvas.InvokeAsync(() => canvas.Instance.AddOrUpdateCanvasElement(element, keepPosition));
}
