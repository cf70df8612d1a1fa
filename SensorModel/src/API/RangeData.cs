/*
 * Holds range-sensor readings. RangeData is a mutable record that settings calls and measurement
 * calls fill in; the other classes are snapshot or log records built from such values. Callers set
 * timing and ROI through a setSettingsData overload or setMultiZoneSettingsData. Each
 * VL53L1_RangeMeasurementData then goes through setMeasurementData, or per zone through
 * setMultiZoneMeasData, which passes valid readings on to setMeasurementData. The corrected range
 * is stored in trueRange_cm and added to a DataFilter, whose history is emptied when a reading
 * reports no objects. simpleRangeData and rangeLogData take new snapshot objects from the current
 * fields, and clear resets the status, stale count and crosstalk latch so the next reading behaves
 * like the first.
 */
using static Utilities.Utility;
using Utilities;

namespace API
{
    using static VL53L1_SERIAL_COMMS_DLL;

    /// <summary>
    /// Mutable record for the latest reading. Each set call overwrites its public fields in place,
    /// so a value has to be taken through simpleRangeData or rangeLogData to keep it.
    /// </summary>
    public class RangeData
    {
        /// <summary>
        /// Near is chosen only when a measurement reports objInProximity equal to 1; every other
        /// reading sets Far.
        /// </summary>
        public enum ProximityState
        {
            Near = 0,
            Far = 1
        };

        /// <summary>
        /// Starting value for every range field until the first measurement overwrites it.
        /// SingleZoneRangeLogData keeps its own constant with the same value, so changing this one
        /// does not change that default.
        /// </summary>
        private const float cMaxRangeVal = 10000f;
        /// <summary>
        /// Passed as the first argument when trueRangeFilter_cm is built in the constructor.
        /// </summary>
        protected const int cFilterSamplesMax = 10;

        public int count;
        public float timestamp_ms;
        public int dataLogCount;
        

        public float trueRange_cm;
        public float trueRangeSmoothed;
        public float trueRangeMean;
        public float trueRangeMedian;
        public float trueRangeStdDev;
        public float trueRangeMin_cm;
        public float trueRangeMedian_cm;
        public float trueRangeMax_cm;
        public float signalRate_Mcps;
        public float signalRateMedian_Mcps;
        public float measuredCycleTime_ms;
        public float sigmaEstimate_mm;
        public float ambientRate_Mcps;
        public float rtnAmbientRateSmoothed_Mcps;
        public float snr;
        public float timingBudget_ms;
        public VL53L1_ROI roi;
        /// <summary>
        /// Set to 255 by the constructor and by clear, and replaced by the rangeStatus of each
        /// accepted measurement. In multi-zone use it can instead hold an error status once the
        /// stale count runs out.
        /// </summary>
        public uint status;
        public uint roiStatus;
        public uint roiId;
        public uint objectId;
        public uint uid;
        public byte errorCode;
        public byte numberOfObjectsFound;
        public float effectiveRtnSpads;
        public int offset_mm;
        public int nvmOffset_mm;
        public float xTalkCompFactor;

        public float freq_Hz;
        /// <summary>
        /// Derived from settings, not measured: 1000 divided by either the timing budget or the
        /// intermeasurement period, in milliseconds. freq_Hz above instead takes whatever the
        /// caller passes with each measurement.
        /// </summary>
        public float rangeFreq_Hz;

        // Burst / Event / Level
        public float levelDmd;
        public float percentageCoverage;

        // Multi-zone
        public uint roiStaleCount;

        /// <summary>
        /// Latched rather than updated on every reading. setMeasurementData copies it only on the
        /// first reading after construction or clear, or when the measurement sets xtalkChanged to
        /// 1.
        /// </summary>
        public float xtalkPlaneOffset_kcps;
        /// <summary>
        /// True until the first setMeasurementData call; clear sets it back so the next reading
        /// captures the crosstalk offset again.
        /// </summary>
        bool firstTime;

        public ProximityState proximity;

        /// <summary>
        /// Starts as Short and is rewritten on each accepted measurement through ToDistanceMode.
        /// </summary>
        public DistanceMode recommendedDistanceMode;

        /// <summary>
        /// History of corrected ranges in centimetres. It gets one value per measurement that found
        /// objects and is cleared by any measurement with zero objects. RangeData.clear does not
        /// touch it.
        /// </summary>
        public DataFilter trueRangeFilter_cm;

        public float reflectance;
        public bool softSurface;
        public bool softSurfaceTooFar;
        public bool softSurfaceTooClose;
        public bool softSurfaceVeryLightConditions;

