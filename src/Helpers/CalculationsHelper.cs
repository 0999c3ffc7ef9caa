/*
 * Computes the factor that scales an inner size into a container, using the height ratio, the
 * width ratio, or the smaller of both so that both sides fit.
 */
namespace Solrotix.Canvas.Base.Helpers
{
    public static class CalculationsHelper
    {
        public static double CalculateRatioFromContainerDimensions(double containerHeight, double containerWidth, double internalHeight, double internalWidth, ScalingMode scalingMode = ScalingMode.BOTH)
        {
            var heightRatio = containerHeight / internalHeight;
            if (scalingMode == ScalingMode.HEIGHT)
            {
                return heightRatio;
            }

            var widthRatio = containerWidth / internalWidth;
            if (scalingMode == ScalingMode.WIDTH)
            {
                return widthRatio;
            }

            // Picks the smaller ratio: heights 150/300 = 0.5 and widths 150/600 = 0.25 give 0.25.
            return heightRatio > widthRatio ? widthRatio : heightRatio;
        }
    }
}
