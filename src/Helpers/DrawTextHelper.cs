/*
 * Draws newline-separated text one line under another, each line centred horizontally on x. Lines
 * are spaced textSize + interline apart, and the baseline setting decides whether y is the top of
 * the first, middle or last line.
 */
using Solrotix.Canvas.Base.Canvas2D;
using System.Globalization;

namespace Solrotix.Canvas.Base.Helpers;
internal static class DrawTextHelper
{
    public static async Task DrawMultilineText(Canvas2DContext ctx, double x, double y, string label,  double textSize, double interline, string color, string fontFamily = "sans-serif", TextBaseline textBaseline = TextBaseline.Top)
    {
        string[] lines = label.Split("\n");
        double currentY = y;
        // A single line is never shifted, so any baseline value passes with one line; with several
        // lines, values other than Top, Bottom and Middle throw.
        if (lines.Length > 1)
        {
            switch (textBaseline)
            {
                case TextBaseline.Top:
                    break;
                case TextBaseline.Bottom:
                    // With 3 lines, size 40 and interline 5, the block starts 2 * 45 = 90 above y,
                    // so the last line's top lands on y.
                    currentY -= (lines.Length - 1) * (textSize + interline);
                    break;
                case TextBaseline.Middle:
                    currentY -= (lines.Length - 1) * (textSize + interline) / 2;
                        break;
                default:
                    throw new NotSupportedException(textBaseline.ToString());
            }
        }
        double halfTextSize = textSize / 2;

        // Invariant culture keeps a dot as the decimal separator in the CSS font string, for
        // example "12.5px sans-serif".
        await ctx.SetFontAsync($"{textSize.ToString(CultureInfo.InvariantCulture)}px {fontFamily}");
        await ctx.SetTextBaselineAsync(TextBaseline.Middle);
        await ctx.SetTextAlignAsync(TextAlign.Center);
        await ctx.SetFillStyleAsync(color);
        foreach (var line in lines)
        {
            // With a Middle baseline, adding half the size centres the line inside a box whose top
            // is currentY.
            await ctx.FillTextAsync(line, x, currentY + halfTextSize);
            currentY += interline + textSize;
        }
    }
}
