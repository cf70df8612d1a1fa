/*
 * Measures how far a target deviates from flat by comparing measured ranges with those predicted
 * by straight-line interpolation between neighbouring regions of interest. performCheck reads the
 * mode from the general settings and turns each ROI rectangle and its smoothed range into a 3D
 * point (X, range, Y) via calcDataPoints. Nine-point mode then predicts the middle of six
 * three-point lines. The five-point modes predict the centre ROI from pairs and build edge vectors
 * with their cross-product normals. All results live in one shared instance and are read back
 * through the Delta, CentrePrediction, vector and normal properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using Point = Utilities.Utility.Point;
using Point3 = Utilities.Utility.Point3;
using Vector = Utilities.Utility.Vector;
using Vector3 = Utilities.Utility.Vector3;

namespace SensorModel
{
    public class FlatSurfaceDetector
    {
        //--------------------------------------------------------------
        // Object singleton handling
        //--------------------------------------------------------------
        private static FlatSurfaceDetector m_flatSurfaceDetectorCache;
        private static object m_locker = new Object();

        /// <summary>
        /// Creates the single instance on first call under the lock, so concurrent first calls
        /// share one object; the constructor is private, so this is the only way to get it.
        /// </summary>
        public static FlatSurfaceDetector getFlatSurfaceDetector()
        {
            FlatSurfaceDetector instance;

            // For thread safety
            lock (m_locker)
            {
                if (m_flatSurfaceDetectorCache == null)
                    m_flatSurfaceDetectorCache = new FlatSurfaceDetector();

                instance = m_flatSurfaceDetectorCache;
            }

            return instance;
        }

        /// <summary>
        /// The five-point modes run only when both input lists hold exactly five entries; the point
        /// lists are preallocated to nine slots.
        /// </summary>
        private const int cFivePointMeasCount = 5;
        private const int cNinePointMeasCount = 9;

        /// <summary>
        /// Deltas in cm, each a measured minus a predicted range. One instance is shared by every
        /// mode, so slots a mode does not write keep their last values: FivePtDetect writes three,
        /// and FivePtDetectX writes two.
        /// </summary>
        public class FlatSurfaceDetectDeltas
        {
            public float delta1_cm = 0;
            public float delta2_cm = 0;
            public float delta3_cm = 0;
            public float delta4_cm = 0;
            public float delta5_cm = 0;
            public float delta6_cm = 0;

            public FlatSurfaceDetectDeltas()
            {
                delta1_cm = 0;
                delta2_cm = 0;
                delta3_cm = 0;
                delta4_cm = 0;
                delta5_cm = 0;
                delta6_cm = 0;
            }
        }

        /// <summary>
        /// Off, or any value other than the three detect modes, makes performCheck leave every
        /// result unchanged.
        /// </summary>
        public enum Mode
        {
            Off = 0,
            NinePtDetect,
            FivePtDetect,
            FivePtDetectX
        }; // Mode

        private GeneralSettings m_generalSettings;

        /// <summary>
        /// Nothing in this class sets these flags to true; flush clears them and callers use the
        /// public setters.
        /// </summary>
        public bool ObjectTooFar { get; set; }
        public bool ObjectTooClose { get; set; }
        public bool FlatSurface { get; set; }

        // Overall centre prediction 1
        private float m_centrePrediction1_cm = 0;
        public float CentrePrediction1 { get{return m_centrePrediction1_cm;}}

        // Seconde centre prediction 2 used for line fit method
        private float m_centrePrediction2_cm = 0;
        public float CentrePrediction2 { get { return m_centrePrediction2_cm; } }

        // Centre delta from prediction - Delta 1
        private Point3 m_centrePt1 = new Point3();
        /// <summary>
        /// m_centrePt1 and m_centrePt2 receive the interpolated centre points of the five-point
        /// modes; their Y component is the predicted range. CentrePrediction2 is written only in
        /// FivePtDetectX.
        /// </summary>
        private Point3 m_centrePt2 = new Point3();
        private Point3 m_centrePt3 = new Point3();

        // New 9 point stuff
        // List of ROI centres in 3-space
        private List<Point> m_roiCentres = new List<Point>();

        // List of ROI measurements
        private List<Point3> m_roiMeasurements = new List<Point3>();

        // List of all parallel-line vectors
        private List<Vector3> m_parallelVectors = new List<Vector3>();

        // Difference

        public float Delta1 { get { return m_ninePtDetectResults.delta1_cm; } }
        public float Delta2 { get { return m_ninePtDetectResults.delta2_cm; } }
        public float Delta3 { get { return m_ninePtDetectResults.delta3_cm; } }
        public float Delta4 { get { return m_ninePtDetectResults.delta4_cm; } }
        public float Delta5 { get { return m_ninePtDetectResults.delta5_cm; } }
        public float Delta6 { get { return m_ninePtDetectResults.delta6_cm; } }

        /// <summary>
        /// Difference of the edge vectors built from points 0–1 and 2–3 in the five-point modes;
        /// the V difference below does the same for 1–3 and 0–2.
        /// </summary>
        private Vector3 m_parallelVectorHDiff = new Vector3(0, 0, 0);
        public Vector3 ParallelHDiffVector { get { return m_parallelVectorHDiff; } }

        private Vector3 m_parallelVectorVDiff = new Vector3(0, 0, 0);
        public Vector3 ParallelVDiffVector { get { return m_parallelVectorVDiff; } }

        /// <summary>
        /// Cross products of edges that share a corner point. If points 0 to 3 lie in one plane,
        /// each normal is perpendicular to that plane, so all four are parallel.
        /// </summary>
        private Vector3 m_normalVector1 = new Vector3(0, 0, 0);
        public Vector3 NormalVector1 {get {return m_normalVector1;}}

        private Vector3 m_normalVector2 = new Vector3(0, 0, 0);
        public Vector3 NormalVector2 { get { return m_normalVector2; } }

        private Vector3 m_normalVector3 = new Vector3(0, 0, 0);
        public Vector3 NormalVector3 { get { return m_normalVector3; } }

        private Vector3 m_normalVector4 = new Vector3(0, 0, 0);
        public Vector3 NormalVector4 { get { return m_normalVector4; } }

        // Interpolation lines
        private List<PointInterpolator> m_interpolationList = new List<PointInterpolator>();

        private Mode m_mode = Mode.Off;

        private FlatSurfaceDetectDeltas m_ninePtDetectResults = new FlatSurfaceDetectDeltas();
        public FlatSurfaceDetectDeltas NinePtDetectResults {get {return m_ninePtDetectResults;}}

        /// <summary>
        /// Preallocates nine centre and measurement slots and four edge vectors, because
        /// calcDataPoints and performCheck assign by index and would throw on empty lists.
        /// </summary>
        private FlatSurfaceDetector()
        {
            for (int i = 0; i < cNinePointMeasCount; i++)
            {
                m_roiCentres.Add(new Point());
                m_roiMeasurements.Add(new Point3());
            }

            m_parallelVectors.Add(new Vector3(0, 0, 0));
            m_parallelVectors.Add(new Vector3(0, 0, 0));
            m_parallelVectors.Add(new Vector3(0, 0, 0));
            m_parallelVectors.Add(new Vector3(0, 0, 0));
        }

        /// <summary>
        /// Predicts the range at the middle ROI of a line of three from the measured points at its
        /// two ends. The three centres are fixed at construction; only the end measurements change
        /// on each call.
        /// </summary>
        private class PointInterpolator {

            private Point m_roi1Centre;
            private Point m_roi2Centre;
            private Point m_roi3Centre;
            private Point3 m_roi1Range_cm;
            private Point3 m_roi3Range_cm;
            private Point3 m_centrePt = new Point3();

            public float InterpolatedRange { get { return (float)m_centrePt.Y; } }

            public PointInterpolator(Point roi1Centre, Point roi2Centre, Point roi3Centre)
            {
                m_roi1Centre = roi1Centre;
                m_roi2Centre = roi2Centre;
                m_roi3Centre = roi3Centre;
            }

            public void calcPointInterpolation(Point3 roi1Range_cm, Point3 roi3Range_cm)
            {
                m_roi1Range_cm = roi1Range_cm;
                m_roi3Range_cm = roi3Range_cm;

                // Create vector from ROI 1 and three, then 1 and 2
                Vector wholeVector = new Vector(m_roi1Centre, m_roi3Centre);
                Vector roi1To2Vector = new Vector(m_roi1Centre, m_roi2Centre);

                // Create a 3D vector for scaling, as we want one that has the interpolated value in its height and span
                // the same 3-space. Easiest to create two vectors with reference points and pass that to constructor. 
                Vector3 rangeVector = new Vector3(m_roi1Range_cm , m_roi3Range_cm);

                // Calculate scaling constant
                double scaleConstant = roi1To2Vector.magnitude() / wholeVector.magnitude();

                // The fraction |1→2| / |1→3| of grid distance is passed with the ROI 1 point to
                // interpolate: centres at x 2, 6 and 10 give 4 / 8 = 0.5. The result lands in
                // m_centrePt, whose Y (the range axis) is InterpolatedRange. Coinciding ROI 1 and
                // ROI 3 centres divide by zero, giving infinity or NaN rather than an exception.
                rangeVector.interpolate(roi1Range_cm, scaleConstant, ref m_centrePt);
            }


        } // PointInterpolator class

        /// <summary>
        /// Clears only the three flags; deltas, predictions and vectors keep their values.
        /// </summary>
        public void flush()
        {
            ObjectTooClose = false;
            ObjectTooFar = false;
            FlatSurface = false;
        }


        /// <summary>
        /// Entry i of roiList and entry i of rangeData must describe the same ROI. The empty catch
        /// swallows any exception, so a failed call leaves earlier results, or part of the new
        /// ones, in place.
        /// </summary>
        public void performCheck(List<VL53L1_ROI> roiList, List<RangeData> rangeData)
        {
            try
            {
                // Fetched lazily on first use and then kept. If the object is not a
                // GeneralSettings, the cast gives null and every call throws into the catch.
                if (m_generalSettings == null)
                {
                    m_generalSettings = SensorSystem.GetSensorSystem().generalSettings() as GeneralSettings;
                }

                Mode mode = m_generalSettings.FlatSurfaceDetectMode.getVal();

                if (mode == Mode.NinePtDetect)
                {
                    // There is no count check here. With fewer than nine entries, unfilled slots
                    // keep earlier points and the rangeData lookups below throw once an index is
                    // out of range, after some deltas are written. More than nine entries throw
                    // inside calcDataPoints.
                    calcDataPoints(roiList.Count, rangeData, roiList, ref m_roiCentres, ref m_roiMeasurements);

                    // m_mode is only ever set to NinePtDetect, so the lines are built on the first
                    // nine-point call and then kept while six exist. The centres captured at that
                    // point stay fixed, and later changes to ROI geometry do not reach the lines.
                    if ((m_mode != mode) || (m_interpolationList.Count != 6))
                    {
                        // Each triple is (start, middle, end), and the middle is predicted from
                        // the ends. Index 4 is the middle of four lines, so it is tested along
                        // four directions.
                        m_interpolationList = new List<PointInterpolator>();

                        //Line 1
                        m_interpolationList.Add(new PointInterpolator(m_roiCentres[0], m_roiCentres[1], m_roiCentres[2]));

                        //Line 2
                        m_interpolationList.Add(new PointInterpolator(m_roiCentres[3], m_roiCentres[4], m_roiCentres[5]));

                        //Line 3
                        m_interpolationList.Add(new PointInterpolator(m_roiCentres[6], m_roiCentres[7], m_roiCentres[8]));

                        //Line 4
                        m_interpolationList.Add(new PointInterpolator(m_roiCentres[1], m_roiCentres[4], m_roiCentres[7]));

                        //Line 5
                        m_interpolationList.Add(new PointInterpolator(m_roiCentres[0], m_roiCentres[4], m_roiCentres[8]));

                        //Line 6
                        m_interpolationList.Add(new PointInterpolator(m_roiCentres[6], m_roiCentres[4], m_roiCentres[2]));

                        m_mode = mode;
                    }

                    // End measurements go in the same order as each line's triple, so the fraction
                    // is measured from the same end it was computed from.
                    m_interpolationList[0].calcPointInterpolation(m_roiMeasurements[0], m_roiMeasurements[2]);
                    m_interpolationList[1].calcPointInterpolation(m_roiMeasurements[3], m_roiMeasurements[5]);
                    m_interpolationList[2].calcPointInterpolation(m_roiMeasurements[6], m_roiMeasurements[8]);
                    m_interpolationList[3].calcPointInterpolation(m_roiMeasurements[1], m_roiMeasurements[7]);
                    m_interpolationList[4].calcPointInterpolation(m_roiMeasurements[0], m_roiMeasurements[8]);
                    m_interpolationList[5].calcPointInterpolation(m_roiMeasurements[6], m_roiMeasurements[2]);

                    // Each delta is the smoothed range at the line's middle ROI minus its
                    // prediction: a prediction of 110 cm against a measured 112 cm gives +2.
                    // delta2 and delta4 to delta6 all use ROI 4.
                    m_ninePtDetectResults.delta1_cm = rangeData[1].trueRangeSmoothed - m_interpolationList[0].InterpolatedRange;
                    m_ninePtDetectResults.delta2_cm = rangeData[4].trueRangeSmoothed - m_interpolationList[1].InterpolatedRange;
                    m_ninePtDetectResults.delta3_cm = rangeData[7].trueRangeSmoothed - m_interpolationList[2].InterpolatedRange;
                    m_ninePtDetectResults.delta4_cm = rangeData[4].trueRangeSmoothed - m_interpolationList[3].InterpolatedRange;
                    m_ninePtDetectResults.delta5_cm = rangeData[4].trueRangeSmoothed - m_interpolationList[4].InterpolatedRange;
                    m_ninePtDetectResults.delta6_cm = rangeData[4].trueRangeSmoothed - m_interpolationList[5].InterpolatedRange;
                }
                else if (mode == Mode.FivePtDetect)
                {
                    // Needs exactly five ROIs and five ranges; otherwise nothing is written on
                    // this call.
                    if (roiList.Count == cFivePointMeasCount && rangeData.Count == cFivePointMeasCount)
                    {
                        calcDataPoints(roiList.Count, rangeData, roiList, ref m_roiCentres, ref m_roiMeasurements);

                        // Create vector from ROI 3 and five
                        Vector roiHorThreeFiveVector = new Vector(m_roiCentres[1], m_roiCentres[2]);
                        Vector3 colRangeVector = new Vector3(m_roiMeasurements[1], m_roiMeasurements[2]);

                        // Create vector from ROI three and measured centre
                        Vector roiThreeCentre = new Vector(m_roiCentres[1], m_roiCentres[4]);

                        // Calculate scaling constant
                        double scaleConstant = roiThreeCentre.magnitude() / roiHorThreeFiveVector.magnitude();

                        // Predicts ROI 4 on the segment from point 1 to point 2, using the
                        // fraction |c1→c4| / |c1→c2| of grid distance. Only the Y (range) part is
                        // kept, as CentrePrediction1.
                        colRangeVector.interpolate(m_roiMeasurements[1], scaleConstant, ref m_centrePt1);
                        m_centrePrediction1_cm = (float)m_centrePt1.Y;

                        // Calculate deltas
                        m_ninePtDetectResults.delta1_cm = rangeData[4].trueRangeSmoothed - m_centrePrediction1_cm;
                        // delta1 compares ROI 4 with the centre prediction, while delta2 and
                        // delta3 compare ROIs 0 and 3 against that same prediction.
                        m_ninePtDetectResults.delta2_cm = rangeData[0].trueRangeSmoothed - m_centrePrediction1_cm;
                        m_ninePtDetectResults.delta3_cm = rangeData[3].trueRangeSmoothed - m_centrePrediction1_cm;
                        // Edge vectors between measured points 0–1, 1–3, 2–3 and 0–2; ROI 4 takes
                        // no part.
                        m_parallelVectors[0] = new Vector3(m_roiMeasurements[0], m_roiMeasurements[1]);
                        m_parallelVectors[1] = new Vector3(m_roiMeasurements[1], m_roiMeasurements[3]);
                        m_parallelVectors[2] = new Vector3(m_roiMeasurements[2], m_roiMeasurements[3]);
                        m_parallelVectors[3] = new Vector3(m_roiMeasurements[0], m_roiMeasurements[2]);

                        // Compares opposite edges, 0–1 with 2–3 and 1–3 with 0–2.
                        m_parallelVectorHDiff = m_parallelVectors[0] - m_parallelVectors[2];
                        m_parallelVectorVDiff = m_parallelVectors[1] - m_parallelVectors[3];

                        // One normal per shared corner: edges 0 and 1 meet at point 1, edges 2 and
                        // 1 at point 3, edges 2 and 3 at point 2, and edges 0 and 3 at point 0.
                        m_normalVector1 = Vector3.CrossProduct(m_parallelVectors[0], m_parallelVectors[1]);
                        m_normalVector2 = Vector3.CrossProduct(m_parallelVectors[2], m_parallelVectors[1]);
                        m_normalVector3 = Vector3.CrossProduct(m_parallelVectors[2], m_parallelVectors[3]);
                        m_normalVector4 = Vector3.CrossProduct(m_parallelVectors[0], m_parallelVectors[3]);
                    }
                }
                else if (mode == Mode.FivePtDetectX)
                {
                    // Same five-entry rule as FivePtDetect; on a mismatch nothing is written.
                    if (roiList.Count == cFivePointMeasCount && rangeData.Count == cFivePointMeasCount)
                    {
                        calcDataPoints(roiList.Count, rangeData, roiList, ref m_roiCentres, ref m_roiMeasurements);

                        // Create vector from top left ROI to bottom right
                        Vector leftColVector = new Vector(m_roiCentres[0], m_roiCentres[3]);
                        Vector3 leftRangeVector = new Vector3(m_roiMeasurements[0], m_roiMeasurements[3]);

                        // Create vector from top left ROI to bottom right
                        Vector roiHorThreeFiveVector = new Vector(m_roiCentres[1], m_roiCentres[2]);
                        Vector3 colRangeVector = new Vector3(m_roiMeasurements[1], m_roiMeasurements[2]);

                        // Create interpolated vector for vertical center from top left to bottom left
                        Vector roiThreeCentre = new Vector(m_roiCentres[0], m_roiCentres[4]);

                        // Create interpolated vector for horizontal center from left to right
                        Vector roiThreeCentreLine2 = new Vector(m_roiCentres[1], m_roiCentres[4]);

                        // Calculate scaling constant
                        double scaleConstant = roiThreeCentre.magnitude() / leftColVector.magnitude();

                        // Two independent predictions of ROI 4: one along 0→3 with |c0→c4| /
                        // |c0→c3|, and one along 1→2 with |c1→c4| / |c1→c2|. If ROI 4's centre is
                        // the midpoint of both lines, both fractions are 0.5.
                        double scaleConstantLine2 = roiThreeCentreLine2.magnitude() / roiHorThreeFiveVector.magnitude();

                        // Centre of center col [3 cells] between left [2 cells] and right column [2 cells]
                        leftRangeVector.interpolate(m_roiMeasurements[0], scaleConstant, ref m_centrePt1);

                        // Centre of row of ROI's [3 cells] from 2 outstanding positions
                        colRangeVector.interpolate(m_roiMeasurements[1], scaleConstantLine2, ref m_centrePt2);

                        // Only delta1 and delta2 are written here, each being ROI 4's smoothed
                        // range minus one prediction; delta3 to delta6 keep whatever an earlier
                        // call left.
                        m_centrePrediction1_cm = (float)m_centrePt1.Y;
                        m_centrePrediction2_cm = (float)m_centrePt2.Y;

                        // Calculate deltas
                        m_ninePtDetectResults.delta1_cm = rangeData[4].trueRangeSmoothed - m_centrePrediction1_cm;
                        m_ninePtDetectResults.delta2_cm = rangeData[4].trueRangeSmoothed - m_centrePrediction2_cm;

                        // Edge vectors, their differences and the normals are built from the same
                        // point pairs as in FivePtDetect.
                        m_parallelVectors[0] = new Vector3(m_roiMeasurements[0], m_roiMeasurements[1]);
                        m_parallelVectors[1] = new Vector3(m_roiMeasurements[1], m_roiMeasurements[3]);
                        m_parallelVectors[2] = new Vector3(m_roiMeasurements[2], m_roiMeasurements[3]);
                        m_parallelVectors[3] = new Vector3(m_roiMeasurements[0], m_roiMeasurements[2]);

                        m_parallelVectorHDiff = m_parallelVectors[0] - m_parallelVectors[2];
                        m_parallelVectorVDiff = m_parallelVectors[1] - m_parallelVectors[3];

                        m_normalVector1 = Vector3.CrossProduct(m_parallelVectors[0], m_parallelVectors[1]);
                        m_normalVector2 = Vector3.CrossProduct(m_parallelVectors[2], m_parallelVectors[1]);
                        m_normalVector3 = Vector3.CrossProduct(m_parallelVectors[2], m_parallelVectors[3]);
                        m_normalVector4 = Vector3.CrossProduct(m_parallelVectors[0], m_parallelVectors[3]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the first count slots, so count must not exceed the nine preallocated slots or the
        /// entries in roiList and rangeData. The centre is the rectangle midpoint: left 0, right 4,
        /// bottom 8 and top 15 give (2, 11.5). The 3D point is (centre X, smoothed range, centre
        /// Y), so Y is the range axis read by every prediction. It takes X and Y from m_roiCentres,
        /// which every caller in this class passes as roiCentres.
        /// </summary>
        public void calcDataPoints(int count, List<RangeData> rangeData, List<VL53L1_ROI> roiList, ref List<Point> roiCentres, ref List<Point3> roiMeasurements)
        {
            for (int i = 0; i < count; i++)
            {
                roiCentres[i] = new Point((float)roiList[i].left + (float)(roiList[i].right - roiList[i].left) / 2,
                                       (float)roiList[i].bottom + (float)(roiList[i].top - roiList[i].bottom) / 2);
                roiMeasurements[i] = new Point3(m_roiCentres[i].X, rangeData[i].trueRangeSmoothed, m_roiCentres[i].Y);
            }
        }
    }
}
