/*
 * Holds the fixed palette used across the user interface, with one parameterless static method per
 * color. Each call builds its color with the three-argument Color.FromArgb, which makes it fully
 * opaque, and since Color is a struct every caller gets its own value.
 */
using System.Drawing;

namespace BraviDor.UI.Entities
{
    /// <summary>
    ///     All colors used for the UI
    /// </summary>
    public static class AMColors
    {
        public static Color Color1()
        {
            return Color.FromArgb(43, 87, 154);
        }

        public static Color Color2()
        {
            return Color.FromArgb(213, 225, 242);
        }

        public static Color Color3()
        {
            return Color.FromArgb(194, 213, 242);
        }

        public static Color Color4()
        {
            return Color.FromArgb(134, 191, 160);
        }

        public static Color Color5()
        {
            return Color.FromArgb(171, 171, 171);
        }
        public static Color Color6()
        {
            return Color.FromArgb(25, 71, 138);
        }

        public static Color Color7()
        {
            return Color.FromArgb(233, 233, 233);
        }

        /// <summary>
        /// The two text colors have equal red, green and blue parts, and FontColorLight uses the
        /// higher value of the two.
        /// </summary>
        public static Color FontColor()
        {
            return Color.FromArgb(68, 68, 68);
        }

        public static Color FontColorLight()
        {
            return Color.FromArgb(119, 119, 119);
        }
    }
}
