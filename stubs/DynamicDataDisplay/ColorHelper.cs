// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

using System;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay
{
    public static class ColorHelper
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// Returns <paramref name="count"/> opaque colours of random red, green and blue.
        /// </summary>
        public static Color[] CreateRandomColors(int count)
        {
            Color[] colors = new Color[count];
            byte[] rgb = new byte[3];
            for (int i = 0; i < count; i++)
            {
                random.NextBytes(rgb);
                colors[i] = Color.FromRgb(rgb[0], rgb[1], rgb[2]);
            }
            return colors;
        }
    }
}
