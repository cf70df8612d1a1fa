/*
 * Checks the order in which colours are built: a pattern index formats an intensity, each run of
 * seven patterns shares one intensity, and the intensities split the range level by level.
 */
using System.Linq;
using SciChartUtilities;
using Xunit;

namespace SensorModel.Tests
{
    public class ColourSequenceTests
    {
        [Fact]
        public void EachIntensityServesOneRoundOfPatternsThenTheTreeIsWalkedLevelByLevel()
        {
            // As ColourGenerator.NextColour builds its colours.
            var intensities = new IntensityGenerator();
            string[] colours = Enumerable.Range(0, 7 * 8).Select(i => string.Format(PatternGenerator.NextPattern(i), intensities.NextIntensity(i))).ToArray();

            Assert.Equal(new[] { "800000", "008000", "000080", "808000", "800080", "008080", "808080" }, colours.Take(7));
            Assert.Equal(new[] { "80", "40", "C0", "20", "60", "A0", "E0", "10" }, Enumerable.Range(0, 8).Select(round => colours[round * 7].Substring(0, 2)));
            // Index 7 starts the second round, so a new generator gives that round's intensity
            // directly.
            Assert.Equal("40", new IntensityGenerator().NextIntensity(7));   // an index is enough, from any state
        }
    }
}
