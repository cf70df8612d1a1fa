/*
 * Wraps the functions exported by vl53l1_SerialComms.dll for C# callers. The nested structs and
 * enums mirror the native data layouts and codes, and the extern declarations bind each native
 * function with the Cdecl convention. Most public wrappers follow one pattern: log the method
 * name, take the static m_locker lock, call one native function, and turn a nonzero status into an
 * exception that is rewrapped with Utility.methodName(). The measurement-reading wrappers,
 * PerformMZOffsetCal and commsTerminate return the native status instead of throwing. The native
 * calls take no device handle, so the one static lock serializes them across every instance.
 */
using System;
using Utilities;

namespace API
{
    /// <summary>
    /// Each instance holds its own receive and error text buffers, while the lock and the debug log
    /// are static. initSerialComms and commsTerminate are static and can be called through the type
    /// name; every other wrapper needs an instance. The structs below define the exact bytes handed
    /// to native code, so changing the order, type or MarshalAs of any field changes what the
    /// native side reads and writes.
    /// </summary>
    public class VL53L1_SERIAL_COMMS_DLL
    {    
        //*******************
        //
        // Public Members
        //
        //*******************

        #region

        #region Ranging data

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 1)]
        public struct  VL53L1_RangeMeasurementData
        {
            /// <summary>
            /// Sequential layout with Pack = 1 fixes the marshalled order to the declaration order.
            /// All 18 fields are 4-byte uint or float values, so the struct is 72 bytes with no
            /// padding under either packing. Arrays of this struct go to the native read functions,
            /// so adding, removing or reordering a field shifts the offset of every later element
            /// in those arrays.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint uid;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint roiId;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint roiStatus;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint objects;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint objectId;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint rangeStatus;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float rangeMin_mm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float rangeMedian_mm;      //median range, or as detected by a Nearest or Strongest multiobject mode
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float rangeMax_mm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float ambientRate_mcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float signalRate_mcps;       //signal rate of Median range, or as detected by a Nearest or Strongest 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float effSpadRtnCount;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float sigmaEstimate_mm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float dmax_mm;           //Dmax of Median range, or as detected by a Nearest or Strongest 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xtalkChanged;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xtalkPlaneOffset_kcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint recommendedDistanceMode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint objInProximity;

            /// <summary>
            /// Fills a record with fixed defaults whatever the bool argument is. Every field is
            /// assigned because a C# struct constructor must definitely assign all fields before it
            /// returns, so a new field added to the struct also has to be set here.
            /// </summary>
            public VL53L1_RangeMeasurementData(bool error)
            {
                this.uid = 0;
                // rangeStatus and roiStatus start at 255 rather than zero, and the minimum, median
                // and maximum range fields start at 65536.0f. uid, the ROI and object counters,
                // rates, sigma, dmax and the crosstalk and mode fields all start at zero.
                this.rangeStatus = 255;
                this.roiStatus = 255;
                this.roiId = 0;
                this.objects = 0;
                this.objectId = 0;
                this.rangeMin_mm = 65536.0f;
                this.rangeMedian_mm = 65536.0f;
                this.rangeMax_mm = 65536.0f;
                this.signalRate_mcps = 0.0f;
                this.ambientRate_mcps = 0.0f;
                this.effSpadRtnCount = 0.0f;
                this.sigmaEstimate_mm = 0.0f;
                this.dmax_mm = 0.0f;
                this.xtalkChanged = 0;
                this.xtalkPlaneOffset_kcps = 0.0f;
                this.recommendedDistanceMode = 0;
                this.objInProximity = 0;
            }
        };

        /// ROI structure
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 1)]
        public struct VL53L1_ROI
            :System.IEquatable<VL53L1_ROI>
        {
            /// <summary>
            /// The declared order left, top, right, bottom is the marshalled order: four 4-byte
            /// values, 16 bytes, Pack = 1. setRoi and getRoi pass this struct by reference, so the
            /// native side reads and writes the edges in this order, not in the order the
            /// constructor or ToArray uses.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint left;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint top;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint right;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint bottom;
        
            /// <summary>
            /// The parameters come in left, right, top, bottom order, which differs from the field
            /// order. For example, new VL53L1_ROI(1, 2, 3, 4) sets left 1, right 2, top 3 and
            /// bottom 4. The native side then receives the sequence 1, 3, 2, 4 as left, top, right,
            /// bottom.
            /// </summary>
            public VL53L1_ROI(uint l, uint r, uint t, uint b)
            {
                left = l;
                right = r;
                top = t;
                bottom = b;
            }

            /// <summary>
            /// Returns the edges in the constructor's order (left, right, top, bottom), not in the
            /// layout order. For the ROI built from (1, 2, 3, 4) the array is {1, 2, 3, 4}. Feeding
            /// a[0] to a[3] back into the constructor therefore rebuilds the same ROI.
            /// </summary>
            public uint[] ToArray()
            {
                return new uint[] { left, right, top, bottom };
            }

            /// <summary>
            /// Both operators go through Equals, so two ROIs compare equal exactly when all four
            /// edges match. ROI is a value type, so neither operand can be null here.
            /// </summary>
            public static bool operator ==(VL53L1_ROI roi1, VL53L1_ROI roi2)
            {
                /*static equality operator*/
                return roi1.Equals(roi2);
            }

            public static bool operator !=(VL53L1_ROI roi1, VL53L1_ROI roi2)
            {
                /*static inequality operator*/
                return !(roi1.Equals(roi2));
            }

            /// <summary>
            /// object.Equals(other, this) boxes both values into two separate objects. Neither box
            /// is null and they are never the same reference, so the call always ends in the
            /// Equals(object) override below, which compares the fields.
            /// </summary>
            public bool Equals(VL53L1_ROI other)
            {
                /*instance equality check*/
                return object.Equals(other, this);
            }

            /// <summary>
            /// XORs the four edges, so equal ROIs always hash alike, as the equality rule requires.
            /// For example, edges 1, 2, 3 and 4 give 1^2^3^4 = 4. Swapping any two edges gives the
            /// same hash; in hashed collections that only costs extra Equals calls.
            /// </summary>
            public override int GetHashCode()
            {
                /*compute hash value*/
                return left.GetHashCode() ^ right.GetHashCode() ^ top.GetHashCode() ^ bottom.GetHashCode();
            }
            /// <summary>
            /// Returns false for null and for any object whose runtime type is not exactly
            /// VL53L1_ROI, so a boxed ROI never equals an array or another struct with the same
            /// numbers. Otherwise it unboxes the object and compares each edge.
            /// </summary>
            public override bool Equals(object obj)
            {
                if(obj == null || GetType() != obj.GetType()) 
                    return false;

                VL53L1_ROI i = (VL53L1_ROI) obj;
                return (i.left == left && i.right == right && i.top == top && i.bottom == bottom);
            }
        };

        /// Single ROI offset calibration data structure
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_SingleRoiOffsetCalData
        {
            /// <summary>
            /// Offset results for one zone: eight 4-byte fields, 32 bytes with default packing and
            /// no padding. Arrays of this struct are exchanged with VL53L1_getMZOffsetCalData and
            /// VL53L1_setMZOffsetCalData, with every element laid out in this order.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint zone;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float effectiveSpads;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float medianPhase;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float medianRange;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint noSamples;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint peakRate;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float rangeOffset;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float sigma;

            /// <summary>
            /// Copies each argument into the field of the same name. The arguments follow the
            /// declaration order, so they map one to one onto the marshalled layout.
            /// </summary>
            public VL53L1_SingleRoiOffsetCalData(uint zone_, float effectiveSpads_, float medianPhase_, float medianRange_, uint noSamples_, uint peakRate_, float rangeOffset_, float sigma_)
            {
                zone = zone_;
                effectiveSpads = effectiveSpads_;
                medianPhase = medianPhase_;
                medianRange = medianRange_;
                noSamples = noSamples_;
                peakRate = peakRate_;
                rangeOffset = rangeOffset_;
                sigma = sigma_;
            }
        };

        /// Multi zone offset calibration parameters structure
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_MZ_OffsetCalParams
        {
            /// <summary>
            /// Header for multi-zone offset calibration: ten 4-byte fields, passed by reference to
            /// the MZ get and set functions together with the per-zone array. The wrappers send the
            /// array's length as the separate count argument, not this roiCount field.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint roiCount;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint activeZones;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint distance;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float reflectance;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint calStatus;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint maxZones;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float phaseCalResRefPhase;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint presetMode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float zeroDistPhase;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint calZonePreset;
        };

        //// Tuning parameter structures
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_TuningParameter
        {
            /// <summary>
            /// One key and value pair made of two 4-byte signed ints. SetTuningParameter sends a
            /// single pair as two separate arguments, while ReadTuningParameters receives pairs in
            /// bulk through VL53L1_TuningParameterArray.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public Int32 paramKey;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public Int32 value;
        };
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_TuningParameterArray
        {
            /// <summary>
            /// ByValArray embeds exactly cNumTuningParams (136) pairs inline: 136 × 8 = 1088 bytes.
            /// The struct size therefore stays fixed whatever paramsCount is passed beside it. 136
            /// also equals the size of the inclusive key range cTuningParamKeyMin to
            /// cTuningParamKeyMax (32903 − 32768 + 1).
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = cNumTuningParams)]
            public VL53L1_TuningParameter[] tuningParameterArray;
        };
   
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_Settings
        {
            /// <summary>
            /// Settings snapshot filled by VL53L1_getSettings through ReadSettings. It has seven
            /// 4-byte unsigned fields, including one ROI's four edges, stored in the same left,
            /// top, right, bottom order as VL53L1_ROI.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 timingBudget_ms;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 mode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 roiCount;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 roileft;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 roitop;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 roiright;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 roibottom;
        };

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_VersionInfo
        {
            /// <summary>
            /// Two bytes, then a 16-bit field and a 32-bit field, with default packing. The offsets
            /// are 0, 1, 2 and 4, for 8 bytes in total; each field already falls on its natural
            /// boundary, so no padding is inserted.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte major;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte minor;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
            public ushort sub;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint build;
        };

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_DeviceInfo
        {
            /// <summary>
            /// Unlike the Pack = 1 structs, this one uses default packing, so one padding byte
            /// follows modelId to align moduleId. The offsets are 0, 2, 4, 5, 6, 7 and 8, and the
            /// size is rounded up to 10 bytes. The native struct must use the same alignment for
            /// the trailing single bytes to line up.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte modelId;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)]
            public ushort moduleId;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte moduleType;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte revisionId;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte wafer;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte xVal;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte yVal;
        };
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_CalibrationData
        {
            /// <summary>
            /// The REF and RET byte arrays are embedded inline at 6 and 32 bytes
            /// (cRefSpadEnablesBytes and cRetSpadEnablesBytes), 38 bytes in all. With default
            /// packing, two padding bytes follow them, so numberOfRefSpads sits at offset 40. The
            /// same struct type is passed whole by reference to every REF SPAD, RET SPAD, offset,
            /// Dmax and xTalk get or set wrapper.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = cRefSpadEnablesBytes)]
            public byte[] refSpadEnables;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = cRetSpadEnablesBytes)]
            public byte[] retSpadEnables;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int numberOfRefSpads;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int refSpadLocation;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public Int32 innerOffset;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public Int32 outerOffset;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float refPeakSignalCountRate_mcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float refActualEffectiveSpads;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float refDistance_mm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float refReflectancePercent;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float coverglassTransmission;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float histoGainFactor;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float stdRangingGainFactor;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xtalkPlaneOffset_kcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xtalkXPlaneGradient_kcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xtalkYPlaneGradient_kcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapeZoneId;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapeTimeStamp;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapeFirstBin;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapeBufferSize;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapeNumberOfBins;
            /// <summary>
            /// Twelve floats (cMaxXTalkCalBins) embedded inline. xTalkShapeNumberOfBins is a
            /// separate field, and the marshalled size of this array does not change with that
            /// count.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = cMaxXTalkCalBins)]
            public float[] xTalkShapeBinData;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xTalkShapePhaseCalResultRefPhase;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapePhaseCalResultVcselStart;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint xTalkShapeCalConfigVcselStart;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xTalkShapeVcselWidth;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xTalkShapeFastOscFrequency;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float xTalkShapeZeroDistancePhase;
        };

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_BarData
        {
            /// <summary>
            /// Bar measurement record filled by VL53L1_readBarMeasurement. It holds a proximity
            /// range, a presence value stored as 32 bits, and three range and signal-rate pairs,
            /// all 4 bytes wide. Ranges here are in centimetres, unlike the millimetre fields of
            /// VL53L1_RangeMeasurementData.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float proximityRange_cm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public UInt32 userPresent;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float range0_cm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float signalRate0_mcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float range1_cm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float signalRate1_mcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float range2_cm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.R4)]
            public float signalRate2_mcps;
        };

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_SpadEnablesData
        {
            /// <summary>
            /// ByValTStr with CharSet.Unicode embeds each string inline as 65 UTF-16 units, which
            /// is 130 bytes. The 65 units include the terminating null, so refSpads and returnSpads
            /// carry at most 64 characters each.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 65)]
            public System.String refSpads;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 65)]
            public System.String returnSpads;
        };

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct VL53L1_ThresholdParams
        {
            /// <summary>
            /// Four single-byte mode fields are followed by four 32-bit limits. The bytes occupy
            /// offsets 0 to 3, so the first uint lands at offset 4 without padding and the struct
            /// is 20 bytes. Values from the int-based ThresholdDetectionMode and ThresholdMode
            /// enums must be cast to byte to go into these fields.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte thresholdDetectionMode; // VL53L1_ThresholdDetectionMode
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte thresholdDistanceMode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte thresholdRateMode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte thresholdIntrNoTarget;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint thresholdDistanceLowInMm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint thresholdDistanceHighInMm;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint thresholdRateLowInMcps;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint thresholdRateHighInMcps;
        };

        #endregion
        #region Constants

        /// <summary>
        /// Product of the two limits: 100 ROIs × 4 objects per ROI = 400 measurement records across
        /// all ROIs.
        /// </summary>
        public static UInt32 MaxObjects { get { return cMaxRoi * cMaxObjectsPerRoi; } }    //Max objects of all ROIs
        /// <summary>
        /// The same product for multi-zone mode: 15 ROIs × 4 objects = 60 records.
        /// </summary>
        public static UInt32 MaxMzObjects { get { return cMaxMzRoi * cMaxObjectsPerMzRoi; } }  //Max objects of all ROIs in MZ mode
        public static UInt32 MaxRoi { get { return cMaxRoi; } }            //Max ROIs
        public static UInt32 MaxMzRoi { get { return cMaxMzRoi; } }          //Max ROIs in MZ mode
        public static UInt32 MaxObjectsPerRoi { get { return cMaxObjectsPerRoi; } }     //Max objects per ROI
        public static UInt32 MaxObjectsPerMzRoi { get { return cMaxObjectsPerMzRoi; } }   //Max objects per ROI in MZ mode
        public static UInt32 MaxXTalkCalBins { get { return cMaxXTalkCalBins; } }     //Max calibration bins in xTalk cal structure

        /// <summary>
        /// Returns 6, the SizeConst of refSpadEnables in VL53L1_CalibrationData, so callers can
        /// size or walk that array from this property.
        /// </summary>
        public static UInt32 RefSpadEnablesBytes { get { return cRefSpadEnablesBytes; } }  //Ref spads enables - (54/8)+1 bytes
        /// <summary>
        /// Returns 136, the fixed slot count of VL53L1_TuningParameterArray. TuningParamsLiteCount
        /// returns the smaller count of 57, exposed beside it.
        /// </summary>
        public static UInt32 TuningParamsCount { get { return cNumTuningParams; } }
        public static UInt32 TuningParamsLiteCount { get { return cNumTuningParamsLite; } }

        #endregion
        #region Enums

        /// <summary>
        /// Enums with an int underlying type are marshalled as 4-byte ints, so the numbers given
        /// here are exactly what the native setters receive. Renumbering a member changes the mode
        /// that the native side selects.
        /// </summary>
        public enum OutputMode : int
        {
            All = 0,
            Nearest = 1,
            Strongest = 2
        }
        public enum RangingMode : int
        {
            Ranging = 1,
            MultiZone = 2,
            Autonomous = 3,
            LiteRanging = 4,
            LowPowerAutonomous = 5,
            Proximity = 6
        }
        /// <summary>
        /// Uses the same numbers 4, 5 and 6 as the matching RangingMode members, so casting a
        /// RangingModeX to RangingMode keeps the mode. setRangingMode accepts only RangingMode, so
        /// that cast is needed before the call.
        /// </summary>
        public enum RangingModeX : int
        {
            LiteRanging = 4,
            LowPowerAutonomous = 5,
            Proximity = 6
        }
        public enum DistanceMode : int
        {
            Short = 1,
            Medium = 2,
            Long = 3
        }

        public enum OffsetCorrectionMode : int
        {
            Off = 0,
            SingleRoi = 1,
            MultiRoi = 2
        }
        /// <summary>
        /// Numbering starts at 1, so 0 is not a named member. default(OffsetCalibrationMode) is
        /// still 0 and would be sent to the native setter unchanged if passed.
        /// </summary>
        public enum OffsetCalibrationMode : int
        {
            Default = 1,
            PreRange = 2,
            PerZone = 3,
        }
        /// <summary>
        /// Same values as OutputMode.Nearest and OutputMode.Strongest, without All, so casting to
        /// OutputMode preserves the choice.
        /// </summary>
        public enum OutputModeSingleObj : int
        {
            Nearest = 1,
            Strongest = 2
        }
        /// <summary>
        /// RoiMode values are cast to uint for VL53L1_setRoiPreset, and RoiCustom is 4.
        /// RoiModePresetOnly reuses 0 to 3 and RoiModeMultiObj reuses 0 to 2, so casting between
        /// these three enums keeps the same preset number.
        /// </summary>
        public enum RoiMode : int
        {
            Roi2x2 = 0,
            Roi3x3 = 1,
            Roi4x4 = 2,
            Roi10x10 = 3,
            RoiCustom = 4
        }
        public enum RoiModePresetOnly : int
        {
            Roi2x2 = 0,
            Roi3x3 = 1,
            Roi4x4 = 2,
            Roi10x10 = 3
        }
        public enum RoiModeMultiObj : int
        {
            Roi2x2 = 0,
            Roi3x3 = 1,
            Roi4x4 = 2
        }

        /// <summary>
        /// setActiveSensor casts these to uint, so Left, Center and Right are sent as 0, 1 and 2.
        /// </summary>
        public enum VL53L1Device : int
        {
            Left = 0,
            Center = 1,
            Right = 2
        }
        /// <summary>
        /// These values match what init tests. A return of -2 from VL53L1_init maps to
        /// SensorNotDetected, and 0 leaves SensorDetected. -1 is assigned in init only on the path
        /// that then throws.
        /// </summary>
        public enum ConnectionStatus : int
        {
            SensorDetected = 0,
            SensorNotDetected = -2,
            NoRxMsgFromFw = -1
        }

        /// <summary>
        /// Values range from 0 to 4, so they fit in the byte-wide thresholdDetectionMode field of
        /// VL53L1_ThresholdParams after a cast.
        /// </summary>
        public enum ThresholdDetectionMode : int
        {
            NoFilter = 0,
            DistanceOnly = 1,
            SignalOnly = 2,
            DistAndRate = 3,
            DistThenRate = 4
        }
        /// <summary>
        /// Numbered 0 to 3, so every member fits in the byte-wide mode fields of
        /// VL53L1_ThresholdParams.
        /// </summary>
        public enum ThresholdMode : int
        {
            CrossedLow = 0,
            CrossedHigh = 1,
            CrossedLowHigh = 2,
            Inside = 3
        }

        /// <summary>
        /// Only NONE = 0 is named, matching the zero status that the wrappers treat as success.
        /// Nonzero codes have no member, but they can still be cast to this enum.
        /// </summary>
        public enum VL53L1_Error : int
        {
            NONE = 0
        }

   
        #endregion

        /// <summary>
        /// Each new instance replaces the static m_debugLog with the result of
        /// DebugLog.GetDebugLog(""), and gets its own error and receive buffers. The static lock is
        /// shared by all instances.
        /// </summary>
        public VL53L1_SERIAL_COMMS_DLL() 
        {
           m_debugLog = DebugLog.GetDebugLog("");
           // The initial capacities are 256 (cErrorStrLen) and 1024 (cRxStrLen). init passes
           // cRxStrLen as the buffer size and ReadVersionStr passes m_rxStr.Capacity, so the
           // receive builder needs at least that capacity for native writes to fit.
           m_errorStr = new System.Text.StringBuilder(cErrorStrLen);
           m_rxStr = new System.Text.StringBuilder(cRxStrLen);
        }

        #region Serial port and commands

        /// This function gets error message mapped to the given code.
        public string getErrorMsg(int error)     //note error is signed 
        {
            // Builds its result from the current text of this instance's m_errorStr buffer. That
            // text becomes the whole message of the exceptions thrown by startRanging,
            // ReadSettings, the calibration readers and writers and similar wrappers, before the
            // outer method-name prefix is added.
            var result = String.Empty;
           
            try
            {
              result = m_errorStr.ToString();
            }
            catch (Exception)
            {
                // Any failure in ToString is replaced by an exception carrying only the
                // Utility.methodName() text, so the original exception and its type are dropped.
                throw new Exception(Utility.methodName());    //through to method that called this.
            }

            return result;
        }

        // This function creates the serial port connection and thus initialises the Fw.
        public static int initSerialComms(string comPortStr, uint baudRate)
        {
            // Static, so it can run without an instance, but it writes through m_debugLog, which
            // only the constructor assigns. Create an instance before calling it.
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The \\.\ prefix opens the port through the Windows device namespace, which
                    // also accepts names from COM10 upward; for example, "COM12" becomes
                    // \\.\COM12. Pass only the bare port name, because a name that already carries
                    // the prefix would get it twice.
                    status = VL53L1_init_serial_comms(@"\\.\" + comPortStr, baudRate);
                    // A nonzero status is thrown as "RetVal:<status>" and caught just below. The
                    // caller then sees the Utility.methodName() text, " : " and "RetVal:3" for a
                    // status of 3.
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                // Every exception raised inside the try is rewrapped here: the RetVal one, and any
                // raised by the native call such as a missing DLL. The new message is the
                // method-name text plus the inner message; the inner exception object is not kept.
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function terminates serial comms.
        public static int commsTerminate()
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The status from VL53L1_fini_serial_comms is returned without a check, so a
                    // nonzero value reaches the caller as a return code rather than as an
                    // exception.
                    status = VL53L1_fini_serial_comms();
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function enables debug messages from Fw
        ///  - pass path and filename for log file, including the .log part.  
        ///  - Use "" for debug messages to be written to coms port. 
        public int enableDebug(string filename)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The filename goes to native code as given, including an empty string. A
                    // nonzero status produces a message ending in a colon, such as "RetVal:5:",
                    // which is then wrapped with the method name.
                    status = VL53L1_enableDebug(filename);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function disables debug messages from Fw
        public int disableDebug()
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Takes no arguments and shares the enableDebug pattern. A failure after debug
                    // output has started still throws, and the debug state then depends on the
                    // native side.
                    status = VL53L1_disableDebug();
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function enables piping of ranging data to a file.
        public int enableTrace(string filename)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The message appended to a failure names a trace file that is open in another
                    // application. enableSimulation and testBegin format their failures the same
                    // way for their own files.
                    status = VL53L1_enableTrace(filename);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:Please ensure trace file not open in other application.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function disables piping of ranging data to a file.
        public int disableTrace()
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Stops trace output with its own locked native call. Nothing in this class
                    // ties it to an earlier enableTrace, so the call order is the caller's
                    // responsibility.
                    status = VL53L1_disableTrace();
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        // This function enables the use of the bluetooth dongle.
        public int enableBlueTooth(bool enable)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Utility.bool2Int converts the bool, and the result is cast to uint because
                    // the native parameter is unsigned.
                    status = VL53L1_enableBlueTooth((uint)Utility.bool2Int(enable));
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function enables simulated ranging data, taken from pre recorded, trace log file.
        public int enableSimulation(string filename)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The file named here supplies recorded ranging data. While simulation is on,
                    // the measurement reads below still go through the same native read functions.
                    status = VL53L1_enableSimulation(filename);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:Please ensure simulation file not open in other application.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function disables simulated ranging data, taken from pre recorded, trace log file.
        public int disableSimulation()
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Ends simulation in a separate locked call; a nonzero status is reported as a
                    // RetVal exception.
                    status = VL53L1_disableSimulation();
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// - This function begins a unit test
        /// - All serial cominication and return values
        ///   are captured in a log file defined by filename.
        /// - No simulation mode.
        public int testBegin(string filename)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // testBegin, insertTestMsg and testEnd bracket one logged session: begin names
                    // the log file, the insert calls add text to it, and testEnd finishes it. Each
                    // is a separate locked native call, so calls from other threads can run
                    // between them.
                    status = VL53L1_testBegin(filename);
                    if (status != 0)
                        throw new Exception(string.Format("RetVal:{0}:Please ensure test file not open in other application.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// At the current point in a unit test an external message is logged to the logging file.
        public int insertTestMsg(string message)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The message string is passed straight to VL53L1_insertTestMsg without
                    // changes; an empty or null string goes through as is.
                    status = VL53L1_insertTestMsg(message);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function ends, and outputs, a unit test.
        public int testEnd()
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Finishes the session that testBegin opened. A nonzero status throws, so the
                    // caller sees a failure to write out the test as an exception.
                    status = VL53L1_testEnd();
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This returns a message consisting of the Fw version string.
        public ConnectionStatus init(ref string rxStr)
        {
            // The result starts as SensorDetected and changes only when the native status is -2.
            // bytesRead tells whether the native side wrote any text into m_rxStr.
            var status = 0;
            uint bytesRead = 0;
            int errNotAvailable = (int)ConnectionStatus.SensorNotDetected;
            ConnectionStatus result = ConnectionStatus.SensorDetected;
            
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                     // m_rxStr is this instance's 1024-capacity builder, and cRxStrLen is its
                     // size. The static lock stops any other wrapper from making a native call
                     // while the text is written.
                     status = VL53L1_init(m_rxStr, cRxStrLen, ref bytesRead);
                     // The received text is copied to rxStr before the status is checked. Because
                     // rxStr is a ref parameter, the caller's variable already holds the firmware
                     // text even when the method then throws. When bytesRead is 0, rxStr is left
                     // unchanged.
                     if (bytesRead != 0)
                         rxStr = m_rxStr.ToString();
                    // A status of -2 returns SensorNotDetected normally. Any other nonzero status
                    // ends in an exception rather than a return value.
                    if (status == errNotAvailable)
                         result = ConnectionStatus.SensorNotDetected;
                    else if (status != 0)
                    {
                       result = ConnectionStatus.NoRxMsgFromFw;
                        throw new Exception(String.Format("RetVal:{0}", status));
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return result;
        }

        #endregion
        #region API functions

        /// This function sets the ranging mode.
        public int setRangingMode(RangingMode mode)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The RangingMode value is marshalled as its int. setOutputMode,
                    // setDistanceMode, setOffsetCorrectionMode and setOffsetCalibrationMode follow
                    // the same pattern with their own enums.
                    status = VL53L1_setRangingMode(mode);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets the output mode.
        public int setOutputMode(OutputMode mode)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The OutputMode value goes out as an int: 0 for All, 1 for Nearest, 2 for
                    // Strongest.
                    status = VL53L1_setOutputMode(mode);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets the distance mode.
        public int setDistanceMode(DistanceMode mode)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The distance mode is sent as 1, 2 or 3 for Short, Medium and Long. Any other
                    // value cast into the enum is forwarded unchanged and left for native code to
                    // accept or reject.
                    status = VL53L1_setDistanceMode(mode);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;

        }

        /// This function sets the offset correction mode.
        public int setOffsetCorrectionMode(OffsetCorrectionMode mode)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The offset correction mode is sent as 0, 1 or 2. A native rejection becomes
                    // a RetVal exception.
                    status = VL53L1_setOffsetCorrectionMode(mode);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }
        /// This function sets the offset calibration mode.
        public int setOffsetCalibrationMode(OffsetCalibrationMode mode)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The calibration mode is sent as 1, 2 or 3. It is a separate setting from the
                    // offset correction mode above, with its own native call.
                    status = VL53L1_setOffsetCalibrationMode(mode);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }
  
        /// This function sets the active sensor - must be in sequence and started in the order defined by VL53L1Dev_t enum
        public int setActiveSensor(VL53L1Device value)
        {
            int status = 0;
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    status = VL53L1_setActiveSensor((uint)value);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets timing budget in milliseconds.
        public int setTimingBudget(uint timingBudget_ms)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The budget is passed unchanged in milliseconds. Any rejection by the native
                    // side comes back as a RetVal exception.
                    status = VL53L1_setTimingBudget(timingBudget_ms);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets Inter measurement period in milliseconds.
        public int setInterMeasPeriod(uint interMeasPeriod_ms)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The period is forwarded in milliseconds with no range check in this wrapper.
                    // A nonzero status throws like the other setters.
                    status = VL53L1_setInterMeasPeriod(interMeasPeriod_ms);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// Sets the wait in milliseconds to be issued after sending an i2c command.
        public int setWait(uint wait_ms)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // wait_ms is forwarded unchanged, zero included. The value is a setting for
                    // later I2C traffic handled by the native layer.
                    status = VL53L1_setWait(wait_ms);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets the ROI count.
        public int setRoiCount(uint roiCount)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The count is sent on its own; each ROI is then defined by setRoi with an id
                    // starting at 0. The limits exposed above are MaxRoi (100) and, in multi-zone
                    // mode, MaxMzRoi (15).
                    status = VL53L1_setRoiCount(roiCount);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function sets ROI preset.
        public int setRoiPreset(RoiMode roiMode)
        {
            var status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The RoiMode value is cast to uint. A value from RoiModePresetOnly or
                    // RoiModeMultiObj must first be cast to RoiMode, which keeps the same number.
                    status = VL53L1_setRoiPreset((uint)roiMode);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets an ROI configuration.
        ///   Index starts at 0.
        public int setRoi(VL53L1_ROI roi, uint id = 0)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {

                lock (m_locker)
                {
                    // roi is a by-value copy of the caller's struct. Passing it by ref gives
                    // native code its address, but any change made there stays in this copy. id
                    // defaults to 0, the first ROI.
                    status = VL53L1_setROI(ref roi, id);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function gets the currently defined ROI configuration.
        ///   Index starts at 0.
        public int getRoi(ref VL53L1_ROI roi, uint id)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The caller's ref is passed straight through, so the [In, Out] marshalling
                    // overwrites the caller's ROI with the edges stored for index id.
                    status = VL53L1_getROI(ref roi, id);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function starts ranging.
        public int startRanging()
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // On failure the message comes from getErrorMsg, not from the status number.
                    // Unlike the setters above, the numeric code therefore does not appear in the
                    // exception text.
                    status = VL53L1_startRanging();
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function stops ranging.
        public int stopRanging()
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Shares startRanging's error path: getErrorMsg text, then the method-name
                    // wrap.
                    status = VL53L1_stopRanging();
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function starts bar ranging.
        public int startBarRanging()
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Bar ranging has its own start and stop pair. Its results are read with
                    // ReadBarMeasurement into VL53L1_BarData, not through ReadMeasurement.
                    status = VL53L1_startBarRanging();
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function stops bar ranging.
        public int stopBarRanging()
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Stops bar ranging with the same error path as stopRanging.
                    status = VL53L1_stopBarRanging();
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
           
            return status;
        }

        /// This function gets ranging measurement results.
        public Utility.Status ReadMeasurement(ref VL53L1_RangeMeasurementData[] rangeMeasData, ref UInt32 charsRead)
        {
            int status = 0;
            // calSuccess receives a native output that stays local and is not returned. result
            // starts as Okay and can become Fail in only one case.
            uint calSuccess = 0;
            Utility.Status result = Utility.Status.Okay;
            
            m_debugLog.writeLine(Utility.methodName());
            try
            {

                lock (m_locker)
                {
                    // No length is passed, so the caller's array must be large enough for
                    // everything the native side writes. MaxObjects gives 400 records for all
                    // ROIs. The array is marshalled [In, Out], so the elements come back filled.
                    status = VL53L1_readMeasurement(rangeMeasData, ref charsRead, ref calSuccess);

                    if (status != 0)
                    {
                        // Fail is returned only when the status is nonzero and some characters
                        // were read. For example, status 4 with charsRead 0 returns Okay, status 4
                        // with charsRead 30 returns Fail, and status 0 returns Okay whatever
                        // charsRead holds.
                        if (charsRead != 0)
                            result = Utility.Status.Fail;
   
                        // The message is fetched but neither thrown nor returned, so the outcome
                        // is carried only by result.
                        String err = getErrorMsg(status);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Exceptions from the native call or from getErrorMsg are caught and dropped. The
            // method returns whatever result held at that point, which is Okay unless the Fail
            // case had already been reached.
            return result;
        }

        /// This function gets ranging measurement results in MZ mode.
        public int ReadMeasurementMZ(ref VL53L1_RangeMeasurementData[] rangeMeasData, ref UInt32 charsRead)
        {
            int status = 0;
            uint calSuccess = 0;
            uint roiCount = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // roiCount and calSuccess receive native outputs that are not passed back. The
                    // raw status is returned and no exception escapes, so callers must test the
                    // return value. MaxMzObjects (60) is the record count exposed for multi-zone
                    // mode.
                    status = VL53L1_readMeasurementMZ(rangeMeasData, ref charsRead, ref calSuccess, ref roiCount);

                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                    }
                }
            }
            catch (Exception)
            {
            }


            return status;
        }

        /// This function gets ranging measurement results in present board mode.
        public int ReadMeasurementPB(ref VL53L1_RangeMeasurementData[] rangeMeasData, ref UInt32 charsRead)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Unlike the other reads, this one passes the array's length as the size
                    // argument. A null array fails at Length inside the try, the exception is
                    // dropped, and the method returns 0.
                    status = VL53L1_readMeasurementPB(rangeMeasData, (uint)rangeMeasData.Length, ref charsRead);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                    }
                }
            }
            catch (Exception)
            {
            }

            return status;
        }

        /// This function gets bar measurement results.
        public int ReadBarMeasurement(ref VL53L1_BarData rangeMeasData)
        {
            uint charsRead = 0;
            int error = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // charsRead stays local. The native status is returned, and an exception
                    // thrown before the status was assigned leaves the return value at 0.
                    error = VL53L1_readBarMeasurement(ref rangeMeasData, ref charsRead);
                    if (error != 0)
                    {
                        String err = getErrorMsg(error);
                    }
                }
            }
            catch (Exception)
            {
            }

            return error;
        }

        /// This function gets the present settings.
        public int ReadSettings(ref VL53L1_Settings settings)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // ReadSettings, the version and device reads and the calibration readers and
                    // writers below all throw the getErrorMsg text on a nonzero status, wrapped
                    // with the method name.
                    status = VL53L1_getSettings(ref settings);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function reads Ref SPAD data.
        public int ReadRefSpadEnables(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // CalibrationData is the caller's struct passed by ref, so native marshalling
                    // reads and writes it in place. The reader and WriteRefSpadEnables use the
                    // same struct type, so a value read here can be passed back to the writer.
                    status = VL53L1_getRefSpadEnables(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function writes Ref SPAD data.
        public int WriteRefSpadEnables(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Sends the caller's whole CalibrationData by ref, including the embedded
                    // 6-byte and 32-byte arrays, so those arrays need their declared lengths for
                    // the layout to marshal.
                    status = VL53L1_setRefSpadEnables(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function reads Ret SPAD data.
        public int ReadRetSpadEnables(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // RET SPAD bytes travel in the 32-byte retSpadEnables array of the same struct
                    // that carries the REF SPAD bytes.
                    status = VL53L1_getRetSpadEnables(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function reads Cal offset data.
        public int ReadOffsetCalData(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Offset, Dmax and xTalk data all use the one VL53L1_CalibrationData type, so
                    // a single value can be passed through each read and then through each write.
                    status = VL53L1_getOffsetCalData(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function writes Cal offset data.
        public int WriteOffsetCalData(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The write is a native call by ref, so the caller's struct may also come back
                    // changed after a zero status.
                    status = VL53L1_setOffsetCalData(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function reads Cal Dmax data.
        public int ReadDmaxCalData(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Reads Dmax calibration into the caller's struct in place, with the same
                    // error path as the offset reader.
                    status = VL53L1_getDmaxCalData(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function writes Cal Dmax data.
        public int WriteDmaxCalData(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Writes Dmax calibration from the caller's struct. A nonzero status throws
                    // the getErrorMsg text.
                    status = VL53L1_setDmaxCalData(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }
        /// This function reads Cal xTalk data.
        public int ReadXTalkCalData(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The xTalk reader fills the caller's struct, including the 12-float shape bin
                    // array.
                    status = VL53L1_getXTalkCalData(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function writes Cal xTalk data.
        public int WriteXTalkCalData(ref VL53L1_CalibrationData CalibrationData)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Sends the caller's struct, with its 12 inline bins, to
                    // VL53L1_setXTalkCalData.
                    status = VL53L1_setXTalkCalData(ref CalibrationData);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }


        /// This function reads API version.
        public int ReadVersion(ref VL53L1_VersionInfo version)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {

                lock (m_locker)
                {
                    // VL53L1_VersionInfo is 8 bytes. It is passed by ref, so the caller's struct
                    // receives major, minor, sub and build.
                    status = VL53L1_getVersion(ref version);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function reads API version string.
        public int ReadVersionStr(ref String versionStr)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The size passed is the builder's current capacity, 1024 as created. The text
                    // is copied to versionStr only after a zero status, so on failure the caller's
                    // string is left unchanged.
                    status = VL53L1_getVersionStr(m_rxStr, (uint)m_rxStr.Capacity);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                    versionStr = m_rxStr.ToString();
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function gets the device Info.
        public int ReadDevice(ref VL53L1_DeviceInfo device)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // VL53L1_DeviceInfo is 10 bytes, with one pad byte after modelId. It is filled
                    // in place through the ref.
                    status = VL53L1_getDeviceInfo(ref device);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function enables / disables Vhv offset calibration.
        public int enableOffsetCal(bool enable)
        {
            int status = 0;
            int cal = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                // The bool becomes 1 or 0 by hand because the native parameter is an int.
                // enableXTalkCal, enableRefSpadManagementCal and enableSmudgeCorrection do the
                // same.
                if (enable == true)
                    cal = 1;

                lock (m_locker)
                {
                    status = VL53L1_enableOffsetCal(cal);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function enables / disables xTalk calibration.
        public int enableXTalkCal(bool enable)
        {
            int status = 0;
            int cal = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                if (enable == true)
                    cal = 1;

                lock (m_locker)
                {
                    status = VL53L1_enableXTalkCal(cal);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function enables REF spad management calibration.
        public int enableRefSpadManagementCal(bool enable)
        {
            int status = 0;
            int cal = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                if (enable == true)
                    cal = 1;

                lock (m_locker)
                {
                    status = VL53L1_enableRefSpadManagementCal(cal);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function enables smudge correction.
        public int enableSmudgeCorrection(bool enable)
        {
            int status = 0;
            int corr = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                if (enable == true)
                    corr = 1;

                lock (m_locker)
                {
                    status = VL53L1_enableSmudgeCorrection(corr);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets a tuning parameter.
        public int SetTuningParameter(int tuningID, int value)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // tuningID and value are forwarded unchanged. A rejected pair comes back as an
                    // exception carrying the getErrorMsg text.
                    status = VL53L1_setTuningParam(tuningID, value);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function gets the present tuning parameters
        public int ReadTuningParameters(ref VL53L1_TuningParameterArray tuningParamArray, uint paramsCount)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The whole 136-slot array is marshalled both ways by ref. paramsCount, such
                    // as TuningParamsCount (136) or TuningParamsLiteCount (57), is passed
                    // separately, and the array stays 1088 bytes either way.
                    status = VL53L1_getTuningParams(ref tuningParamArray, paramsCount);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
           
            return status;
        }

        /// This function performs range Offset calibration.
        public int performOffsetCal(uint calHeight_mm, uint calReflectance, ref int calStatus)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // calStatus is the caller's ref, so it receives the native calibration status
                    // even when the method then throws for a nonzero return. The two status values
                    // are kept separate.
                    status = VL53L1_performOffsetCal(calHeight_mm, calReflectance, ref calStatus);
                    if (status != 0)
                        throw new Exception(string.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function performs range Offset calibration.
        public int performOffsetCalX(uint calHeight_mm, ref int calStatus)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // This variant sends only the height, while performOffsetCal also sends a
                    // reflectance. Both report through calStatus and a RetVal exception in the
                    // same way.
                    status = VL53L1_performOffsetCalX(calHeight_mm, ref calStatus);
                    if (status != 0)
                        throw new Exception(string.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function performs xTalk calibration.
        public int performXTalkCal(ref int calStatus)
        {
            int status = 0;
            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Takes no height, unlike performXTalkCalX, which passes calHeight_mm. Both
                    // report through calStatus.
                    status = VL53L1_performXTalkCal(ref calStatus);
                    if (status != 0)
                        throw new Exception(string.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function performs xTalk calibration.
        public int performXTalkCalX(uint calHeight_mm, ref int calStatus)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    status = VL53L1_performXTalkCalX(calHeight_mm, ref calStatus);
                    if (status != 0)
                        throw new Exception(string.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function performs REF spad management calibration.
        public int performRefSpadCal(ref int calStatus)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Same reporting as the other perform calls: calStatus comes back through the
                    // ref, and a nonzero return throws as RetVal.
                    status = VL53L1_performRefSpadCal(ref calStatus);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}:.", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function set threshold params.
        public int SetThresholdParams(VL53L1_ThresholdParams thresholdParams)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // thresholdParams is a copy of the caller's value. Passing this copy by ref
                    // gives native code its 20-byte layout, and any change made there stays in the
                    // copy.
                    status = VL53L1_setThresholdParams(ref thresholdParams);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function sets Proximity Detect threshold params in milimeters.
        public int SetProxThresholdParams(uint thresholdDistanceLowInMm, uint thresholdDistanceHighInMm)  
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Sends only the low and high distances in millimetres. The modes and rate
                    // limits carried by VL53L1_ThresholdParams are not part of this call.
                    status = VL53L1_setProxThresholdParams(thresholdDistanceLowInMm, thresholdDistanceHighInMm);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }
        /// This function performs MZ Offset calibration.
        public int PerformMZOffsetCal(uint calHeight_mm, uint calReflectance, uint roiCount, ref int calStatus)
        {
            var retVal = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The native result is returned without a nonzero check, unlike the other
                    // perform calls, so callers must test retVal as well as calStatus. Only
                    // exceptions raised by the call itself are rethrown.
                    retVal = VL53L1_performMZOffsetCal(calHeight_mm, calReflectance, roiCount, ref calStatus);
                }
            }
            catch (System.Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return retVal;
        }

        /// This function gets MZ offset calibration data.
        public int ReadMZOffsetCalData(ref VL53L1_MZ_OffsetCalParams mzOffsetCalParams, VL53L1_SingleRoiOffsetCalData[] mzOffsetCalData)
        {
            var retVal = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The array's length is sent as the ROI count, so an array of MaxMzRoi (15)
                    // elements asks for up to 15 zones. The array is marked [Out], so its elements
                    // come back filled.
                    retVal = VL53L1_getMZOffsetCalData(ref mzOffsetCalParams, mzOffsetCalData, (uint)mzOffsetCalData.Length);
                    if (retVal != 0)
                    {
                        String err = getErrorMsg(retVal);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return retVal;
        }

        /// This function sets MZ offset calibration data.
        public int WriteMZOffsetCalData(ref VL53L1_MZ_OffsetCalParams mzOffsetCalParams, VL53L1_SingleRoiOffsetCalData[] mzOffsetCalData)
        {
            var retVal = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The array is marked [In] and its length is sent as the count, so the count
                    // comes from the array, not from mzOffsetCalParams.roiCount.
                    retVal = VL53L1_setMZOffsetCalData(ref mzOffsetCalParams, mzOffsetCalData, (uint)mzOffsetCalData.Length);
                    if (retVal != 0)
                    {
                        String err = getErrorMsg(retVal);
                        throw new Exception(err);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return retVal;
        }

        /// This function gets spad enables measurements results.
        public int ReadSpadEnablesMeasurement(ref VL53L1_SpadEnablesData spadEnablesData, ref UInt32 charsRead)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Errors are dropped as in the measurement reads. The two strings come back
                    // limited to 64 characters by the 65-unit inline buffers.
                    status = VL53L1_readSpadEnablesMeasurement(ref spadEnablesData, ref charsRead);
                    if (status != 0)
                    {
                        String err = getErrorMsg(status);
                    }
                }
            }
            catch (Exception)
            {
            }

            return status;
        }

        /// This function sets signal rate limit in megacounts per second.
        public int setSignalLimit(float signalLimit_mcps)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Converts megacounts to kilocounts for the native side: 0.25 Mcps becomes 250
                    // kcps, and 1.5 becomes 1500.
                    status = VL53L1_setSignalLimit(signalLimit_mcps * 1000.0f); //Internal kcps
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function sets sigma limit in millimeters.
        public int setSigmaLimit(uint sigmaLimit_mm)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Millimetres are passed unchanged, unlike setSignalLimit, which scales its
                    // argument.
                    status = VL53L1_setSigmaLimit(sigmaLimit_mm);
                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }
            return status;
        }

        /// This function enables sigma check.
        public int enableSigmaCheck(bool enable)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // The bool picks one of two separate native functions instead of being passed
                    // as a flag. The status of whichever function ran is then checked.
                    if (enable == true)
                        status = VL53L1_enableSigmaCheck();
                    else
                        status = VL53L1_disableSigmaCheck();

                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }

        /// This function enables signal rate check.
        public int enableSignalCheck(bool enable)
        {
            int status = 0;

            m_debugLog.writeLine(Utility.methodName());
            try
            {
                lock (m_locker)
                {
                    // Same enable and disable split as enableSigmaCheck, applied to the signal
                    // rate check.
                    if (enable == true)
                        status = VL53L1_enableSignalCheck();
                    else
                        status = VL53L1_disableSignalCheck();

                    if (status != 0)
                        throw new Exception(String.Format("RetVal:{0}", status));
                }
            }
            catch (Exception e)
            {
                throw new Exception(Utility.methodName() + " : " + e.Message);
            }

            return status;
        }
        #endregion
        #region Serial comms dll wrappers

        #region Serial comms DLL functions

        /// This function creates the serial port connection and thus initialises the Fw.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_init_serial_comms(String comPortStr, uint baudRate);

        /// This function terminates the serial port connection.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_fini_serial_comms();

        /// This function enables debug messages from Fw
        ///  - pass path and filename for debug file.  Use "" for debug messages to be printed to screen.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableDebug(String filename);

        /// This function disables debug messages from Fw
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_disableDebug();


        /// This function enables piping of ranging data to a file.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableTrace(String filename);

        /// This function disables piping of ranging data to a file.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_disableTrace();

        /// This function enables the use of the bluetooth dongle.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableBlueTooth(uint enable);


        /// This function enables simulated ranging data, taken from pre recorded, trace log file.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableSimulation(String filename);

        /// This function disables simulated ranging data, taken from pre recorded, trace log file.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_disableSimulation();

        /// This function begins a test.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_testBegin(String filename);

        /// This function inserts a test message in to the file created by test begin
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_insertTestMsg(String filename);

        /// This function ends a test.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_testEnd();


        /// This sets the Fw running and enables commuication with it.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_init([System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] System.Text.StringBuilder pRxStr, uint size, ref uint bytesRead);

        /// This function starts ranging.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_startRanging();

        /// This function stops ranging.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_stopRanging();

        /// This function starts bar ranging.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_startBarRanging();

        /// This function stops bar ranging.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_stopBarRanging();


        /// This function gets ranging measurement results.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_readMeasurement([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] VL53L1_RangeMeasurementData[] pRangeMeasData, ref uint charsRead, ref uint calSuccess);

        /// This function gets ranging measurement results in MZ mode.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_readMeasurementMZ([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] VL53L1_RangeMeasurementData[] pRangeMeasData, ref uint charsRead, ref uint calSuccess, ref uint roiCount);

        /// This function gets ranging measurement results in present board mode.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_readMeasurementPB([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] VL53L1_RangeMeasurementData[] pRangeMeasData, uint size, ref uint charsRead);

        /// This function gets bar measurement results in present board mode.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_readBarMeasurement(ref VL53L1_BarData pData, ref uint charsRead);

        /// This function sets an ROI configuration
        ///   index starts at 0.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setROI(ref VL53L1_ROI roi, uint id);

        /// This function sets the ROI count.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setRoiCount(uint roiCount);

        /// This function gets the current ROI configuration
        ///   index starts at 0.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getROI([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref VL53L1_ROI roi, uint id);

        /// This function selects ROI preset configuration
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setRoiPreset(uint roiMode);

        /// This function sets active sensor, from a VL53L1_Dev_t pool
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setActiveSensor(uint value);
     
        /// This function sets timing budget in milliseconds.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setTimingBudget(uint timingBudget_ms);

        /// This function sets Inter measurement period in milliseconds.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setInterMeasPeriod(uint interMeasPeriod_ms);

        /// This function sets the wait in milliseconds to be issued after sending an i2c command.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setWait(uint wait_ms);

        /// This function sets the ranging mode to use.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setRangingMode(RangingMode mode);

        /// This function sets the output mode to use..
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setOutputMode(OutputMode mode);

        /// This function sets the distance mode to use.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setDistanceMode(DistanceMode mode);

        /// This function sets offset correction mode. Only works for preset roi sizes 2x2 and 4x4.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setOffsetCorrectionMode(OffsetCorrectionMode mode);

        /// This function sets offset cal mode.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setOffsetCalibrationMode(OffsetCalibrationMode mode);  


        /// This function gets the presently defined settings.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getSettings(ref VL53L1_Settings pSettings);

        /// This function sends a flush buffer command to firmware - with no dev address byte are expected.  Use when firmware has stalled
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_flushBuffer();


        /// This function gets the API version info.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getVersion(ref VL53L1_VersionInfo pVersion);

        /// This function gets the API version string.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getVersionStr([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] System.Text.StringBuilder pVersionStr, uint size);


        /// This function gets the Serialized device information.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getDeviceInfo(ref VL53L1_DeviceInfo pDevice);

        /// This function enables voltage Offset calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableOffsetCal(int enable);

        /// This function enables xTalk calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableXTalkCal(int enable);

        /// This function performs Range Offset calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_performOffsetCal(uint calHeight, uint calReflectance, ref int calStatus);

        /// This function performs Range Offset calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_performOffsetCalX(uint calHeight, ref int calStatus);

        /// This function performs REF spad management calibration
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_performRefSpadCal(ref int calStatus);

        /// This function performs xTalk calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_performXTalkCal(ref int calStatus);

        /// This function performs xTalk calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_performXTalkCalX(uint calHeight, ref int calStatus);

        /// This function enables REF spad management calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableRefSpadManagementCal(int enable);

        /// This function enables smudge correction.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableSmudgeCorrection(int enable);

        /// This function sets tuning parameter.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setTuningParam(int tuningID, int value);

        /// This function gets the present tuning parameters
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getTuningParams(ref VL53L1_TuningParameterArray tuningParamArray, uint paramsCount);

        /// This function sets threshold configurations.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setThresholdParams(ref VL53L1_ThresholdParams pThreshParams);

        /// This function sets proximity detect threshold configurations.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setProxThresholdParams(uint thresholdDistanceLowInMm, uint thresholdDistanceHighInMm);

        /// This function gets REF SPAD data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getRefSpadEnables(ref VL53L1_CalibrationData pCalData);

         /// This function gets RET SPAD data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getRetSpadEnables(ref VL53L1_CalibrationData pCalData);

        /// This function gets offset Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getOffsetCalData(ref VL53L1_CalibrationData pCalData);

        /// This function gets xTalk Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getXTalkCalData(ref VL53L1_CalibrationData pCalData);

        /// This function sets REF SPAD data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setRefSpadEnables(ref VL53L1_CalibrationData pCalData);
        
        /// This function sets offset Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setOffsetCalData(ref VL53L1_CalibrationData pCalData);

        /// This function sets xTalk Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setXTalkCalData(ref VL53L1_CalibrationData pCalData);


        /// This function gets Dmax Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getDmaxCalData(ref VL53L1_CalibrationData pCalData);

        /// This function sets Dmax Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setDmaxCalData(ref VL53L1_CalibrationData pCalData);


        /// This function performs MZ offset calibration.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_performMZOffsetCal(uint calHeight, uint calReflectance, uint roiCount, ref int calStatus);

        /// This function gets Multi ZoneOffset Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_getMZOffsetCalData(ref VL53L1_MZ_OffsetCalParams pMZOffsetCalParams, [System.Runtime.InteropServices.Out] VL53L1_SingleRoiOffsetCalData[] mzOffsetCaldata, uint roiCount);

        /// This function sets Multi ZoneOffset Cal data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setMZOffsetCalData(ref VL53L1_MZ_OffsetCalParams pMZOffsetCalParams, [System.Runtime.InteropServices.In] VL53L1_SingleRoiOffsetCalData[] mzOffsetCaldata, uint roiCount);


        /// This function gets REF & RET SPAD enables data.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_readSpadEnablesMeasurement(ref VL53L1_SpadEnablesData pSpadEnablesData, ref uint charsRead);

        /// This function sets sigma limit in millimeters.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setSigmaLimit(uint sigmaLimitMm);

        /// This function sets signal limit in kcps (internal unit).
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_setSignalLimit(float signalLimitKcps);

        /// This function enables sigma check.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableSigmaCheck();

        /// This function disables sigma check.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_disableSigmaCheck();

        /// This function enables signal rate check.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_enableSignalCheck();

        /// This function disables signal rate check.
        [System.Runtime.InteropServices.DllImport("vl53l1_SerialComms.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int VL53L1_disableSignalCheck();

    #endregion

    #endregion

    #endregion
    
    //*******************
    //
    // Private Members
    //
    //*******************
    #region
    
    private static object m_locker = new object();

    /// <summary>
    /// Source of getErrorMsg's result. It is created with capacity cErrorStrLen and held per
    /// instance.
    /// </summary>
    private System.Text.StringBuilder m_errorStr;
    /// <summary>
    /// Receive buffer shared by init and ReadVersionStr. Both write it and copy it out while
    /// holding the static lock.
    /// </summary>
    private System.Text.StringBuilder m_rxStr;
    /// <summary>
    /// Four objects per ROI in both standard and multi-zone modes. MaxObjects and MaxMzObjects
    /// multiply these by cMaxRoi and cMaxMzRoi.
    /// </summary>
    private const UInt32 cMaxObjectsPerRoi = 4;
    private const uint cMaxObjectsPerMzRoi = 4;
    /// <summary>
    /// SizeConst of xTalkShapeBinData, so changing it changes the marshalled size of
    /// VL53L1_CalibrationData.
    /// </summary>
    private const int cMaxXTalkCalBins = 12;
    /// <summary>
    /// Sizes of the REF and RET SPAD byte arrays inside VL53L1_CalibrationData, 38 bytes together.
    /// </summary>
    private const int cRefSpadEnablesBytes = 6;
    private const int cRetSpadEnablesBytes = 32;
    /// <summary>
    /// Inclusive key range whose span, 32903 − 32768 + 1 = 136, equals cNumTuningParams.
    /// </summary>
    private const int cTuningParamKeyMin = 32768;
    private const int cTuningParamKeyMax = 32903;
    /// <summary>
    /// Fixed slot count of VL53L1_TuningParameterArray, and the value returned by
    /// TuningParamsCount.
    /// </summary>
    private const int cNumTuningParams = 136;
    /// <summary>
    /// The smaller parameter count exposed through TuningParamsLiteCount.
    /// </summary>
    private const int cNumTuningParamsLite = 57;
    /// <summary>
    /// ROI limit behind MaxRoi and MaxObjects; cMaxMzRoi plays the same role in multi-zone mode.
    /// </summary>
    private const uint cMaxRoi = 100;
    private const uint cMaxMzRoi = 15;
    private const uint cRetValOk = 0;

    /// <summary>
    /// Initial capacity of the error builder. cRxStrLen below is both the receive builder's
    /// capacity and the size passed to VL53L1_init.
    /// </summary>
    private const int cErrorStrLen = 256;
    private const int cVersionStrLen = 128;
    private const int cRxStrLen = 1024;

    /// <summary>
    /// Static but assigned in the constructor, so the static wrappers depend on an instance having
    /// been created. Each new instance reassigns it.
    /// </summary>
    private static DebugLog m_debugLog;

    #endregion

    }    // endclass
} // namespace API
