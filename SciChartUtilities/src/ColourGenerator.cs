/*
 * Supplies chart colours in three ways: a fixed palette indexed by id, a 100-step
 * red-to-green-to-blue gradient built when the object is constructed, and a sequence of colours
 * from NextColour. NextColour gets each colour by filling a pattern string with an intensity, both
 * chosen from a running index. The palette is static, so every instance returns the same list. The
 * gradient is per instance and is only filled by the constructor.
 */
namespace SciChartUtilities
{
	using System.Windows.Media;
	using System.Collections.Generic;

    public class ColourGenerator
    {
        public List<Color> Colours { get { return m_colours; } }
        public List<Color> ColourGradient { get { return m_colorGradient; } }
        private int m_index;
        private IntensityGenerator intensityGenerator = new IntensityGenerator();

        #region RGB
        /// <summary>
        /// Each entry is a packed ARGB value unpacked by UIntToColor. This static initializer calls
        /// a static method of the same class, which works because no instance state is involved.
        /// </summary>
        private static readonly List<Color> m_colours = new List<Color>()
        {
              UIntToColor(1342242560)
            , UIntToColor(1342177535)
            , UIntToColor(1358888960)
            , UIntToColor(1342308350)
            , UIntToColor(1358931710)
            , UIntToColor(1358945126)
            , UIntToColor(1342202881)
            , UIntToColor(1342242919)
            , UIntToColor(1351942202)
            , UIntToColor(1342209461)
            , UIntToColor(1358889206)
            , UIntToColor(1358950120)
            , UIntToColor(1349995776)
            , UIntToColor(1351678866)
            , UIntToColor(1342207743)
            , UIntToColor(1356201728)
            , UIntToColor(1358926718)
            , UIntToColor(1349157484)
            , UIntToColor(1358889629)
            , UIntToColor(1358858496)
            , UIntToColor(1350190978)
            , UIntToColor(1350446546)
            , UIntToColor(1350936832)
            , UIntToColor(1358889046)
            , UIntToColor(1352934400)
            , UIntToColor(1342221950)
            , UIntToColor(1349008699)
            , UIntToColor(1354614527)
            , UIntToColor(1344680960)
            , UIntToColor(1354617747)
            , UIntToColor(1342224663)
            , UIntToColor(1352532110)
            , UIntToColor(1342182724)
            , UIntToColor(1354927263)
            , UIntToColor(1358918819)
            , UIntToColor(1342296319)
            , UIntToColor(1342195540)
            , UIntToColor(1357213694)
            , UIntToColor(1350074929)
            , UIntToColor(1343114401)
            , UIntToColor(1351733451)
            , UIntToColor(1354668400)
            , UIntToColor(1352043240)
            , UIntToColor(1354467328)
            , UIntToColor(1346568236)
            , UIntToColor(1356791668)
            , UIntToColor(1342242758)
            , UIntToColor(1358947586)
            , UIntToColor(1348603392)
            , UIntToColor(1342214044)
            , UIntToColor(1352204114)
            , UIntToColor(1349862577)
            , UIntToColor(1354039551)
            , UIntToColor(1342242680)
            , UIntToColor(1358917185)
            , UIntToColor(1342201657)
            , UIntToColor(1349216386)
            , UIntToColor(1348447566)
            , UIntToColor(1353144128)
            , UIntToColor(1353056210)
            , UIntToColor(1358934375)
            , UIntToColor(1342217215)
            , UIntToColor(1357405886)
            , UIntToColor(1342177280)
        };
        #endregion

        /// <summary>
        /// The gradient list already exists here because field initializers run before the
        /// constructor body. Index i of ColourGradient holds GetBlendedColor(i) for i from 0 to 99.
        /// </summary>
        public ColourGenerator()
        {
            const int n = 100;
            for (int i = 0; i < n; i++)
                m_colorGradient.Add(GetBlendedColor(i));
        }


        #region Gradient

        private List<Color> m_colorGradient = new List<Color>();

