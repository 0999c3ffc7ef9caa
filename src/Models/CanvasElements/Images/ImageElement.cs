/*
 * Draws an image loaded from a URL, scaled to fit a square of side Width and centred on Center,
 * with an optional multi-line label under it. The browser image and its scaled size are loaded on
 * the first Draw and kept until Src changes. LeftCorner and IsInside build the image rectangle
 * from Center and that cached size, and only a completed Draw clears NeedToRedraw.
 */
using Solrotix.Canvas.Base.Helpers;
using Solrotix.Canvas.Base.Models.CanvasElements.Utils;
using Microsoft.JSInterop;

namespace Solrotix.Canvas.Base.Models.CanvasElements.Images;

public class ImageElement : ICanvasElement
{
    public string? _src;
    private IJSObjectReference? _img;

    public string Id { get; set; } = Guid.NewGuid().ToString();

    public bool NeedToRedraw { get; internal set; } = false;

    public string? Src
    {
        get  => _src;
        set
        {
            _src = value;
            // Dropping the cached image makes the next Draw load the new source and recompute the
            // scaled size.
            _img =  null;
        }
    }
    public string? Label { get; set; }
    public string LabelColor { get; set; } = "#000000";
    public double LabelSize { get; set; } = 40;
    public double LabelInterline { get; set; } = 5;
    public double LabelGap { get; set; } = 10;

    public Point? Center { get; set; } = null;

    public Point? LeftCorner
    {
        get
        {
            if (Center == null) 
                throw new NullReferenceException(nameof(Center));
            return new Point(Center.X - _scaledImgWidth / 2, Center.Y - _scaledImgHeight / 2);
        }
    }
    public double Width { get; set; } = 150;

    /// <summary>
    /// The scaled size stays 1 by 1 until the first Draw, so until then LeftCorner and IsInside use
    /// a one-unit box around Center.
    /// </summary>
    private double _scaledImgWidth = 1;
    private double _scaledImgHeight = 1;

    public void AsBeenUpdated()
    {
        NeedToRedraw = true;
    }
    public virtual async Task Draw(ManagedCanvas canvas)
    {
        if (string.IsNullOrWhiteSpace(Src) || Center == null || canvas?.DomHelper == null || canvas.CanvasContext == null)
        {
            return;
        }

        if (_img == null)
        {
            _img = await canvas.DomHelper.CreateAndLoadImage(this.Src);
            var imgHeight = await canvas.DomHelper.GetProperty<double>(_img, "height");
            var imgWidth = await canvas.DomHelper.GetProperty<double>(_img, "width");
            // Width is used for both container sides, so an image 300 high and 600 wide with Width
            // 150 gets ratio 0.25 and is drawn 75 by 150.
            var ratio = CalculationsHelper.CalculateRatioFromContainerDimensions(Width, Width, imgHeight, imgWidth, ScalingMode.BOTH);
            _scaledImgHeight = imgHeight * ratio;
            _scaledImgWidth = imgWidth * ratio;
        }
        
        var leftCorner = LeftCorner;

        await canvas.CanvasContext.DrawImageAsync(_img, leftCorner.X, leftCorner.Y, _scaledImgWidth, _scaledImgHeight);

        if (Label != null)
        {
            // The label's first line starts LabelGap below the image's bottom edge.
            await DrawTextHelper.DrawMultilineText(canvas.CanvasContext,
                Center.X, Center.Y + _scaledImgHeight / 2 + LabelGap, Label, LabelSize, LabelInterline, LabelColor);
        }

        NeedToRedraw = false;
    }

    public bool IsInside(double x, double y, ManagedCanvas canvas)
    {
        var leftCorner = LeftCorner;
        var imgXmin = leftCorner.X;
        var imgXmax = leftCorner.X + _scaledImgWidth;
        var imgYmin = leftCorner.Y;
        var imgYmax = leftCorner.Y + _scaledImgHeight;
        return
            x >= imgXmin && x <= imgXmax
            &&
            y >= imgYmin && y <= imgYmax;
    }
}
