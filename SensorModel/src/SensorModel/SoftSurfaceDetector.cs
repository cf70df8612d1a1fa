using System.Collections.Generic;
using System.Linq;

namespace SensorModel
{
    /// <summary>
    /// Soft-surface check: the signal rate per SPAD, averaged over the last valid frames, is
    /// compared with the band that the limit table gives at the measured range. Fabric and other
    /// soft surfaces return less signal than hard ones at the same distance.
    /// </summary>
    public class SoftSurfaceDetector
    {
        //--------------------------------------------------------------
        // Object singleton handling
        //--------------------------------------------------------------
        private static SoftSurfaceDetector m_softSurfaceDetectorCache;
        private static object m_locker = new object();

        public static SoftSurfaceDetector getSoftSurfaceDetector()
        {
            lock (m_locker)
            {
                if (m_softSurfaceDetectorCache == null)
                    m_softSurfaceDetectorCache = new SoftSurfaceDetector();

                return m_softSurfaceDetectorCache;
            }
        }

        private const int cFilterFrames = 5;
        // Return signal falls with the square of the range, so per-SPAD signal times the range
        // squared gives a figure that depends on the surface only.
        private const float cReflectanceScale = 100.0f;

        // Rows in ascending range; the band between two rows is interpolated linearly.
        private readonly List<SoftSurfaceLimits> m_limits = new List<SoftSurfaceLimits>()
        {
            new SoftSurfaceLimits(100, 0.3f, 3.0f),
            new SoftSurfaceLimits(500, 0.02f, 0.25f),
            new SoftSurfaceLimits(1000, 0.005f, 0.06f),
            new SoftSurfaceLimits(2000, 0.001f, 0.015f)
        };

        private readonly Queue<float> m_signalPerSpad = new Queue<float>();

        private SoftSurfaceDetector()
        {
        }

        public float Reflectance { get; private set; }
        public bool ObjectTooClose { get; private set; }
        public bool ObjectTooFar { get; private set; }
        public bool VeryLightConditions { get; private set; }

        /// <summary>
        /// Feeds one valid frame and tells whether the averaged signal per SPAD lies inside the
        /// soft-surface band at this range.
        /// </summary>
        public bool isSoftSurface(float range_mm, float signalRate_Mcps, float ambientRate_Mcps, float effRtnSpads)
        {
            float signalPerSpad = (effRtnSpads > 0) ? signalRate_Mcps / effRtnSpads : 0;
            m_signalPerSpad.Enqueue(signalPerSpad);
            if (m_signalPerSpad.Count > cFilterFrames)
                m_signalPerSpad.Dequeue();
            float meanPerSpad = m_signalPerSpad.Average();

            Reflectance = cReflectanceScale * meanPerSpad * (range_mm / 100) * (range_mm / 100);

            ObjectTooClose = range_mm < m_limits.First().Range;
            ObjectTooFar = range_mm > m_limits.Last().Range;
            VeryLightConditions = ambientRate_Mcps > signalRate_Mcps;
            if (ObjectTooClose || ObjectTooFar || VeryLightConditions)
                return false;

            int row = m_limits.FindIndex(limit => limit.Range >= range_mm);
            SoftSurfaceLimits upper = m_limits[row];
            SoftSurfaceLimits lower = m_limits[System.Math.Max(0, row - 1)];
            float fraction = (upper.Range > lower.Range) ? (range_mm - lower.Range) / (upper.Range - lower.Range) : 0;
            float lowLimit = lower.LowerSignalLimitPerSpad_mcps + (upper.LowerSignalLimitPerSpad_mcps - lower.LowerSignalLimitPerSpad_mcps) * fraction;
            float highLimit = lower.UpperSignalLimitPerSpad_mcps + (upper.UpperSignalLimitPerSpad_mcps - lower.UpperSignalLimitPerSpad_mcps) * fraction;
            return (meanPerSpad >= lowLimit) && (meanPerSpad <= highLimit);
        }

        /// <summary>
        /// Clears the frame history so that the next target starts fresh.
        /// </summary>
        public void flush()
        {
            m_signalPerSpad.Clear();
            Reflectance = 0;
        }
    }
}