        /// <summary>
        /// Interpolate(c1, c2, f) returns c2 at f = 0 and c1 at f = 1. Below 50, the colour runs
        /// from red towards green. From 50, it runs from green towards blue. Example: 25 gives f =
        /// 0.5, halfway between red and green, and 75 gives halfway between green and blue. Blended
        /// results have alpha 80. The named colours returned for percentage 0 or less and above
        /// 1000 are opaque.
        /// </summary>
        public Color GetBlendedColor(int percentage)
        {
            if (percentage <= 0)
                return System.Windows.Media.Colors.Red;
            if (percentage > 1000)
                return System.Windows.Media.Colors.Blue;
            if (percentage < 50)
                return Interpolate(System.Windows.Media.Colors.Green, System.Windows.Media.Colors.Red, percentage / 50.0);
            return Interpolate(System.Windows.Media.Colors.Blue, System.Windows.Media.Colors.Green, (percentage - 50) / 50.0);
        }

        public Color GetBlendedColor(float percentage)
        {
            // Rounds to the nearest integer and uses the int overload. For example, 49.6 becomes
            // 50, which is pure green.
            return GetBlendedColor((int)System.Math.Round(percentage));
        }

        /// <summary>
        /// Grey level from hi at 0 percent down to lo at 100 percent.
        /// </summary>
        public Color GetGrayScale(int hi, int lo, float percentage)
        {
            // Example: hi 200, lo 50 and 40 percent give 200 - 150 * 0.4 = 140.
            byte level = (byte)System.Math.Round(hi - (hi - lo) * percentage / 100f);
            return Color.FromRgb(level, level, level);
        }


        /// <summary>
        /// Blends each channel separately and rounds it to a byte. The alpha is always set to 80
        /// and ignores both inputs' alpha.
        /// </summary>
        private Color Interpolate(Color color1, Color color2, double fraction)
        {
            double r = Interpolate(color1.R, color2.R, fraction);
            double g = Interpolate(color1.G, color2.G, fraction);
            double b = Interpolate(color1.B, color2.B, fraction);
            return Color.FromArgb(80, (byte)System.Math.Round(r), (byte)System.Math.Round(g), (byte)System.Math.Round(b));
        }

        private double Interpolate(double d1, double d2, double fraction)
        {
            // Moves from d2 towards d1 by fraction. For example, d1 = 0, d2 = 255 and fraction 0.5
            // give 127.5.
            return d2 + (d1 - d2) * fraction;
        }

        #endregion

        /// <summary>
        /// Each shift brings one byte to the bottom, and the byte cast keeps only the low 8 bits.
        /// Example: 0x11223344 gives A 0x11, R 0x22, G 0x33, B 0x44.
        /// </summary>
        public static Color UIntToColor(uint color)
        {
            var a = (byte)(color >> 24);
            var r = (byte)(color >> 16);
            var g = (byte)(color >> 8);
            var b = (byte)(color >> 0);
            return Color.FromArgb(a, r, g, b);
        }

        public Color getRandomColour(int id)
        {
            int count = m_colours.Count;
            // The result is deterministic, not random: the id wraps around the palette size. With
            // n entries, id n + 3 returns the same colour as id 3.
            return this.Colours[id % count];
        }

        /// <summary>
        /// Returns the next unique colour.
        /// </summary>
        public Color NextColour()
        {
            Color returnColour = System.Windows.Media.Colors.Black;
            // The same index feeds both the pattern and the intensity, and it is advanced after
            // every call. Successive calls therefore differ even when the conversion fails.
            string colourString = "#FF" + string.Format(PatternGenerator.NextPattern(m_index), intensityGenerator.NextIntensity(m_index));
            m_index++;
            // If the formatted string is not a colour that ColorConverter understands, the
            // exception is swallowed and black is returned.
            try { returnColour = (Color)ColorConverter.ConvertFromString(colourString); }
            catch { }
            return returnColour;
        }
    }
}