        /// <summary>
        /// Each of these static properties reads the matching value from VL53L1_SERIAL_COMMS_DLL on
        /// every access. MaxObjects also sizes the array in MultiSimpleRangeLogData's parameterless
        /// constructor.
        /// </summary>
        public static uint MaxObjects
        { 
            get
            {
                return VL53L1_SERIAL_COMMS_DLL.MaxObjects;
            }
        }

        public static uint MaxRoi
        {
            get
            {
                return VL53L1_SERIAL_COMMS_DLL.MaxRoi;
            }
        }

        public static uint MaxObjectsPerRoi
        {
            get
            {
                return VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi;
            }

        }

        public static uint MaxObjectsPerMzRoi
        {
            get
            {
                return VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerMzRoi;
            }
        }

        /// <summary>
        /// Leaves the record in its pre-measurement state. Ranges sit at cMaxRangeVal, rates and
        /// counts at zero, and status and errorCode at 255. Proximity is Far, distance mode is
        /// Short, and firstTime is set so the first measurement captures the crosstalk offset.
        /// </summary>
        public RangeData()
        {
            trueRange_cm = cMaxRangeVal;
            trueRangeSmoothed = cMaxRangeVal;
            trueRangeMean = cMaxRangeVal;
            trueRangeStdDev = cMaxRangeVal;
            trueRangeMin_cm = cMaxRangeVal;
            trueRangeMedian_cm = cMaxRangeVal;
            trueRangeMax_cm = cMaxRangeVal;
            signalRate_Mcps = 0f;
            signalRateMedian_Mcps = 0f;
            snr = 0f;
            ambientRate_Mcps = 0f;
            rtnAmbientRateSmoothed_Mcps = 0f;
            timingBudget_ms = 0f;
            count = 0;
            dataLogCount = 0;
            timingBudget_ms = 0f;
            status = 255;
            timestamp_ms = 0f;
            effectiveRtnSpads = 0f;
            errorCode = 255;
            measuredCycleTime_ms = 0f;
            sigmaEstimate_mm = 0f;
            freq_Hz = 0f;
            levelDmd = 0f;
            percentageCoverage = 0f;
            offset_mm = 0;
            xTalkCompFactor = 0f;
            numberOfObjectsFound = 0;
            roiStaleCount = 0;
            xtalkPlaneOffset_kcps = 0f;

            reflectance = 0.0f;

            firstTime = true;
            reflectance = 0f;
            softSurface = false;
            softSurfaceTooFar = false;
            softSurfaceTooClose = false;
            softSurfaceVeryLightConditions = false;
            recommendedDistanceMode = DistanceMode.Short;
            proximity = ProximityState.Far;
            // A separate ROI instance that the setSettingsData overloads later write field by
            // field, so this record keeps the edge values rather than the caller's ROI object.
            roi = new VL53L1_ROI();


            trueRangeFilter_cm = new DataFilter(cFilterSamplesMax, false);
        }

        /// <summary>
        /// Copies the four ROI edges and the timing budget, then derives rangeFreq_Hz from the
        /// budget: 33 ms gives 1000/33, about 30.3 Hz. A zero budget makes the float division yield
        /// positive infinity rather than throw.
        /// </summary>
        public void setSettingsData(uint timingBudget_ms, VL53L1_ROI roi)
        {
            this.timingBudget_ms = timingBudget_ms;
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;
            this.rangeFreq_Hz = (1000f / timingBudget_ms);
        }

        /// <summary>
        /// Same as the two-argument overload, except that rangeFreq_Hz comes from the
        /// intermeasurement period. A 50 ms period gives 20 Hz whatever the timing budget is.
        /// </summary>
        public void setSettingsData(uint timingBudget_ms, uint intermeasPeriod_ms, VL53L1_ROI roi)
        {
            this.timingBudget_ms = timingBudget_ms;
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;
            this.rangeFreq_Hz = (1000f / intermeasPeriod_ms);
        }

