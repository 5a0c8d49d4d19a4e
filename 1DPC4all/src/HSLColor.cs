/*
 * Stores a colour as hue in degrees plus saturation and luminosity on a 0..240 scale, and converts
 * it to an RGB Color through the standard HSL formula.
 */
using System;
using System.Drawing;

/// <summary>
/// Hue in degrees; saturation and luminosity on the 0..240 scale (240 luminosity is white).
/// </summary>
public class HSLColor
{
    private readonly double hue, saturation;
    public double Luminosity { get; set; }

    public HSLColor(double hue, double saturation, double luminosity)
    {
        this.hue = hue; this.saturation = saturation; Luminosity = luminosity;
    }

    /// <summary>
    /// The library returns saturation and brightness in 0..1, so they are scaled by 240 to match
    /// the stored scale.
    /// </summary>
    public HSLColor(Color color) : this(color.GetHue(), color.GetSaturation() * 240, color.GetBrightness() * 240) { }

    public static implicit operator Color(HSLColor c)
    {
        // Out-of-range saturation and luminosity are clamped to 0..240 before scaling to 0..1, and
        // a negative hue wraps into 0..360.
        double s = Math.Max(0, Math.Min(240, c.saturation)) / 240, l = Math.Max(0, Math.Min(240, c.Luminosity)) / 240;
        double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q, h = (c.hue % 360 + 360) % 360 / 360;
        int Channel(double t)
        {
            t = (t + 1) % 1;
            // Example: hue 0, saturation 240, luminosity 120 gives q = 1 and p = 0; red (t = 1/3)
            // yields 255, green (t = 0) 0, and blue (t wraps to 2/3) 0.
            double v = t < 1 / 6d ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3d ? p + (q - p) * (2 / 3d - t) * 6 : p;
            return (int)Math.Round(v * 255);
        }
        return Color.FromArgb(Channel(h + 1 / 3d), Channel(h), Channel(h - 1 / 3d));
    }
}
