using Xunit;

namespace SensorModel.Tests
{
    public class SoftSurfaceTests
    {
        [Fact]
        public void SoftSurfaceIsASignalPerSpadInsideTheBandForTheRange()
        {
            var detector = SoftSurfaceDetector.getSoftSurfaceDetector();
            detector.flush();

            // 1000 mm: the band is 0.005 to 0.06 Mcps per SPAD; 20 SPADs.
            Assert.True(detector.isSoftSurface(1000, 0.6f, 0.1f, 20));
            Assert.Equal(300f, detector.Reflectance, 1);
            detector.flush();
            Assert.False(detector.isSoftSurface(1000, 2.0f, 0.1f, 20));            // a hard surface returns more
            Assert.False(detector.ObjectTooClose || detector.ObjectTooFar || detector.VeryLightConditions);

            // 750 mm lies between the 500 and 1000 mm rows: the band is interpolated (0.0125 to 0.155).
            detector.flush();
            Assert.True(detector.isSoftSurface(750, 2.0f, 0.1f, 20));

            // Frames are averaged until flushed: one hard frame after a soft one stays soft on average.
            detector.flush();
            detector.isSoftSurface(1000, 0.2f, 0.1f, 20);
            Assert.True(detector.isSoftSurface(1000, 1.6f, 0.1f, 20));

            detector.flush();
            Assert.False(detector.isSoftSurface(50, 0.6f, 0.1f, 20));
            Assert.True(detector.ObjectTooClose);
            Assert.False(detector.isSoftSurface(2500, 0.01f, 0.001f, 20));
            Assert.True(detector.ObjectTooFar);
            Assert.False(detector.isSoftSurface(1000, 0.6f, 1.0f, 20));
            Assert.True(detector.VeryLightConditions);
        }
    }
}