        /// <summary>
        /// Overwrites the record from one measurement. Only trueRange_cm and the filter input are
        /// scaled by correction; min, median and max are plain conversions from millimetres. For
        /// rangeMedian_mm 1234 and correction 1.05, trueRange_cm becomes 129.57 while
        /// trueRangeMedian_cm stays 123.4. With the default correction of 1, both are 123.4.
        /// </summary>
        public void setMeasurementData(VL53L1_RangeMeasurementData measData, long timestamp_ms, float rangeTime_ms, float cycleTime_ms, float freq, float correction = 1f)
        {
            // The filter is fed the current corrected range; a reading with no objects empties it
            // instead of adding a value.
            if (measData.objects == 0)
            {
                trueRangeFilter_cm.clear();
            }
            else
            {
                trueRangeFilter_cm.add(correction*measData.rangeMedian_mm / 10f);
            }

            // Written even when the reading found no objects, so trueRange_cm then holds the
            // median the measurement carried while the filter has just been emptied.
            trueRange_cm = correction*measData.rangeMedian_mm / 10f;
            trueRangeMin_cm = measData.rangeMin_mm / 10f;
            trueRangeMedian_cm = measData.rangeMedian_mm / 10f;
            trueRangeMax_cm = measData.rangeMax_mm / 10f;
            signalRate_Mcps = measData.signalRate_mcps;
            ambientRate_Mcps = measData.ambientRate_mcps;
            status = measData.rangeStatus;
            this.timestamp_ms = timestamp_ms;
            measuredCycleTime_ms = cycleTime_ms;
            freq_Hz = freq;
            roiId = measData.roiId;
            objectId = measData.objectId;
            uid = measData.uid;
            roiStatus = measData.roiStatus;
            effectiveRtnSpads = measData.effSpadRtnCount;
            numberOfObjectsFound = (byte)measData.objects;

            // Because firstTime is cleared here, later readings keep the stored offset unless
            // xtalkChanged is exactly 1.
            if (measData.xtalkChanged == 1 || firstTime == true)
            {
                xtalkPlaneOffset_kcps = measData.xtalkPlaneOffset_kcps;
                firstTime = false;
            }

            recommendedDistanceMode = ToDistanceMode(measData.recommendedDistanceMode);

            // Reset to Far on every call so a Near state never carries over from an earlier
            // reading.
            proximity = ProximityState.Far;

            if (measData.objInProximity == 1)
            {
                proximity = ProximityState.Near;
            }

        }

        /// <summary>
        /// Multi-zone variant. It updates only the timing budget and rangeFreq_Hz and leaves the
        /// ROI as it was; a 20 ms budget gives 50 Hz.
        /// </summary>
        public void setMultiZoneSettingsData(uint timingBudget_ms)
        {
            this.timingBudget_ms = timingBudget_ms;
            this.rangeFreq_Hz = (1000f / timingBudget_ms);
        }

        /// <summary>
        /// Gates each zone's readings with a stale counter. A reading with rangeStatus 0 reloads
        /// roiStaleCount with roiCount and is passed to setMeasurementData. Any other status
        /// changes only the counter until it reaches zero, and only then overwrites status. With
        /// roiCount 4, the errors after a valid reading take the count to 3, 2, 1 and 0, so the
        /// fourth consecutive error is the first one to show. The range fields keep the last valid
        /// values throughout.
        /// </summary>
        public void setMultiZoneMeasData(VL53L1_RangeMeasurementData measData, long timestamp_ms, float rangeTime_ms, float cycleTime_ms, float freq, RoiMode roiMode, uint roiCount, float correction = 1f)
        {
            if (measData.rangeStatus != 0)
            {
                if (roiStaleCount != 0)
                {
                    // Guarded decrement: a count already at zero stays at zero instead of wrapping
                    // around as an unsigned value.
                    roiStaleCount--;
                }

                // Checked after the decrement, so when the count is already zero, as right after
                // construction or clear, the first error reading writes its status immediately.
                if (roiStaleCount == 0)
                {
                    // output error status
                    status = measData.rangeStatus;
                }
            }
            else
            {
                // Reloaded before the call so each valid reading restarts the full tolerance of
                // roiCount error readings.
                roiStaleCount = roiCount;
                setMeasurementData(measData, timestamp_ms, rangeTime_ms, cycleTime_ms, freq, correction);
            }

        }

        /// <summary>
        /// Takes a new SimpleRangeData from the current fields; count is passed through as stored
        /// and is not advanced here.
        /// </summary>
        public SimpleRangeData simpleRangeData()
        {
            return new SimpleRangeData(count, timestamp_ms, trueRange_cm, signalRate_Mcps,  ambientRate_Mcps, effectiveRtnSpads);
        }

        /// <summary>
        /// Builds a RangeLogData from the current fields. Its constructor copies the ROI edges into
        /// the log's own ROI, so later setSettingsData calls leave an already-built log unchanged.
        /// </summary>
        public RangeLogData rangeLogData()
        {
            return new RangeLogData(count, timestamp_ms, dataLogCount, trueRange_cm, trueRangeMean, trueRangeStdDev, signalRate_Mcps, ambientRate_Mcps, effectiveRtnSpads, status, timingBudget_ms, roi, proximity, recommendedDistanceMode, rangeFreq_Hz);
        }

