// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by 002_EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

using System;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay
{
    public static class ColorHelper
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// Returns <paramref name="count"/> fully saturated, fully bright colours of random hue.
        /// </summary>
        public static Color[] CreateRandomColors(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count), count, "Must not be negative.");

            Color[] colors = new Color[count];
            lock (random)
            {
                for (int i = 0; i < count; i++)
                    colors[i] = FromHue(random.NextDouble() * 360.0);
            }
            return colors;
        }

        // HSB to RGB with saturation 1 and brightness 1.
        private static Color FromHue(double hue)
        {
            double sector = hue / 60.0;
            int i = (int)Math.Floor(sector) % 6;
            double f = sector - Math.Floor(sector);
            byte up = (byte)Math.Round(255 * f);
            byte down = (byte)Math.Round(255 * (1 - f));
            switch (i)
            {
                case 0: return Color.FromRgb(255, up, 0);
                case 1: return Color.FromRgb(down, 255, 0);
                case 2: return Color.FromRgb(0, 255, up);
                case 3: return Color.FromRgb(0, down, 255);
                case 4: return Color.FromRgb(up, 0, 255);
                default: return Color.FromRgb(255, 0, down);
            }
        }
    }
}
