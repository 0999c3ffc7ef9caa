/*
 * Holds text measurement values, one double for each field of the HTML canvas TextMetrics result:
 * advance width, bounding boxes, em-height extents and baseline offsets. All values are settable
 * and none are checked.
 */
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base.Model;
public class TextMetrics
{
    public double Width { get; set; }
    public double ActualBoundingBoxLeft { get; set; }
    public double ActualBoundingBoxRight { get; set; }
    public double FontBoundingBoxAscent { get; set; }
    public double FontBoundingBoxDescent { get; set; }
    public double ActualBoundingBoxAscent { get; set; }
    public double ActualBoundingBoxDescent { get; set; }
    public double EmHeightAscent { get; set; }
    public double EmHeightDescent { get; set; }
    public double HangingBaseline { get; set; }
    public double AlphabeticBaseline { get; set; }
    public double IdeographicBaseline { get; set; }
}