        /// <summary>
        /// Partial reset: only status, the stale count and the crosstalk latch return to their
        /// initial values. Ranges, rates, proximity and the range filter keep whatever the last
        /// measurement wrote.
        /// </summary>
        public void clear()
        {
            status = 255;
            roiStaleCount = 0;
            firstTime = true;
        }

        /// <summary>
        /// Maps the device code to the enum. 2 gives Medium and 3 gives Long; every other value,
        /// including 0, 1 and unknown codes, gives Short.
        /// </summary>
        private DistanceMode ToDistanceMode(uint val)
        {
            DistanceMode distanceMode = DistanceMode.Short;

            if(val == 2)
            {
                distanceMode = DistanceMode.Medium;
            }

            else if(val == 3)
            {
                distanceMode = DistanceMode.Long;
            }

            return distanceMode;
        }
    }

    /// <summary>
    /// Compact snapshot holding six of the fields of a RangeData, handed out by simpleRangeData.
    /// Nothing updates it after construction except direct writes to its public fields.
    /// </summary>
    public class SimpleRangeData
    {
        public int count;
        public float timestamp_ms;
        public float trueRange_cm;
        public float signalRate_Mcps;
        public float ambientRate_Mcps;
        public float effectiveRtnSpads;

        public SimpleRangeData(int cnt, float time_ms, float range_cm, float rate_Mcps, float ambientRate_Mcps, float effRtnSpads)
        {
            this.count = cnt;
            this.timestamp_ms = time_ms;
            this.trueRange_cm = range_cm;
            this.signalRate_Mcps = rate_Mcps;
            this.ambientRate_Mcps = ambientRate_Mcps;
            this.effectiveRtnSpads = effRtnSpads;
        }
    }
  
    /// <summary>
    /// Wraps an array of SimpleRangeData snapshots, one slot per object.
    /// </summary>
    public class MultiSimpleRangeLogData
    {
        public SimpleRangeData[] multiRangeData;

        /// <summary>
        /// Keeps the caller's array reference rather than copying it, so later writes to that array
        /// show through.
        /// </summary>
        public MultiSimpleRangeLogData(SimpleRangeData[] multiRangeData)
        {
            this.multiRangeData = multiRangeData;
        }

        /// <summary>
        /// Allocates MaxObjects slots, all null until the caller fills them, since SimpleRangeData
        /// is a class.
        /// </summary>
        public MultiSimpleRangeLogData()
        {
            multiRangeData = new SimpleRangeData[RangeData.MaxObjects];
        }
    }

    /// <summary>
    /// Log record of a RangeData at one moment, built by rangeLogData. Unlike SimpleRangeData, it
    /// also carries settings, status, proximity and the recommended distance mode.
    /// </summary>
    public class RangeLogData
    {
        public int count;
        public float timestamp_ms;
        public int dataLogCount;
        public float trueRange_cm;
        public float trueRangeMean;
        public float trueRangeStdDev;
        public float signalRate_Mcps;
        public float ambientRate_Mcps;
        public float effectiveRtnSpads;
        public uint status;
        public float timingBudget_ms;
        /// <summary>
        /// Created along with the record so the constructor can copy edges into it, and so the
        /// parameterless constructor still leaves a non-null ROI.
        /// </summary>
        public VL53L1_ROI roi = new VL53L1_ROI();
        public float rangeFreq_Hz;
        public RangeData.ProximityState proximity;
        public DistanceMode recommendedDistanceMode;


        /// <summary>
        /// Parameter order differs from field order: status follows effectiveRtnSpads and
        /// rangeFreq_Hz comes last. Positional calls must follow this signature.
        /// </summary>
        public RangeLogData(int count, float timestamp_ms, int dataLogCount, float trueRange_cm, float trueRangeMean, float trueRangeStdDev, float signalRate_Mcps, float ambientRate_Mcps, float effectiveRtnSpads, uint status, float timingBudget_ms, VL53L1_ROI roi, RangeData.ProximityState proximity, DistanceMode recommendedDistanceMode, float rangeFreq_Hz)
        {
            this.count = count;
            this.timestamp_ms = timestamp_ms;
            this.dataLogCount = dataLogCount;
            this.trueRange_cm = trueRange_cm;
            this.trueRangeMean = trueRangeMean;
            this.trueRangeStdDev = trueRangeStdDev;
            this.signalRate_Mcps = signalRate_Mcps;
            this.ambientRate_Mcps = ambientRate_Mcps;
            this.effectiveRtnSpads = effectiveRtnSpads;
            this.timingBudget_ms = timingBudget_ms;
            this.status = status;
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;
            this.rangeFreq_Hz = rangeFreq_Hz;
            this.proximity = proximity;
            this.recommendedDistanceMode = recommendedDistanceMode;

        }

        /// <summary>
        /// Leaves every field at its default except roi, which the field initializer has already
        /// created.
        /// </summary>
        public RangeLogData()
        { }

    }

    /// <summary>
    /// Reduced log record without timestamp, mean, proximity or distance mode. Its constructor
    /// copies the ROI edges the same way RangeLogData does.
    /// </summary>
    public class VL53L1XRangeLogData
    {
        public int count;
        public int dataLogCount;
        public float trueRange_cm;
        public float trueRangeStdDev;
        public float signalRate_Mcps;
        public float ambientRate_Mcps;
        public float effectiveRtnSpads;
        public uint status;
        public float timingBudget_ms;
        public VL53L1_ROI roi = new VL53L1_ROI();
        public float rangeFreq_Hz;

        public VL53L1XRangeLogData(int count, int dataLogCount, float trueRange_cm, float trueRangeStdDev, float signalRate_Mcps, float ambientRate_Mcps, float effectiveRtnSpads, uint status, float timingBudget_ms, VL53L1_ROI roi, float rangeFreq_Hz)
        {
            this.count = count;
            this.dataLogCount = dataLogCount;
            this.trueRange_cm = trueRange_cm;
            this.trueRangeStdDev = trueRangeStdDev;
            this.signalRate_Mcps = signalRate_Mcps;
            this.ambientRate_Mcps = ambientRate_Mcps;
            this.effectiveRtnSpads = effectiveRtnSpads;
            this.timingBudget_ms = timingBudget_ms;
            this.status = status;
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;
            this.rangeFreq_Hz = rangeFreq_Hz;
        }

        public VL53L1XRangeLogData()
        { }

    }

    /// <summary>
    /// Log record for one ROI reporting up to four objects. The per-object values live in
    /// singleRoi, and recommendedDistanceMode is stored both here and inside singleRoi.
    /// </summary>
    public class MultiRangeLogData
    {
        public int count;
        public float timestamp_ms;
        public int dataLogCount;
        public float timingBudget_ms;
        public float rangeFreq_Hz;
        public SingleRoiRangeLogData singleRoi;
        public DistanceMode recommendedDistanceMode;

        /// <summary>
        /// Passes the ROI and all four groups of object values, in the same order, to a new
        /// SingleRoiRangeLogData, so the two signatures have to change together.
        /// </summary>
        public MultiRangeLogData(int count, float timestamp_ms, int dataLogCount, float timingBudget_ms,DistanceMode recommendedDistanceMode, VL53L1_ROI roi, float rangeFreq_Hz, 
            uint obj1Uid, float obj1TrueRange_cm, float obj1SignalRate_Mcps, float obj1AmbientRate_Mcps, float obj1EffectiveRtnSpads, float obj1XTalk_Kcps, uint obj1Status, float obj1Reflectance, bool obj1SoftSurface,
            uint obj2Uid, float obj2TrueRange_cm, float obj2SignalRate_Mcps, float obj2AmbientRate_Mcps, float obj2EffectiveRtnSpads, float obj2XTalk_Kcps, uint obj2Status, float obj2Reflectance, bool obj2SoftSurface,
            uint obj3Uid, float obj3TrueRange_cm, float obj3SignalRate_Mcps, float obj3AmbientRate_Mcps, float obj3EffectiveRtnSpads, float obj3XTalk_Kcps, uint obj3Status, float obj3Reflectance, bool obj3SoftSurface,
            uint obj4Uid, float obj4TrueRange_cm, float obj4SignalRate_Mcps, float obj4AmbientRate_Mcps, float obj4EffectiveRtnSpads, float obj4XTalk_Kcps, uint obj4Status, float obj4Reflectance, bool obj4SoftSurface)
        {
            this.count = count;
            this.timestamp_ms = timestamp_ms;
            this.dataLogCount = dataLogCount;
            this.timingBudget_ms = timingBudget_ms;
            this.rangeFreq_Hz = rangeFreq_Hz;
            this.recommendedDistanceMode = recommendedDistanceMode;
            this.singleRoi = new SingleRoiRangeLogData(recommendedDistanceMode, roi,
                                                       obj1Uid, obj1TrueRange_cm, obj1SignalRate_Mcps, obj1AmbientRate_Mcps, obj1EffectiveRtnSpads, obj1XTalk_Kcps, obj1Status, obj1Reflectance, obj1SoftSurface,
                                                       obj2Uid, obj2TrueRange_cm, obj2SignalRate_Mcps, obj2AmbientRate_Mcps, obj2EffectiveRtnSpads, obj2XTalk_Kcps, obj2Status, obj2Reflectance, obj2SoftSurface,
                                                       obj3Uid, obj3TrueRange_cm, obj3SignalRate_Mcps, obj3AmbientRate_Mcps, obj3EffectiveRtnSpads, obj3XTalk_Kcps, obj3Status, obj3Reflectance, obj3SoftSurface,
                                                       obj4Uid, obj4TrueRange_cm, obj4SignalRate_Mcps, obj4AmbientRate_Mcps, obj4EffectiveRtnSpads, obj4XTalk_Kcps, obj4Status, obj4Reflectance, obj4SoftSurface);
        }

        // For object serialization
        public MultiRangeLogData()
        {
            // Creates an empty singleRoi so a record built this way never has a null child.
            this.singleRoi = new SingleRoiRangeLogData();
        }
    }

    /// <summary>
    /// Log record for a multi-zone reading: one SingleZoneRangeLogData per zone, plus shared count,
    /// timestamp and settings fields.
    /// </summary>
    public class MultiZoneLogData
    {
        public int count;
        public float timestamp_ms;
        public int dataLogCount;
        public float timingBudget_ms;
        public float rangeFreq_Hz;
        public SingleZoneRangeLogData[] rois;

        /// <summary>
        /// Stores the given array as is; its length sets how many zones the record has.
        /// </summary>
        public MultiZoneLogData(int count, float timestamp_ms, int dataLogCount, float timingBudget_ms, float rangeFreq_Hz, SingleZoneRangeLogData[] rangeData)
        {
            this.count = count;
            this.timestamp_ms = timestamp_ms;
            this.dataLogCount = dataLogCount;
            this.timingBudget_ms = timingBudget_ms;
            this.rangeFreq_Hz = rangeFreq_Hz;
            this.rois = rangeData;
        }

        /// <summary>
        /// Builds roiCount default zones, each with range cMaxRangeVal, status 255 and uid 0xFFF,
        /// so every slot is non-null. A count of 0 yields an empty array.
        /// </summary>
        public MultiZoneLogData(int roiCount)
        {
            rois = new SingleZoneRangeLogData[roiCount];
            for(int roiNum=0; roiNum<roiCount; roiNum++)
            {
                rois[roiNum] = new SingleZoneRangeLogData();
            }
        }
    }

    /// <summary>
    /// Flat record of up to four objects in one ROI, with one field per value per object rather
    /// than an array. Object slots the constructor does not fill keep their zero defaults.
    /// </summary>
    public class SingleRoiRangeLogData
    {
        public DistanceMode recommendedDistanceMode;
        public VL53L1_ROI roi = new VL53L1_ROI();
        public uint obj1Uid = 0;
        public float obj1TrueRange_cm = 0;
        public float obj1SignalRate_Mcps = 0;
        public float obj1AmbientRate_Mcps = 0f;
        public float obj1EffectiveRtnSpads = 0;
        public float obj1XTalk_Kcps = 0;
        public uint obj1Status=0;
        public float obj1Reflectance = 0;
        /// <summary>
        /// Soft-surface flags are kept as int here, filled through bool2Int, whereas
        /// SingleZoneRangeLogData stores them as bool.
        /// </summary>
        public int obj1SoftSurface = 0;

        public uint obj2Uid = 0;
        public float obj2TrueRange_cm = 0;
        public float obj2SignalRate_Mcps = 0;
        public float obj2AmbientRate_Mcps = 0f;
        public float obj2EffectiveRtnSpads = 0;
        public float obj2XTalk_Kcps = 0;
        public uint obj2Status =0;
        public float obj2Reflectance = 0f;
        public int obj2SoftSurface = 0;

        public uint obj3Uid = 0;
        public float obj3TrueRange_cm = 0;
        public float obj3SignalRate_Mcps = 0;
        public float obj3AmbientRate_Mcps = 0f;
        public float obj3EffectiveRtnSpads = 0;
        public float obj3XTalk_Kcps = 0;
        public uint obj3Status = 0;
        public float obj3Reflectance = 0f;
        public int obj3SoftSurface = 0;

        public uint obj4Uid = 0;
        public float obj4TrueRange_cm = 0;
        public float obj4SignalRate_Mcps = 0;
        public float obj4AmbientRate_Mcps = 0f;
        public float obj4EffectiveRtnSpads = 0;
        public float obj4XTalk_Kcps = 0;
        public uint obj4Status = 0;
        public float obj4Reflectance = 0f;
        public int obj4SoftSurface = 0;

        /// <summary>
        /// Copies the ROI edge by edge into this record's own ROI and converts each soft-surface
        /// flag with bool2Int; all other values are stored as given.
        /// </summary>
        public SingleRoiRangeLogData(DistanceMode recommendedDistanceMode, VL53L1_ROI roi,
            uint obj1Uid, float obj1TrueRange_cm, float obj1SignalRate_Mcps, float obj1AmbientRate_Mcps, float obj1EffectiveRtnSpads, float obj1XTalk_Kcps, uint obj1Status, float obj1Reflectance, bool obj1SoftSurface,
            uint obj2Uid, float obj2TrueRange_cm, float obj2SignalRate_Mcps, float obj2AmbientRate_Mcps, float obj2EffectiveRtnSpads, float obj2XTalk_Kcps, uint obj2Status, float obj2Reflectance, bool obj2SoftSurface,
            uint obj3Uid, float obj3TrueRange_cm, float obj3SignalRate_Mcps, float obj3AmbientRate_Mcps, float obj3EffectiveRtnSpads, float obj3XTalk_Kcps, uint obj3Status, float obj3Reflectance, bool obj3SoftSurface,
            uint obj4Uid, float obj4TrueRange_cm, float obj4SignalRate_Mcps, float obj4AmbientRate_Mcps, float obj4EffectiveRtnSpads, float obj4XTalk_Kcps, uint obj4Status, float obj4Reflectance, bool obj4SoftSurface)
        {
            this.recommendedDistanceMode = recommendedDistanceMode;
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;

            this.obj1Uid = obj1Uid;
            this.obj1TrueRange_cm = obj1TrueRange_cm;
            this.obj1SignalRate_Mcps = obj1SignalRate_Mcps;
            this.obj1AmbientRate_Mcps = obj1AmbientRate_Mcps;
            this.obj1EffectiveRtnSpads = obj1EffectiveRtnSpads;
            this.obj1XTalk_Kcps = obj1XTalk_Kcps;
            this.obj1Status = obj1Status;
            this.obj1Reflectance = obj1Reflectance;
            this.obj1SoftSurface = bool2Int(obj1SoftSurface);

            this.obj2Uid = obj2Uid;
            this.obj2TrueRange_cm = obj2TrueRange_cm;
            this.obj2SignalRate_Mcps = obj2SignalRate_Mcps;
            this.obj2AmbientRate_Mcps = obj2AmbientRate_Mcps;
            this.obj2EffectiveRtnSpads = obj2EffectiveRtnSpads;
            this.obj2XTalk_Kcps = obj2XTalk_Kcps;
            this.obj2Status = obj2Status;
            this.obj2Reflectance = obj2Reflectance;
            this.obj2SoftSurface = bool2Int(obj2SoftSurface);

            this.obj3Uid = obj3Uid;
            this.obj3TrueRange_cm = obj3TrueRange_cm;
            this.obj3SignalRate_Mcps = obj3SignalRate_Mcps;
            this.obj3AmbientRate_Mcps = obj3AmbientRate_Mcps;
            this.obj3EffectiveRtnSpads = obj3EffectiveRtnSpads;
            this.obj3XTalk_Kcps = obj3XTalk_Kcps;
            this.obj3Status = obj3Status;
            this.obj3Reflectance = obj3Reflectance;
            this.obj3SoftSurface = bool2Int(obj3SoftSurface);

            this.obj4Uid = obj4Uid;
            this.obj4TrueRange_cm = obj4TrueRange_cm;
            this.obj4SignalRate_Mcps = obj4SignalRate_Mcps;
            this.obj4AmbientRate_Mcps = obj4AmbientRate_Mcps;
            this.obj4EffectiveRtnSpads = obj4EffectiveRtnSpads;
            this.obj4XTalk_Kcps = obj4XTalk_Kcps;
            this.obj4Status = obj4Status;
            this.obj4Reflectance = obj4Reflectance;
            this.obj4SoftSurface = bool2Int(obj4SoftSurface);
        }

        /// <summary>
        /// Leaves every object field at its zero initializer and recommendedDistanceMode at the
        /// enum's default value.
        /// </summary>
        public SingleRoiRangeLogData()
        { }
    }


    /// <summary>
    /// One zone's single-object result. Its defaults differ from SingleRoiRangeLogData: an unfilled
    /// zone holds range cMaxRangeVal, status 255 and uid 0xFFF instead of zeros.
    /// </summary>
    public class SingleZoneRangeLogData
    {
        private const float cMaxRangeVal = 10000f;

        public VL53L1_ROI roi = new VL53L1_ROI();
        public float obj1TrueRange_cm = cMaxRangeVal;
        public float obj1SignalRate_Mcps = 0.0f;
        public float obj1AmbientRate_Mcps = 0.0f;
        public float obj1EffectiveRtnSpads = 0;
        public uint obj1Status = 255; 
        public uint obj1Uid = 0xFFF; // Safe invalid uid
        public float obj1Reflectance = 0.0f;
        public bool obj1SoftSurface = false;

        /// <summary>
        /// The parameters put uid before range, while the assignments follow field order. The ROI
        /// edges are copied into this record's own ROI.
        /// </summary>
        public SingleZoneRangeLogData(VL53L1_ROI roi,
            uint obj1Uid, float obj1TrueRange_cm, float obj1SignalRate_Mcps, float obj1AmbientRate_Mcps, float obj1EffectiveRtnSpads, uint obj1Status, float obj1Reflectance, bool obj1SoftSurface)
        {
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;
            this.obj1TrueRange_cm = obj1TrueRange_cm;
            this.obj1SignalRate_Mcps = obj1SignalRate_Mcps;
            this.obj1AmbientRate_Mcps = obj1AmbientRate_Mcps;
            this.obj1EffectiveRtnSpads = obj1EffectiveRtnSpads;
            this.obj1Status = obj1Status;
            this.obj1Uid = obj1Uid;
            this.obj1Reflectance = obj1Reflectance;
            this.obj1SoftSurface = obj1SoftSurface;
        }

        /// <summary>
        /// Keeps every field initializer; this is the state MultiZoneLogData(int) fills its array
        /// with.
        /// </summary>
        public SingleZoneRangeLogData()
        { }
    }

    /// <summary>
    /// Records the timing budget and ROI in use; the ROI is copied edge by edge, as in the range
    /// log classes.
    /// </summary>
    public class SettingsLogData
    {
        public float timingBudget_ms;
        public VL53L1_ROI roi = new VL53L1_ROI();

        public SettingsLogData() 
        { }

        public SettingsLogData(float timingBudget_ms, VL53L1_ROI roi)
        {
            this.timingBudget_ms = timingBudget_ms;
            this.roi.left = roi.left;
            this.roi.top = roi.top;
            this.roi.right = roi.right;
            this.roi.bottom = roi.bottom;
        }
    }


    /// <summary>
    /// Immutable view of one VL53L1_BarData: all fields are readonly and set only in a constructor,
    /// so a changed reading needs a new instance.
    /// </summary>
    public class BarRangeData
    {
        public readonly float proximityRange_cm;
        public readonly bool userPresent;

        public readonly float range0_cm;
        public readonly float signalRate0_mcps;

        public readonly float range1_cm;
        public readonly float signalRate1_mcps;

        public readonly float range2_cm;
        public readonly float signalRate2_mcps;

        /// <summary>
        /// userPresent goes through an int cast and int2Bool; the range and signal values are
        /// copied unchanged.
        /// </summary>
        public BarRangeData(VL53L1_BarData barData)
        {
            proximityRange_cm = barData.proximityRange_cm;
            userPresent = int2Bool((int)barData.userPresent);
            range0_cm = barData.range0_cm;
            signalRate0_mcps = barData.signalRate0_mcps;
            range1_cm = barData.range1_cm;
            signalRate1_mcps = barData.signalRate1_mcps;
            range2_cm = barData.range2_cm;
            signalRate2_mcps = barData.signalRate2_mcps;
        }

        /// <summary>
        /// Copy constructor. Because every field is readonly, this gives a separate instance with
        /// identical values.
        /// </summary>
        public BarRangeData(BarRangeData barData)
        {
            proximityRange_cm = barData.proximityRange_cm;
            userPresent = barData.userPresent;
            range0_cm = barData.range0_cm;
            signalRate0_mcps = barData.signalRate0_mcps;
            range1_cm = barData.range1_cm;
            signalRate1_mcps = barData.signalRate1_mcps;
            range2_cm = barData.range2_cm;
            signalRate2_mcps = barData.signalRate2_mcps;
        }

        /// <summary>
        /// Zero state with userPresent false. Unlike RangeData, ranges here start at 0 rather than
        /// cMaxRangeVal.
        /// </summary>
        public BarRangeData()
        {
            proximityRange_cm = 0f;
            userPresent = false;
            range0_cm = 0f;
            signalRate0_mcps = 0f;
            range1_cm = 0f;
            signalRate1_mcps = 0f;
            range2_cm = 0f;
            signalRate2_mcps = 0f;
        }

    }




}
