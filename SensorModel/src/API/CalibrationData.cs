/*
 * Holds one sensor's calibration results and moves them between the comms calibration structs,
 * INI-style files on disk and a shared observable list of loaded files. These results are ref SPAD
 * enables, offsets, xtalk plane and shape values, and per-ROI multi-zone offsets. The set*Data
 * methods take results from a calibration run and derive each calibrated flag from its status,
 * while getData and the SPAD helpers hand data back out, including 32-byte enable layouts built on
 * request from the six stored bytes. save and saveMz write a timestamped file, then copy it to a
 * fixed per-mode, per-device name and keep the previous copy as .bak; load and loadMz read those
 * fixed names back into the fields. Static lookup tables, filled by the first default-constructed
 * instance, map mode and device to paths and record which files were found, so that the first
 * successful load of each flagged file raises CalDataCheckRequired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using System.IO;
using System.Windows.Input;
using System.Collections.ObjectModel;



namespace API
{
    using VL53L1_SingleRoiOffsetCalData = VL53L1_SERIAL_COMMS_DLL.VL53L1_SingleRoiOffsetCalData;

    /// <summary>
    /// Instance fields hold one calibration set at a time. The lookup tables and m_calFileInfo are
    /// static and shared by every instance, so a loadFileInfo call on any instance replaces the
    /// list that every instance returns through CalFileInfo.
    /// </summary>
    public class CalibrationData
    {
        /// <summary>
        /// Capacity of the xtalk shape bin array. resetXTalkCalData also uses it as the default
        /// buffer size and bin count.
        /// </summary>
        private const uint cMaxXTalkCalBins = 12;
        /// <summary>
        /// Length in bytes of the stored ref SPAD enables, and the value of
        /// SpadEnablesByteCount.Short.
        /// </summary>
        private const uint cRefSpadEnables = 6;
        /// <summary>
        /// Length of the return enables, and the size of the 32-byte layouts built by
        /// getFullRefSpadArray and getActiveRefSpadArray.
        /// </summary>
        private const uint cRetSpadEnables = 32;
        private const uint cBaseHex = 16;
        /// <summary>
        /// Bit count used by ParseRemainingActiveSpads to pad one byte's binary string and to walk
        /// its bits.
        /// </summary>
        private const uint cBitsPerByte = 8;
        /// <summary>
        /// Raised to each bit index in ParseRemainingActiveSpads to give the value of a kept bit.
        /// </summary>
        private const uint cBase2 = 2;
        /// <summary>
        /// Two hex digits per byte; the SPAD counting loops look up one digit per pass.
        /// </summary>
        private const uint cHexCharPerByte = 2;

        /// <summary>
        /// Written by setOffsetData and loadFile. Zeroed by both resetOffsetCalData and
        /// resetMzOffsetCalData, but not by resetRefSpadCalData.
        /// </summary>
        private int m_innerOffset;
        /// <summary>
        /// Zeroed by resetRefSpadCalData as well as by both offset resets, so clearing only the ref
        /// SPAD data also clears this value.
        /// </summary>
        private int m_outerOffset;
        /// <summary>
        /// These seven values share the OFFSET file section with the two offsets, and setOffsetData
        /// fills them. resetRefSpadCalData zeroes them, and resetOffsetCalData leaves them as they
        /// are.
        /// </summary>
        private float m_refPeakSignalCountRate_mcps;
        private float m_refActualEffectiveSpads;
        private float m_refDistance_mm;
        private float m_refReflectancePercent;
        private float m_coverglassTransmission;
        private float m_histoGainFactor;
        private float m_stdRangingGainFactor;

        /// <summary>
        /// Target number of enabled ref SPADs. getActiveRefSpadArray trims the stored enables to
        /// this many set bits.
        /// </summary>
        private int m_refSpadEnableCount;
        /// <summary>
        /// Must stay in 0 to 3. getActiveRefSpadArray indexes m_refSpadLocationsArray with it, and
        /// getFullRefSpadArray places bytes only for 1, 2 and 3.
        /// </summary>
        private int m_refSpadLocation;

        /// <summary>
        /// Xtalk plane values. They are written to and read from the XTALK section of both
        /// single-zone and multi-zone files.
        /// </summary>
        private float m_xtalkPlaneOffset_kcps;
        private float m_xtalkXPlaneGradient_kcps;
        private float m_xtalkYPlaneGradient_kcps;

        /// <summary>
        /// Xtalk shape scalars. Each is copied one to one with the comms struct in setXTalkData and
        /// getData, and with both file formats.
        /// </summary>
        private uint m_xTalkShapeZoneId;
        private uint m_xTalkShapeTimeStamp;
        private uint m_xTalkShapeFirstBin;
        /// <summary>
        /// Defaults to 12 after resetXTalkCalData instead of zero. Loads and setXTalkData replace
        /// it with whatever the source holds, without comparing it to the bin array length.
        /// </summary>
        private uint m_xTalkShapeBufferSize;
        private uint m_xTalkShapeNumberOfBins;
        private float m_xTalkShapePhaseCalResultRefPhase;
        private uint m_xTalkShapePhaseCalResultVcselStart;
        private uint m_xTalkShapeCalConfigVcselStart;
        private float m_xTalkShapeVcselWidth;
        private float m_xTalkShapeFastOscFrequency;
        private float m_xTalkShapeZeroDistancePhase;

        /// <summary>
        /// Static map from ranging mode and device to the fixed file title. The device key also
        /// picks the subfolder through m_calFolderLUT.
        /// </summary>
        private static TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RangingMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, string> m_calFileTitleLUT;
        /// <summary>
        /// Counterpart of m_calFileTitleLUT for multi-zone offset files, keyed by ROI mode instead
        /// of ranging mode.
        /// </summary>
        private static TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RoiMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, string> m_mzCalFileTitleLUT;
        /// <summary>
        /// checkExistingCalFiles sets an entry true when its fixed-name file exists. The first
        /// successful load with newCalDataCheck set it back to false and raises
        /// m_calDataCheckRequired.
        /// </summary>
        private static TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RangingMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, bool> m_newCalFileAckLUT;
        /// <summary>
        /// Multi-zone counterpart of m_newCalFileAckLUT. It is read and cleared by loadMz.
        /// </summary>
        private static TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RoiMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, bool> m_mzNewCalFileAckLUT;
        /// <summary>
        /// One subfolder per device. Each name ends in a backslash so the file title can be
        /// appended directly, and the names match the folders getCalFileName creates.
        /// </summary>
        private static Dictionary<VL53L1_SERIAL_COMMS_DLL.VL53L1Device, string> m_calFolderLUT;

        /// <summary>
        /// Static and shared. loadFileInfo assigns a new collection here, and deleteMarkedFiles
        /// reads the Delete flag of each entry.
        /// </summary>
        private static ObservableCollection<CalDataFile> m_calFileInfo = new ObservableCollection<CalDataFile>();

        /// <summary>
        /// Number of set bits in each hex nibble value 0x0 to 0xF. It is indexed by a single hex
        /// digit, so only indexes 0 to 15 are valid.
        /// </summary>
        private byte[] m_hexToEnablesCountArray = new byte[]
        {   0, //0x00
            1, //0x01
            1, //0x02
            2, //0x03
            1, //0x04
            2, //0x05
            2, //0x06
            3, //0x07
            1, //0x08
            2, //0x09
            2, //0x0A
            3, //0x0B
            2, //0x0C
            3, //0x0D
            3, //0x0E
            4  //0x0F
        };

        /// <summary>
        /// Byte offset in the 32-byte full array where the six reference enable bytes are placed,
        /// indexed by m_refSpadLocation (0 to 3).
        /// </summary>
        public int[] m_refSpadLocationsArray = new int[]
        {   0,  //NONE
            18, //FULL_ARRAY_SHIFT
            24, //FULL_ARRAY
            2   //FULL_ARRAY_SE
        };

        /// <summary>
        /// Created with 12 entries. setXTalkShapeBinData refuses any other length, but the file
        /// loaders pass this field by ref to IniFile, so after a load its length is whatever
        /// IniFile leaves.
        /// </summary>
        private float[] m_xTalkShapeBinData = new float[cMaxXTalkCalBins];

        /// <summary>
        /// The six stored ref SPAD enable bytes. Every 32-byte layout is derived from these on
        /// request and is not stored.
        /// </summary>
        private byte[] m_refSpadEnables = new byte[cRefSpadEnables];
        /// <summary>
        /// setRetSpadEnables replaces this by reference. After that call it is the same array
        /// object as the struct's retSpadEnables, so writes on either side are seen by both.
        /// </summary>
        private byte[] m_retSpadEnables = new byte[cRetSpadEnables];

        /// <summary>
        /// Flat per-ROI range offsets, one per ROI. This array starts with MaxRoi entries while
        /// m_roiCount starts at zero; the two agree only after setMzOffsetData or loadMzFile.
        /// </summary>
        private float[] m_mzOffsetCalData = new float[VL53L1_SERIAL_COMMS_DLL.MaxRoi];
        /// <summary>
        /// Set only by setMzOffsetData and loadMzFile. getMzOffsetData copies exactly this many
        /// records.
        /// </summary>
        private uint m_roiCount = 0;

        /// <summary>
        /// A status of -1 means the calibration has not run since the last reset.
        /// </summary>
        private int m_xtalkCalStatus = -1;
        /// <summary>
        /// Each status is compared with the NONE error value to set its matching calibrated flag,
        /// but only inside the set*Data methods.
        /// </summary>
        private int m_offsetCalStatus = -1;
        private int m_mzOffsetCalStatus = -1;
        private int m_refSpadsCalStatus = -1;

        /// <summary>
        /// When set through the set*Data methods, these flags mirror status == NONE. Loads read
        /// them straight from the file, and the public setters change them on their own, so a flag
        /// and its status can disagree.
        /// </summary>
        private bool m_refSpadsCalibrated = false;
        private bool m_offsetCalibrated = false;
        private bool m_mzOffsetCalibrated = false;
        private bool m_xtalkCalibrated = false;

        /// <summary>
        /// Read from DEVICE_ID by both loaders and passed into FileLoadInfo. save and saveMz write
        /// their deviceId argument and not this field.
        /// </summary>
        private string m_deviceIdStr = "";

        /// <summary>
        /// Full per-ROI records. m_mzOffsetCalData holds their rangeOffset values in the same
        /// order.
        /// </summary>
        VL53L1_SingleRoiOffsetCalData[] m_mzOffsetCalFullData = new VL53L1_SingleRoiOffsetCalData[VL53L1_SERIAL_COMMS_DLL.MaxRoi];

        /// <summary>
        /// Overwritten by the loaders from the file's RANGING_MODE. save takes its mode as an
        /// argument and never reads this field.
        /// </summary>
        VL53L1_SERIAL_COMMS_DLL.RangingMode m_rangingMode = VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging;
        VL53L1_SERIAL_COMMS_DLL.VL53L1Device m_sensor = VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center;
        /// <summary>
        /// Read only from multi-zone files; loadFile leaves it unchanged.
        /// </summary>
        VL53L1_SERIAL_COMMS_DLL.RoiMode m_roiMode = VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2;

        /// <summary>
        /// Describes the file loaded most recently. reset replaces it with an empty FileLoadInfo,
        /// and load or loadMz replace it after each read that finds the file.
        /// </summary>
        FileLoadInfo m_fileLoadInfo = new FileLoadInfo();

        /// <summary>
        /// Filled from the four-value ROI array by loadFile and passed into FileLoadInfo.
        /// loadMzFile leaves it unchanged.
        /// </summary>
        VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI m_roi = new VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI(0, 0, 0, 0);

        /// <summary>
        /// load or loadMz raise this when a file flagged in the ack tables loads; only the
        /// CalDataCheckRequired setter lowers it again.
        /// </summary>
        private bool m_calDataCheckRequired = false;

        /// <summary>
        /// Section and key names make up the file format shared by save and loadFile, and by
        /// saveMzData and loadMzFile. Renaming any of them stops files already on disk from being
        /// read back.
        /// </summary>
        string cGeneralSectionStr = "GENERAL_INFO";
        string cRefSpadSectionStr = "REF_SPADS";
        string cOffsetSectionStr = "OFFSET";
        string cXTalkSectionStr = "XTALK";

        string cDeviceIdStr = "DEVICE_ID";
        string cRangingMode =  "RANGING_MODE";
        /// <summary>
        /// Written and read only by the multi-zone file methods.
        /// </summary>
        string cRoiModeStr = "ROI_MODE";
        /// <summary>
        /// Only single-zone files carry this key; loadMzFile does not read it.
        /// </summary>
        string cRoiStr = "ROI";
        string cVl53l1Device = "VL53L1_DEVICE";

        string cRefSpadsCalibratedStr = "REF_SPADS_CALIBRATED";
        string cRefSpadsCalStatusStr = "REF_SPADS_CAL_STATUS";

        /// <summary>
        /// In multi-zone files this same key holds m_mzOffsetCalibrated, and OFFSET_CAL_STATUS
        /// holds m_mzOffsetCalStatus.
        /// </summary>
        string cOffsetCalibratedStr = "OFFSET_CALIBRATED";
        string cOffsetCalStatusStr = "OFFSET_CAL_STATUS";

        string cXTalkCalibratedStr = "XTALK_CALIBRATED";
        string cXTalkCalStatusStr = "XTALK_CAL_STATUS";

        string cInnerOffsetStr = "INNER_OFFSET";
        string cOuterOffsetStr = "OUTER_OFFSET";
        string cRefPeakSignalCountRateStr = "REF_PEAK_SIGNAL_RATE";
        string cRefActualEffectiveSpadsStr = "REF_ACTUAL_EFF_SPADS";
        string cRefDistanceStr = "REF_DISTANCE";
        string cRefReflectancePercentStr = "REF_REFLECTANCE";
        string cCoverglassTransmissionStr = "COVERGLASS_TRANSMISSION";
        string cHistoGainFactorStr = "HISTO_GAIN_FACTOR";
        string cStdRangingGainFactorStr = "STD_RANGING_GAIN_FACTOR";

        /// <summary>
        /// Each MZ_ key below holds one array entry per ROI, all in ROI index order, and the count
        /// key tells the loader how many to expect.
        /// </summary>
        string cMzOffsetRoiCountStr = "MZ_OFFSETS_ROI_COUNT";
        string cMzOffsetStr = "MZ_OFFSETS";
        string cMzOffsetEffSpadsStr = "MZ_OFFSET_EFF_SPADS";
        string cMzOffsetMedPhaseStr = "MZ_OFFSET_MED_PHASE";
        string cMzOffsetMedRangeStr = "MZ_OFFSET_MED_RANGE";
        string cMzOffsetSamplesStr = "MZ_OFFSET_SAMPLES";
        string cMzOffsetPeakRateStr = "MZ_OFFSET_PEAK_RATE";
        string cMzOffsetSigmaStr = "MZ_OFFSET_SIGMA";

        /// <summary>
        /// The enables are written with WriteDataArrayHex and read with ReadDataArrayHex, so both
        /// ends must keep using the hex variants.
        /// </summary>
        string cRefSpadEnableCountStr = "REF_SPAD_ENABLE_COUNT";
        string cRefSpadLocationStr = "REF_SPAD_LOCATION";
        string cRefSpadDataStr = "REF_SPAD_ENABLES";

        string cXTalkPlaneOffsetStr = "XTALK_PLANEOFFSET_KCPS";
        string cXTalkXPlaneGradientStr = "XTALK_XPLANE_GRADIENT_KCPS";
        string cXTalkYPlaneGradientStr = "XTALK_YPLANE_GRADIENT_KCPS";
        string cXTalkShapeZoneIdStr = "XTALK_SHAPE_ZONE_ID";
        string cXTalkShapeTimeStampStr = "XTALK_SHAPE_TIMESTAMP";
        string cXTalkShapeFirstBinStr = "XTALK_SHAPE_FIRST_BIN";
        string cXTalkShapeBufferSizeStr = "XTALK_SHAPE_BUFFER_SIZE";
        string cXTalkShapeNumberOfBinsStr = "XTALK_SHAPE_NUMBER_OF_BINS";
        string cXTalkShapePhaseCalResultRefPhaseStr = "XTALK_SHAPE_PHASE_CAL_RESULT_REF_PHASE";
        string cXTalkShapePhaseCalResultVcselStartStr = "XTALK_SHAPE_PHASE_CAL_RESULT_VCSEL_START";
        string cXTalkShapeCalConfigVcselStartStr = "XTALK_SHAPE_CAL_CONFIG_VCSEL_START";
        string cXTalkShapeVcselWidthStr = "XTALK_SHAPE_VCSEL_WIDTH";
        string cXTalkShapeFastOscFrequencyStr = "XTALK_SHAPE_FASTOSC_FREQUENCY";
        string cXTalkShapeZeroDistancePhaseStr = "XTALK_SHAPE_ZERO_DISTANCE_PHASE";
        /// <summary>
        /// The whole bin array is written as one plain array, whatever XTALK_SHAPE_NUMBER_OF_BINS
        /// says.
        /// </summary>
        string cXTalkShapeShapeBinDataStr = "XTALK_SHAPE_BIN_DATA";

        //*************************************
        public enum SpadEnablesByteCount : int
        {
            /// <summary>
            /// The values equal the byte lengths of the two layouts, 6 and 32, so casting a member
            /// to int gives its array size.
            /// </summary>
            Short = (int) cRefSpadEnables,
            Full = (int)cRetSpadEnables
        }
        //*************************************
        public CalibrationData()
        {
            // The lookup tables are static and filled only by the first instance created through
            // this constructor; later instances reuse them. The file-title tables and the ack
            // tables must keep the same key sets, because checkExistingCalFiles writes ack entries
            // for every title key.
            if (m_calFileTitleLUT == null)
            {
                // Six ranging modes times three devices gives 18 titles. Each title names both its
                // mode and its device, so no two entries share a path.
                m_calFileTitleLUT = new TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RangingMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, string>();

                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterRanging.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftRanging.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightRanging.txt");

                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterAutonomous.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftAutonomous.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightAutonomous.txt");

                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterLowPowerAutonomous.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftLowPowerAutonomous.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightLowPowerAutonomous.txt");

                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterMultiZone.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftMultiZone.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightMultiZone.txt");

                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterProximity.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftProximity.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightProximity.txt");

                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterLiteRanging.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftLiteRanging.txt");
                m_calFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightLiteRanging.txt");
     
            }

            if (m_mzCalFileTitleLUT == null)
            {
                // Four ROI modes times three devices gives 12 titles. None of them equals a
                // single-zone title, so both kinds of file can sit in the same device folder.
                m_mzCalFileTitleLUT = new TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RoiMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, string>();

                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterMultiZone2X2.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftMultiZone2X2.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightMultiZone2X2.txt");

                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterMultiZone3X3.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftMultiZone3X3.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightMultiZone3X3.txt");

                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterMultiZone4X4.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftMultiZone4X4.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightMultiZone4X4.txt");

                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, "CalDataCenterMultiZone10X10.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, "CalDataLeftMultiZone10X10.txt");
                m_mzCalFileTitleLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, "CalDataRightMultiZone10X10.txt");

            }

            if (m_newCalFileAckLUT == null)
            {
                // Every ack starts false; only checkExistingCalFiles sets entries true.
                m_newCalFileAckLUT = new TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RangingMode,VL53L1_SERIAL_COMMS_DLL.VL53L1Device,bool>();

                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Autonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LowPowerAutonomous, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_newCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RangingMode.LiteRanging, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);
            }

            if (m_mzNewCalFileAckLUT == null)
            {
                // The keys mirror m_mzCalFileTitleLUT, because checkExistingCalFiles writes an ack
                // for each of its titles.
                m_mzNewCalFileAckLUT = new TwoKeyDictionary<VL53L1_SERIAL_COMMS_DLL.RoiMode, VL53L1_SERIAL_COMMS_DLL.VL53L1Device, bool>();

                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left, false);
                m_mzNewCalFileAckLUT.Add(VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10, VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right, false);

            }

            if (m_calFolderLUT == null)
            {
                // Entries are set with the indexer, so assigning a key a second time overwrites
                // its value instead of throwing.
                m_calFolderLUT = new Dictionary<VL53L1_SERIAL_COMMS_DLL.VL53L1Device, string>();

                m_calFolderLUT[VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Left] = "LeftDevice\\";
                m_calFolderLUT[VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Center] = "CenterDevice\\";
                m_calFolderLUT[VL53L1_SERIAL_COMMS_DLL.VL53L1Device.Right] = "RightDevice\\";
            }

            // reset runs before the files are scanned, but loadFileInfo then loads each existing
            // file into this instance. The fields end up holding the last file loaded, not zeros.
            reset();

            // Exceptions are swallowed so that a missing or unreadable calibration folder does not
            // stop construction.
            try
            {
                // Check if new calibration data file has been saved since last time
                checkExistingCalFiles();
                // loadFileInfo runs only if checkExistingCalFiles did not throw. If either one
                // throws, the catch below leaves m_calFileInfo as it stood before.
                loadFileInfo();
            }
            catch (Exception ex)
            {
            }
        }
        //*************************************
        public CalibrationData(CalibrationData calData)
        {
            // Copies every instance value except m_fileLoadInfo and m_calDataCheckRequired, which
            // keep their initial values. The static tables are not filled here, so path-based
            // methods on the copy rely on an earlier default-constructed instance having filled
            // them.
            m_innerOffset = calData.InnerOffset;
            m_outerOffset = calData.OuterOffset;
            m_refPeakSignalCountRate_mcps = calData.RefPeakSignalCountRate;
            m_refActualEffectiveSpads = calData.RefActualEffectiveSpads;
            m_refDistance_mm = calData.RefDistance;
            m_refReflectancePercent = calData.RefReflectancePercent;
            m_coverglassTransmission = calData.CoverglassTransmission;
            m_histoGainFactor = calData.HistoGainFactor;
            m_stdRangingGainFactor = calData.StdRangingGainFactor;
            m_refSpadEnableCount = calData.RefSpadEnableCount;
            m_refSpadLocation = calData.RefSpadLocation;
            m_xtalkPlaneOffset_kcps = calData.XTalkPlaneOffset_kcps;
            m_xtalkXPlaneGradient_kcps = calData.XTalkXPlaneGradient_kcps;
            m_xtalkYPlaneGradient_kcps = calData.XTalkYPlaneGradient_kcps;
            m_xTalkShapeZoneId = calData.XTalkShapeZoneId;
            m_xTalkShapeTimeStamp = calData.XTalkShapeTimeStamp;
            m_xTalkShapeFirstBin = calData.XTalkShapeFirstBin;
            m_xTalkShapeBufferSize = calData.XTalkShapeBufferSize;
            m_xTalkShapeNumberOfBins = calData.XTalkShapeNumberOfBins;
            m_xTalkShapePhaseCalResultRefPhase = calData.XTalkShapePhaseCalResultRefPhase;
            m_xTalkShapePhaseCalResultVcselStart = calData.XTalkShapePhaseCalResultVcselStart;
            m_xTalkShapeCalConfigVcselStart = calData.XTalkShapeCalConfigVcselStart;
            m_xTalkShapeVcselWidth = calData.XTalkShapeVcselWidth;
            m_xTalkShapeFastOscFrequency = calData.XTalkShapeFastOscFrequency;
            m_xTalkShapeZeroDistancePhase = calData.XTalkShapeZeroDistancePhase;

            // Array.Copy writes into this instance's own arrays, so later changes to the source's
            // arrays are not seen here. The sources must hold at least 12, 6 and 32 entries.
            Array.Copy(calData.XTalkShapeBinData, m_xTalkShapeBinData, m_xTalkShapeBinData.Length);
            Array.Copy(calData.RefSpadEnables, m_refSpadEnables, m_refSpadEnables.Length);
            Array.Copy(calData.RetSpadEnables, m_retSpadEnables, m_retSpadEnables.Length);
            
            // Clone gives new array objects with the source's current lengths, so these arrays can
            // differ from MaxRoi entries. Replacing an element array on one instance does not
            // affect the other.
            m_mzOffsetCalData = (float[])calData.MzOffsetData.Clone();
            m_mzOffsetCalFullData = (VL53L1_SingleRoiOffsetCalData[])calData.m_mzOffsetCalFullData.Clone();

            m_rangingMode = calData.RangingMode;

            m_sensor = calData.Sensor;
            m_roiMode = calData.RoiMode;

            m_roi = calData.Roi;

            m_deviceIdStr = calData.DeviceIdStr;

            m_roiCount = calData.RoiCount;
            m_xtalkCalStatus = calData.XTalkCalStatus;
            m_offsetCalStatus = calData.OffsetCalStatus;
            m_mzOffsetCalStatus = calData.MzOffsetCalStatus;
            m_refSpadsCalStatus = calData.RefSpadsCalStatus;

            m_refSpadsCalibrated = calData.RefSpadsCalibrated;
            m_offsetCalibrated = calData.OffsetCalibrated;
            m_mzOffsetCalibrated = calData.MzOffsetCalibrated;
            m_xtalkCalibrated = calData.XTalkCalibrated;
        }
        //*************************************
        // comparing names of cal data files to check if there are new ones saved since last time
        public void checkExistingCalFiles()
        {
            // Paths are built as root + device folder + title. For example, the Ranging entry for
            // the Left device gives root + LeftDevice\CalDataLeftRanging.txt.
            string baseFolderPath = Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\Calibration\\");
            string calFilePath;

            // Enumerating the table gives entries whose Key holds the mode as Item1 and the device
            // as Item2, with the title as Value. Flags are only ever set to true here, never
            // cleared, so a file removed after the scan keeps its ack true.
            foreach (var key in m_calFileTitleLUT)
            {
                calFilePath = baseFolderPath + m_calFolderLUT[key.Key.Item2] + key.Value;
                if (System.IO.File.Exists(calFilePath))
                {
                    // flag that there is a cal file for this mode and device
                    m_newCalFileAckLUT[key.Key] = true;
                }
            }

            foreach (var key in m_mzCalFileTitleLUT)
            {
                calFilePath = baseFolderPath + m_calFolderLUT[key.Key.Item2] + key.Value;
                if (System.IO.File.Exists(calFilePath))
                {
                    // flag that there is a cal file for this ROI mode and device
                    m_mzNewCalFileAckLUT[key.Key] = true;
                }
            }
        }
        //*************************************
        public void deleteMarkedFiles()
        {
            // Marked files are renamed to .bak, not removed, and their entries stay in
            // m_calFileInfo. loadFileInfo rebuilds the list from the files that remain.
            foreach (var calLogFile in m_calFileInfo)
            {
                if (calLogFile.Delete)
                {
                    BackupAndDeleteFile(calLogFile.FilePath);
                }
            }
        }
        //*************************************
        public void reset()
        {
            // Runs the four section resets in turn, and the last two both zero the offsets again.
            // The return enables, ROI count, full per-ROI records, modes, ROI and device id are
            // left unchanged.
            resetRefSpadCalData();
            resetXTalkCalData();
            resetOffsetCalData();
            resetMzOffsetCalData();    
            // After this, FileLoadData describes no file until the next successful load or loadMz.
            m_fileLoadInfo = new FileLoadInfo();
        }
        //*************************************
        public void resetRefSpadCalData()
        {
            // Besides the ref SPAD fields, this clears the offset-section reference values and
            // m_outerOffset. m_innerOffset and the offset status are left as they are.
            m_refPeakSignalCountRate_mcps = 0;
            m_refActualEffectiveSpads = 0;
            m_refDistance_mm = 0;
            m_refReflectancePercent = 0;
            m_coverglassTransmission = 0;
            m_histoGainFactor = 0;
            m_stdRangingGainFactor = 0;
            m_refSpadEnableCount = 0;
            m_refSpadLocation = 0;
            m_outerOffset = 0;

            // Zeroes the array in place, so callers holding it through RefSpadEnables or
            // getRefSpadEnables see the change.
            for (uint i = 0; i < m_refSpadEnables.Length; i++)
            {
                m_refSpadEnables[i] = 0;
            }
            m_refSpadsCalStatus = -1;
            m_refSpadsCalibrated = false;
        }
        //*************************************
        public void resetXTalkCalData()
        {
            m_xtalkCalStatus = -1;
            m_xtalkCalibrated = false;

            m_xtalkPlaneOffset_kcps = 0;
            m_xtalkXPlaneGradient_kcps = 0;
            m_xtalkYPlaneGradient_kcps = 0;
            m_xTalkShapeZoneId = 0;
            m_xTalkShapeTimeStamp = 0;
            m_xTalkShapeFirstBin = 0;
            // Buffer size and bin count default to the full 12-bin capacity instead of zero.
            m_xTalkShapeBufferSize = cMaxXTalkCalBins;
            m_xTalkShapeNumberOfBins = cMaxXTalkCalBins;
            m_xTalkShapePhaseCalResultRefPhase = 0;
            m_xTalkShapePhaseCalResultVcselStart = 0;
            m_xTalkShapeCalConfigVcselStart = 0;
            m_xTalkShapeVcselWidth = 0;
            m_xTalkShapeFastOscFrequency = 0;
            m_xTalkShapeZeroDistancePhase = 0;
            // Zeroes in place, so the bin array keeps its current length and identity.
            for (uint i = 0; i < m_xTalkShapeBinData.Length; i++)
            {
                m_xTalkShapeBinData[i] = 0;
            }
        }
        //*************************************
        public void resetOffsetCalData()
        {
            // Only the two offsets and the status are cleared. The reference values set by
            // setOffsetData stay until resetRefSpadCalData runs.
            m_innerOffset = 0;
            m_outerOffset = 0;

            m_offsetCalStatus = -1;
            m_offsetCalibrated = false;
        }
        //*************************************
        public void resetMzOffsetCalData()
        {
            m_innerOffset = 0;
            m_outerOffset = 0;

            // Zeroes the flat offsets in place without changing their length.
            // m_mzOffsetCalFullData and m_roiCount keep their values.
            for (uint i = 0; i < m_mzOffsetCalData.Length; i++)
            {
                m_mzOffsetCalData[i] = 0;
            }

            m_mzOffsetCalStatus = -1;
            m_mzOffsetCalibrated = false;
        }
        //*************************************
        public void setRefSpadData(VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData,
                                   int calStatus)
        {
            // Only the ref SPAD fields and their status change here; the offsets and xtalk data
            // are left alone.
            m_refSpadEnableCount = calData.numberOfRefSpads;
            m_refSpadLocation = calData.refSpadLocation;

            // calData.refSpadEnables must hold at least six bytes, and only the first six are
            // taken.
            for (uint i = 0; i < m_refSpadEnables.Length; i++)
            {
                m_refSpadEnables[i] = calData.refSpadEnables[i];
            }

            m_refSpadsCalStatus = calStatus;
            // A section counts as calibrated only when its status equals Okay; any other status,
            // including -1, leaves it uncalibrated.
            m_refSpadsCalibrated = (calStatus == (int)VL53L1_SERIAL_COMMS_DLL.VL53L1_Error.NONE);
        }
        //*************************************
        public void  setXTalkData(VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData,
                                  int calStatus)
        {
            // Buffer size and bin count are copied as given and not compared with the 12-entry bin
            // array. Only the xtalk fields and status change.
            m_xtalkPlaneOffset_kcps = calData.xtalkPlaneOffset_kcps;
            m_xtalkXPlaneGradient_kcps = calData.xtalkXPlaneGradient_kcps;
            m_xtalkYPlaneGradient_kcps = calData.xtalkYPlaneGradient_kcps;
            m_xTalkShapeZoneId = calData.xTalkShapeZoneId;
            m_xTalkShapeTimeStamp = calData.xTalkShapeTimeStamp;
            m_xTalkShapeFirstBin = calData.xTalkShapeFirstBin;
            m_xTalkShapeBufferSize = calData.xTalkShapeBufferSize;
            m_xTalkShapeNumberOfBins = calData.xTalkShapeNumberOfBins;
            m_xTalkShapePhaseCalResultRefPhase = calData.xTalkShapePhaseCalResultRefPhase;
            m_xTalkShapePhaseCalResultVcselStart = calData.xTalkShapePhaseCalResultVcselStart;
            m_xTalkShapeCalConfigVcselStart = calData.xTalkShapeCalConfigVcselStart;
            m_xTalkShapeVcselWidth = calData.xTalkShapeVcselWidth;
            m_xTalkShapeFastOscFrequency = calData.xTalkShapeFastOscFrequency;
            m_xTalkShapeZeroDistancePhase = calData.xTalkShapeZeroDistancePhase;
            // calData.xTalkShapeBinData must hold at least 12 values.
            for (uint i = 0; i < m_xTalkShapeBinData.Length; i++)
            {
                m_xTalkShapeBinData[i] = calData.xTalkShapeBinData[i];
            }

            m_xtalkCalStatus = calStatus;
            m_xtalkCalibrated = (calStatus == (int)VL53L1_SERIAL_COMMS_DLL.VL53L1_Error.NONE);
        }
        //*************************************
        public void setOffsetData(VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData,
                                  int calStatus)
        {
            // Fills the offset and reference values, which share the OFFSET file section.
            // Multi-zone offsets are set separately through setMzOffsetData.
            m_innerOffset = calData.innerOffset;
            m_outerOffset = calData.outerOffset;
            m_refPeakSignalCountRate_mcps = calData.refPeakSignalCountRate_mcps;
            m_refActualEffectiveSpads = calData.refActualEffectiveSpads;
            m_refDistance_mm = calData.refDistance_mm;
            m_refReflectancePercent = calData.refReflectancePercent;
            m_coverglassTransmission = calData.coverglassTransmission;
            m_histoGainFactor = calData.histoGainFactor;
            m_stdRangingGainFactor = calData.stdRangingGainFactor;
            
            m_offsetCalStatus = calStatus;
            m_offsetCalibrated = (calStatus == (int)VL53L1_SERIAL_COMMS_DLL.VL53L1_Error.NONE);
        }
        //*************************************
        private void setData(VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData,
                             int  calStatus)
        {
            // Copies the ref SPAD, offset and xtalk values in one pass. Unlike the section
            // setters, it leaves every status and calibrated flag unchanged. The source arrays
            // must hold at least 12 bins and 6 enable bytes.
            m_innerOffset = calData.innerOffset;
            m_outerOffset = calData.outerOffset;
            m_refPeakSignalCountRate_mcps = calData.refPeakSignalCountRate_mcps;
            m_refActualEffectiveSpads = calData.refActualEffectiveSpads;
            m_refDistance_mm = calData.refDistance_mm;
            m_refReflectancePercent = calData.refReflectancePercent;
            m_coverglassTransmission = calData.coverglassTransmission;
            m_histoGainFactor = calData.histoGainFactor;
            m_stdRangingGainFactor = calData.stdRangingGainFactor;
            m_refSpadEnableCount = calData.numberOfRefSpads;
            m_refSpadLocation = calData.refSpadLocation;
            m_outerOffset = calData.outerOffset;
            
            m_xtalkPlaneOffset_kcps = calData.xtalkPlaneOffset_kcps;
            m_xtalkXPlaneGradient_kcps = calData.xtalkXPlaneGradient_kcps;
            m_xtalkYPlaneGradient_kcps = calData.xtalkYPlaneGradient_kcps;

            m_xTalkShapeZoneId = calData.xTalkShapeZoneId;
            m_xTalkShapeTimeStamp = calData.xTalkShapeTimeStamp;
            m_xTalkShapeFirstBin = calData.xTalkShapeFirstBin;
            m_xTalkShapeBufferSize = calData.xTalkShapeBufferSize;
            m_xTalkShapeNumberOfBins = calData.xTalkShapeNumberOfBins;
            m_xTalkShapePhaseCalResultRefPhase = calData.xTalkShapePhaseCalResultRefPhase;
            m_xTalkShapePhaseCalResultVcselStart = calData.xTalkShapePhaseCalResultVcselStart;
            m_xTalkShapeCalConfigVcselStart = calData.xTalkShapeCalConfigVcselStart;
            m_xTalkShapeVcselWidth = calData.xTalkShapeVcselWidth;
            m_xTalkShapeFastOscFrequency = calData.xTalkShapeFastOscFrequency;
            m_xTalkShapeZeroDistancePhase = calData.xTalkShapeZeroDistancePhase;
            for (uint i = 0; i < m_xTalkShapeBinData.Length; i++)
            {
                m_xTalkShapeBinData[i] = calData.xTalkShapeBinData[i];
            }
            
            for (uint i = 0; i < m_refSpadEnables.Length; i++)
            {
                m_refSpadEnables[i] = calData.refSpadEnables[i];
            }
        }
        //*************************************
        public void getData(ref VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData)
        {
            // The struct is passed by ref, so the field writes reach the caller's variable even
            // when the type is a struct. Statuses, flags, return enables and multi-zone data are
            // not written.
            calData.innerOffset = m_innerOffset;
            calData.outerOffset = m_outerOffset;
            calData.refPeakSignalCountRate_mcps = m_refPeakSignalCountRate_mcps;
            calData.refActualEffectiveSpads = m_refActualEffectiveSpads;
            calData.refDistance_mm = m_refDistance_mm;
            calData.refReflectancePercent = m_refReflectancePercent;
            calData.coverglassTransmission = m_coverglassTransmission;
            calData.histoGainFactor = m_histoGainFactor;
            calData.stdRangingGainFactor = m_stdRangingGainFactor;
            calData.numberOfRefSpads = m_refSpadEnableCount;
            calData.refSpadLocation = m_refSpadLocation;
            calData.outerOffset = m_outerOffset;
     
            calData.xtalkPlaneOffset_kcps = m_xtalkPlaneOffset_kcps;
            calData.xtalkXPlaneGradient_kcps = m_xtalkXPlaneGradient_kcps;
            calData.xtalkYPlaneGradient_kcps = m_xtalkYPlaneGradient_kcps;

            calData.xTalkShapeZoneId = m_xTalkShapeZoneId;
            calData.xTalkShapeTimeStamp = m_xTalkShapeTimeStamp;
            calData.xTalkShapeFirstBin = m_xTalkShapeFirstBin;
            calData.xTalkShapeBufferSize = m_xTalkShapeBufferSize;
            calData.xTalkShapeNumberOfBins = m_xTalkShapeNumberOfBins;
            calData.xTalkShapePhaseCalResultRefPhase = m_xTalkShapePhaseCalResultRefPhase;
            calData.xTalkShapePhaseCalResultVcselStart = m_xTalkShapePhaseCalResultVcselStart;
            calData.xTalkShapeCalConfigVcselStart = m_xTalkShapeCalConfigVcselStart;
            calData.xTalkShapeVcselWidth = m_xTalkShapeVcselWidth;
            calData.xTalkShapeFastOscFrequency = m_xTalkShapeFastOscFrequency;
            calData.xTalkShapeZeroDistancePhase = m_xTalkShapeZeroDistancePhase;

            // The caller's xTalkShapeBinData and refSpadEnables must already exist with at least
            // 12 and 6 entries. This method writes into them and does not allocate.
            for (uint i = 0; i < m_xTalkShapeBinData.Length; i++)
            {
                calData.xTalkShapeBinData[i] = m_xTalkShapeBinData[i];
            }
            for (uint i = 0; i < m_refSpadEnables.Length; i++)
            {
                calData.refSpadEnables[i] = m_refSpadEnables[i];
            }
        }
        //*************************************
        public void setMzOffsetData(uint roiCount, 
                                    VL53L1_SingleRoiOffsetCalData[] mzCalData, 
                                    int calStatus)
        {
            // A new array sized to roiCount replaces the old records, so mzCalData must hold at
            // least roiCount entries. A roiCount of 0 leaves both this array and the flat offsets
            // empty.
            m_mzOffsetCalFullData = new VL53L1_SingleRoiOffsetCalData[roiCount];
            
            for(int i=0;i<roiCount;i++)
            {
                m_mzOffsetCalFullData[i] = mzCalData[i];
            }

            // The flat offset array is derived from the full records. Both must be updated
            // together, because saveMzData writes them side by side.
            m_mzOffsetCalData = 
                (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                 select data.rangeOffset).ToArray<float>();

            m_mzOffsetCalStatus = calStatus;
            m_mzOffsetCalibrated = (calStatus == (int)VL53L1_SERIAL_COMMS_DLL.VL53L1_Error.NONE);

            m_roiCount = roiCount;
        }
        //*************************************
        public void getMzOffsetData(ref uint roiCount,
                                    ref VL53L1_SingleRoiOffsetCalData[] mzCalData)
        {
            // Writes into the caller's array without resizing it, so that array needs at least
            // RoiCount slots. roiCount is set only after the copy completes.
            for (int i = 0; i < m_roiCount; i++)
            {
                mzCalData[i] = m_mzOffsetCalFullData[i];
            }

            roiCount = m_roiCount;
        }
        //*************************************
        public void getRetSpadEnables(ref VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData)
        {
            // Hands over this instance's array itself, not a copy, so writes through the struct's
            // field change m_retSpadEnables.
            calData.retSpadEnables = m_retSpadEnables;
        }
        //*************************************
        public void setRetSpadEnables(VL53L1_SERIAL_COMMS_DLL.VL53L1_CalibrationData calData)
        {
            // No length check is made. RetSpadEnableCount counts set bits over whatever length the
            // assigned array has.
            m_retSpadEnables = calData.retSpadEnables;
        }
        //*************************************
        public int InnerOffset
        {
            // Each property and its get/set method pair reach the same field, so they can be used
            // interchangeably. None of these setters touches any status or calibrated flag.
            get { return getInnerOffset(); }
            set { setInnerOffset(value); }
        }
        //*************************************
        public int getInnerOffset()
        {
            return m_innerOffset;
        }
        //*************************************
        public void setInnerOffset(int innerOffset)
        {
            m_innerOffset = innerOffset;
        }
        //*************************************
        public int OuterOffset
        {
            // Unlike InnerOffset, this value is also zeroed by resetRefSpadCalData.
            get { return getOuterOffset(); }
            set { setOuterOffset(value); }
        }
        //*************************************
        public int getOuterOffset()
        {
            return m_outerOffset;
        }
        //*************************************
        public void setOuterOffset(int outerOffset)
        {
            m_outerOffset = outerOffset;
        }
        //*************************************
        public float RefPeakSignalCountRate
        {
            // Backed by the field suffixed _mcps. It is saved under REF_PEAK_SIGNAL_RATE in
            // single-zone files only, because saveMzData does not write it.
            get { return getRefPeakSignalCountRate(); }
            set { setRefPeakSignalCountRate(value); }
        }
        //*************************************
        public float getRefPeakSignalCountRate()
        {
            return m_refPeakSignalCountRate_mcps;
        }
        //*************************************
        public void setRefPeakSignalCountRate(float refPeakSignalCountRate)
        {
            m_refPeakSignalCountRate_mcps = refPeakSignalCountRate;
        }
        //*************************************
        public float RefActualEffectiveSpads
        {
            // Single-zone files store this under REF_ACTUAL_EFF_SPADS. Multi-zone files keep
            // per-ROI effective SPADs in MZ_OFFSET_EFF_SPADS instead.
            get { return getRefActualEffectiveSpads(); }
            set { setRefActualEffectiveSpads(value); }
        }
        //*************************************
        public float getRefActualEffectiveSpads()
        {
            return m_refActualEffectiveSpads;
        }
        //*************************************
        public void setRefActualEffectiveSpads(float refActualEffectiveSpads)
        {
            m_refActualEffectiveSpads = refActualEffectiveSpads;
        }
        //*************************************
        public float RefDistance
        {
            // Returns the field suffixed _mm unchanged; no unit conversion is applied anywhere in
            // this class.
            get { return getRefDistance(); }
            set { setRefDistance(value); }
        }
        //*************************************
        public float getRefDistance()
        {
            return m_refDistance_mm;
        }
        //*************************************
        public void setRefDistance(float refDistance_mm)
        {
            m_refDistance_mm = refDistance_mm;
        }
        //*************************************
        public float RefReflectancePercent
        {
            // Stored as given; nothing here limits it to a percentage range.
            get { return getRefReflectancePercent(); }
            set { setRefReflectancePercent(value); }
        }
        //*************************************
        public float getRefReflectancePercent()
        {
            return m_refReflectancePercent;
        }
        //*************************************
        public void setRefReflectancePercent(float refReflectancePercent)
        {
            m_refReflectancePercent = refReflectancePercent;
        }
        //*************************************
        public float CoverglassTransmission
        {
            // Stored as given and saved under COVERGLASS_TRANSMISSION in single-zone files only.
            get { return getCoverglassTransmission(); }
            set { setCoverglassTransmission(value); }
        }
        //*************************************
        public float getCoverglassTransmission()
        {
            return m_coverglassTransmission;
        }
        //*************************************
        public void setCoverglassTransmission(float coverglassTransmission)
        {
            m_coverglassTransmission = coverglassTransmission;
        }
        //*************************************
        public float HistoGainFactor
        {
            // Copied together with the other offset-section values by setOffsetData and getData.
            get { return getHistoGainFactor(); }
            set { setHistoGainFactor(value); }
        }
        //*************************************
        public float getHistoGainFactor()
        {
            return m_histoGainFactor;
        }
        //*************************************
        public void setHistoGainFactor(float histoGainFactor)
        {
            m_histoGainFactor = histoGainFactor;
        }
        //*************************************
        public float StdRangingGainFactor
        {
            // Copied together with the other offset-section values by setOffsetData and getData,
            // and zeroed by resetRefSpadCalData.
            get { return getStdRangingGainFactor(); }
            set { setStdRangingGainFactor(value); }
        }
        //*************************************
        public float getStdRangingGainFactor()
        {
            return m_stdRangingGainFactor;
        }
        //*************************************
        public void setStdRangingGainFactor(float stdRangingGainFactor)
        {
            m_stdRangingGainFactor = stdRangingGainFactor;
        }
        //*************************************
        public int RefSpadEnableCount
        {
            // Changing this changes how many set bits ActiveRefSpadArray keeps. A value above the
            // number of bits actually set keeps all six bytes whole.
            get { return getRefSpadEnableCount(); }
            set { setRefSpadEnableCount(value); }
        }
        //*************************************
        public int getRefSpadEnableCount()
        {
            return m_refSpadEnableCount;
        }
        //*************************************
        public void setRefSpadEnableCount(int refSpadEnableCount)
        {
            m_refSpadEnableCount = refSpadEnableCount;
        }
        public int RefSpadLocation {
            // Only values 0 to 3 are usable by ActiveRefSpadArray, and the setter does not check
            // the range.
            get { return getRefSpadLocation(); }
            set { setRefSpadLocation(value); }
        }
        //*************************************
        public int getRefSpadLocation()
        {
            return m_refSpadLocation;
        }
        //*************************************
        public void setRefSpadLocation(int refSpadLocation)
        {
            m_refSpadLocation = refSpadLocation;
        }
        //*************************************
        public float XTalkPlaneOffset_kcps
        {
            // Copied together with the two gradients by setXTalkData and getData, and zeroed by
            // resetXTalkCalData.
            get { return getXTalkPlaneOffset_kcps(); }
            set { setXTalkPlaneOffset_kcps(value); }
        }
        //*************************************
        public float getXTalkPlaneOffset_kcps()
        {
            return m_xtalkPlaneOffset_kcps;
        }
        //*************************************
        public void setXTalkPlaneOffset_kcps(float xtalkPlaneOffset_kcps)
        {
            m_xtalkPlaneOffset_kcps = xtalkPlaneOffset_kcps;
        }
        //*************************************
        public float XTalkXPlaneGradient_kcps
        {
            get { return getXTalkXPlaneGradient_kcps(); }
            set { setXTalkXPlaneGradient_kcps(value); }
        }
        //*************************************
        public float getXTalkXPlaneGradient_kcps()
        {
            return m_xtalkXPlaneGradient_kcps;
        }
        //*************************************
        public void setXTalkXPlaneGradient_kcps(float xtalkXPlaneGradient_kcps)
        {
            m_xtalkXPlaneGradient_kcps = xtalkXPlaneGradient_kcps;
        }
        //*************************************
        public float XTalkYPlaneGradient_kcps
        {
            get { return getXTalkYPlaneGradient_kcps(); }
            set { setXTalkYPlaneGradient_kcps(value); }
        }
        //*************************************
        public float getXTalkYPlaneGradient_kcps()
        {
            return m_xtalkYPlaneGradient_kcps;
        }
        //*************************************
        public void setXTalkYPlaneGradient_kcps(float xtalkYPlaneGradient_kcps)
        {
            m_xtalkYPlaneGradient_kcps = xtalkYPlaneGradient_kcps;
        }
        //*************************************
        public uint XTalkShapeZoneId
        {
            // Copied as given by setXTalkData; a plain value with no check against the ROI count.
            get { return getXTalkShapeZoneId(); }
            set { setXTalkShapeZoneId(value); }
        }
        //*************************************
        public uint getXTalkShapeZoneId()
        {
            return m_xTalkShapeZoneId;
        }
        //*************************************
        public void setXTalkShapeZoneId(uint xTalkShapeZoneId)
        {
            m_xTalkShapeZoneId = xTalkShapeZoneId;
        }
        //*************************************
        public uint XTalkShapeTimeStamp
        {
            get { return getXTalkShapeTimeStamp(); }
            set { setXTalkShapeTimeStamp(value); }
        }
        //*************************************
        public uint getXTalkShapeTimeStamp()
        {
            return m_xTalkShapeTimeStamp;
        }
        //*************************************
        public void setXTalkShapeTimeStamp(uint xTalkShapeTimeStamp)
        {
            m_xTalkShapeTimeStamp = xTalkShapeTimeStamp;
        }
        //*************************************
        public uint XTalkShapeFirstBin
        {
            get { return getXTalkShapeFirstBin(); }
            set { setXTalkShapeFirstBin(value); }
        }
        //*************************************
        public uint getXTalkShapeFirstBin()
        {
            return m_xTalkShapeFirstBin;
        }
        //*************************************
        public void setXTalkShapeFirstBin(uint xTalkShapeFirstBin)
        {
            m_xTalkShapeFirstBin = xTalkShapeFirstBin;
        }
        //*************************************
        public uint XTalkShapeBufferSize
        {
            // Not tied to the bin array length; the setter accepts any value.
            get { return getXTalkShapeBufferSize(); }
            set { setXTalkShapeBufferSize(value); }
        }
        //*************************************
        public uint getXTalkShapeBufferSize()
        {
            return m_xTalkShapeBufferSize;
        }
        //*************************************
        public void setXTalkShapeBufferSize(uint xTalkShapeBufferSize)
        {
            m_xTalkShapeBufferSize = xTalkShapeBufferSize;
        }
        //*************************************
        public uint XTalkShapeNumberOfBins
        {
            // Not tied to the bin array length either. getXTalkShapeBinDataStr and the file
            // writers always use all stored bins, whatever this value says.
            get { return getXTalkShapeNumberOfBins(); }
            set { setXTalkShapeNumberOfBins(value); }
        }
        //*************************************
        public uint getXTalkShapeNumberOfBins()
        {
            return m_xTalkShapeNumberOfBins;
        }
        //*************************************
        public void setXTalkShapeNumberOfBins(uint xTalkShapeNumberOfBins)
        {
            m_xTalkShapeNumberOfBins = xTalkShapeNumberOfBins;
        }
        //*************************************
        public float XTalkShapePhaseCalResultRefPhase
        {
            get { return getXTalkShapePhaseCalResultRefPhase(); }
            set { setXTalkShapePhaseCalResultRefPhase(value); }
        }
        //*************************************
        public float getXTalkShapePhaseCalResultRefPhase()
        {
            return m_xTalkShapePhaseCalResultRefPhase;
        }
        //*************************************
        public void setXTalkShapePhaseCalResultRefPhase(float xTalkShapePhaseCalResultRefPhase)
        {
            m_xTalkShapePhaseCalResultRefPhase = xTalkShapePhaseCalResultRefPhase;
        }
        //*************************************
        public uint XTalkShapePhaseCalResultVcselStart
        {
            get { return getXTalkShapePhaseCalResultVcselStart(); }
            set { setXTalkShapePhaseCalResultVcselStart(value); }
        }
        //*************************************
        public uint getXTalkShapePhaseCalResultVcselStart()
        {
            return m_xTalkShapePhaseCalResultVcselStart;
        }
        //*************************************
        public void setXTalkShapePhaseCalResultVcselStart(uint xTalkShapePhaseCalResultVcselStart)
        {
            m_xTalkShapePhaseCalResultVcselStart = xTalkShapePhaseCalResultVcselStart;
        }
        //*************************************
        public uint XTalkShapeCalConfigVcselStart
        {
            get { return getXTalkShapeCalConfigVcselStart(); }
            set { setXTalkShapeCalConfigVcselStart(value); }
        }
        //*************************************
        public uint getXTalkShapeCalConfigVcselStart()
        {
            return m_xTalkShapeCalConfigVcselStart;
        }
        //*************************************
        public void setXTalkShapeCalConfigVcselStart(uint xTalkShapeCalConfigVcselStart)
        {
            m_xTalkShapeCalConfigVcselStart = xTalkShapeCalConfigVcselStart;
        }
        //*************************************
        public float XTalkShapeVcselWidth
        {
            get { return getXTalkShapeVcselWidth(); }
            set { setXTalkShapeVcselWidth(value); }
        }
        //*************************************
        public float getXTalkShapeVcselWidth()
        {
            return m_xTalkShapeVcselWidth;
        }
        //*************************************
        public void setXTalkShapeVcselWidth(float xTalkShapeVcselWidth)
        {
            m_xTalkShapeVcselWidth = xTalkShapeVcselWidth;
        }
        //*************************************
        public float XTalkShapeFastOscFrequency
        {
            get { return getXTalkShapeFastOscFrequency(); }
            set { setXTalkShapeFastOscFrequency(value); }
        }
        //*************************************
        public float getXTalkShapeFastOscFrequency()
        {
            return m_xTalkShapeFastOscFrequency;
        }
        //*************************************
        public void setXTalkShapeFastOscFrequency(float xTalkShapeFastOscFrequency)
        {
            m_xTalkShapeFastOscFrequency = xTalkShapeFastOscFrequency;
        }
        //*************************************
        public float XTalkShapeZeroDistancePhase
        {
            get { return getXTalkShapeZeroDistancePhase(); }
            set { setXTalkShapeZeroDistancePhase(value); }
        }
        //*************************************
        public float getXTalkShapeZeroDistancePhase()
        {
            return m_xTalkShapeZeroDistancePhase;
        }
        //*************************************
        public void setXTalkShapeZeroDistancePhase(float xTalkShapeZeroDistancePhase)
        {
            m_xTalkShapeZeroDistancePhase = xTalkShapeZeroDistancePhase;
        }
        //*************************************
        public float[] XTalkShapeBinData
        {
            // The getter returns the live array, so element writes through it change the stored
            // bins. The setter copies, and it ignores input of the wrong length.
            get { return getXTalkShapeBinData(); }
            set { setXTalkShapeBinData(value); }
        }
        //*************************************
        public float[] getXTalkShapeBinData()
        {
            // Returns the live array, not a copy.
            return m_xTalkShapeBinData;
        }
        //*************************************
        public string getXTalkShapeBinDataStr()
        {
            // Bins are joined with single spaces and no trailing space. For example, {1, 2.5, 0}
            // gives "1 2.5 0". An empty array would fail on the last index, but the array is
            // always created with 12 bins.
            string ret = "";
            int len = m_xTalkShapeBinData.Length;
            for (int i = 0; i < len - 1; i++)
            {
                ret += m_xTalkShapeBinData[i].ToString() + " ";
            }
            ret += m_xTalkShapeBinData[len - 1].ToString();
            return ret;
        }
        //*************************************
        public string DeviceIdStr
        {
            // Overwritten by every successful file read. save and saveMz write their deviceId
            // argument, not this value.
            get { return m_deviceIdStr; }
            set { m_deviceIdStr = value; }
        }
        //*************************************
        public VL53L1_SERIAL_COMMS_DLL.RangingMode RangingMode
        {
            // Copied by the copy constructor and set by the loaders. save and saveMz take their
            // modes as arguments and do not read this value.
            get{return m_rangingMode;}
            set{m_rangingMode = value;}
        }
        //*************************************
        public VL53L1_SERIAL_COMMS_DLL.VL53L1Device Sensor
        {
            // Set from VL53L1_DEVICE by both loaders. The save methods use their sensor argument
            // to choose the folder.
            get { return m_sensor; }
            set { m_sensor = value; }
        }
        //*************************************
        public VL53L1_SERIAL_COMMS_DLL.RoiMode RoiMode
        {
            // Set only from multi-zone files or through this setter.
            get { return m_roiMode; }
            set { m_roiMode = value; }
        }
        //*************************************
        public VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI Roi
        {
            // Set by loadFile from the four-value ROI key. save writes its roi argument, not this
            // value.
            get { return m_roi; }
            set { m_roi = value; }
        }
        //*************************************
        public void setXTalkShapeBinData(float[] xTalkShapeBinData)
        {
            // Input of any other length is ignored without an error, and the stored bins stay
            // unchanged.
            if (xTalkShapeBinData.Length == m_xTalkShapeBinData.Length)
            {
                Array.Copy(xTalkShapeBinData, m_xTalkShapeBinData, m_xTalkShapeBinData.Length);
            }
        }
        //*************************************
        public byte[] RefSpadEnables
        {
            // Returns the live array, the same object that getRefSpadEnables gives for Short.
            get { return m_refSpadEnables; }
        }
        //*************************************
        public byte[] getRefSpadEnables(SpadEnablesByteCount byteCount =
                                        SpadEnablesByteCount.Short)
        {
            // Short returns the live six-byte array itself, so callers can change the stored
            // enables through it. Full returns a new 32-byte array from getFullRefSpadArray.
            if (byteCount != SpadEnablesByteCount.Full)
                return m_refSpadEnables;
            else
            {
                return getFullRefSpadArray();
            }
        }
        //*************************************
        public string getRefSpadEnablesStr()
        {
            // Each byte is written as two uppercase hex digits separated by spaces. For example,
            // {0x0A, 0xFF} gives "0A FF".
            string ret = "";
            // An empty enables array would fail at len - 1, but the stored array is created with
            // six bytes.
            int len = m_refSpadEnables.Length;
            for (int i = 0; i < len - 1; i++)
            {
                ret += m_refSpadEnables[i].ToString("X2") + " ";
            }
            ret += m_refSpadEnables[len - 1].ToString("X2");
            return ret;
        }
        //*************************************
        public void setRefSpadEnables(byte[] refSpadEnables)
        {
            // A length other than six bytes is ignored without an error.
            if (refSpadEnables.Length == m_refSpadEnables.Length)
            {
                Array.Copy(refSpadEnables, m_refSpadEnables, m_refSpadEnables.Length);
            }
        }
        //*************************************
        public byte[] ActiveRefSpadArray
        {
            // Built into a new array on every read, so writes to the result are not stored.
            get { return getActiveRefSpadArray(); }
        }
        //*************************************
        private byte[] getActiveRefSpadArray()
        {
            // Both arrays start zero-filled: the 32-byte result, and a six-byte buffer that gets
            // the enables trimmed to m_refSpadEnableCount set bits. For example, with a count of
            // 10 and stored bytes FF FF 00 00 00 00, byte 0 adds 8 and is kept whole. Byte 1 would
            // bring the total to 16, so ParseRemainingActiveSpads keeps its two lowest set bits,
            // 0x03. That gives FF 03 00 00 00 00.
            byte[] retArray = new byte[cRetSpadEnables].Select(i=>(byte)0).ToArray();
            byte[] tempShortArray = new byte[cRefSpadEnables].Select(i => (byte)0).ToArray();
            
            // If the stored bytes hold fewer set bits than the target, no branch breaks, and all
            // six bytes are kept unchanged.
            int totalEnableCount = 0;
            for (int byteInd = 0; byteInd < cRefSpadEnables; byteInd++)
            {
                byte refSpadByte = m_refSpadEnables[byteInd];
                // byteHexVal gathers the set-bit count of this byte, not its numeric value.
                int byteHexVal = 0;

                // The byte is formatted as two hex digits so each nibble can be looked up in
                // m_hexToEnablesCountArray. For example, 0x3F becomes "3F", which counts 2 + 4 = 6
                // enables.
                string byteHexStr = Convert.ToString(refSpadByte, 16).PadLeft(2, '0');

                for (int charInd = 0; charInd < cHexCharPerByte; charInd++)
                {
                    string hexChars = "0123456789ABCDEF";
                    // Upper-casing is needed because Convert.ToString in base 16 gives lowercase
                    // digits while the lookup string is uppercase. The index found is the nibble
                    // value 0 to 15.
                    int charHexVal = (byte)hexChars.IndexOf(Char.ToUpper(byteHexStr[charInd]));
                    byteHexVal += m_hexToEnablesCountArray[charHexVal];
                }

                // The whole byte is kept while the running total does not exceed the target
                // count; reaching the count exactly stops the scan.
                if (totalEnableCount + byteHexVal < m_refSpadEnableCount)
                {
                    tempShortArray[byteInd] = refSpadByte;
                    totalEnableCount += byteHexVal;
                }
                else if (totalEnableCount + byteHexVal > m_refSpadEnableCount)
                {
                    // This byte would overshoot the target, so only enough of its set bits are
                    // kept to reach the count exactly, and scanning stops.
                    tempShortArray[byteInd] = ParseRemainingActiveSpads(refSpadByte, 
                                                                 m_refSpadEnableCount - 
                                                                 totalEnableCount);
                    break;
                }
                else
                {
                    // Exact match: the whole byte is kept and scanning stops. A target of zero
                    // with a zero first byte also lands here and stops at byte 0.
                    tempShortArray[byteInd] = refSpadByte;
                    break;
                }
            }

            // Shift SPADs dependent on spad location
            if (m_refSpadLocation == 1 || m_refSpadLocation == 3)
            {
                // Calls the overload that shifts the trimmed array rather than the stored
                // m_refSpadEnables.
                var tempShiftedArray = ShiftRefBytes(tempShortArray);
                // The six shifted bytes go in at the byte offset for this location: 18 for
                // location 1 and 2 for location 3.
                Array.Copy(tempShiftedArray, 
                    0, 
                    retArray, 
                    m_refSpadLocationsArray[m_refSpadLocation], 
                    cRefSpadEnables);
            }
            else
            {
                // Location 0 lands at offset 0 and location 2 at offset 24. Together with the six
                // bytes copied, the highest end position is 30, which fits in the 32-byte result.
                Array.Copy(tempShortArray,
                0,
                retArray,
                m_refSpadLocationsArray[m_refSpadLocation],
                cRefSpadEnables);
            }

            // In the example above with location 2, FF 03 ends up at bytes 24 and 25. Locations 1
            // and 3 get the nibble shift first, and a location outside 0 to 3 throws when indexing
            // m_refSpadLocationsArray.
            return retArray;
        }
        //*************************************
        private byte ParseRemainingActiveSpads(byte enablesByte, int activeSpadsRemaining)
        {
            byte retByte = 0;

            // Index 0 of this padded binary string is the most significant bit, so the loop below
            // reads it from the end and gives bit i the weight 2 to the power i. For example, 0xF0
            // with 2 SPADs remaining gives "11110000"; the two lowest set bits add 16 and 32, so
            // the result is 0x30.
            var spadByteStr = Convert.ToString(enablesByte, 2).PadLeft(8, '0');

            int numActiveSpads = 0;
            for(int i=0;i<cBitsPerByte;i++)
            {
                // Checked before each bit, so a request of zero returns 0 without reading any bit.
                if (numActiveSpads == activeSpadsRemaining)
                    break;

                if (spadByteStr[(int)cBitsPerByte - 1 - i] == '1')
                {
                    // Math.Pow returns a double. With i at most 7 the value is at most 128, so the
                    // cast to byte is exact, and the sum of distinct bits stays within one byte.
                    retByte += (byte)Math.Pow(cBase2, i);
                    numActiveSpads++;
                }
            }
            
            // Runs when the byte has fewer set bits than requested. The caller only reaches this
            // method when the byte holds more set bits than are needed, so a shortfall here means
            // the inputs are inconsistent.
            if(numActiveSpads != activeSpadsRemaining)
            {
                throw new Exception( Utility.methodName() + " : activeSpadCount incorrect" );
            }
            return retByte;
        }
        //*************************************
        public int RetSpadEnableCount
        {
            // Number of set bits across the return enables, counted nibble by nibble.
            get { return ParseEnablesCount(m_retSpadEnables); }
        }
        //*************************************
        public byte[] RetSpadEnables
        {
            get { return m_retSpadEnables; }
            // The setter is a no-op, so assigning this property has no effect; setRetSpadEnables
            // is the way to change the array.
            set { }
        }
        //*************************************
        private byte[] getFullRefSpadArray()
        {
            // Unlike ActiveRefSpadArray, this places all six stored bytes without trimming them to
            // RefSpadEnableCount. It uses the same offsets, 18, 24 and 2, written here as
            // literals. Location 0, or any value outside 1 to 3, returns all zeros instead of
            // throwing.
            byte[] fullRefSpadByteArray = new byte[cRetSpadEnables].Select(i=>(byte)0).ToArray();
            if (m_refSpadLocation == 1)
            {
                var tempArray = ShiftRefBytes();
                Array.Copy(tempArray, 0, fullRefSpadByteArray, 18, cRefSpadEnables);
            }
            else if(m_refSpadLocation == 2)
            {
                Array.Copy(m_refSpadEnables, 0, fullRefSpadByteArray, 24, cRefSpadEnables);
            }
            else if (m_refSpadLocation == 3)
            {
                var tempArray = ShiftRefBytes();
                Array.Copy(tempArray, 0, fullRefSpadByteArray, 2, cRefSpadEnables);
            }

            return fullRefSpadByteArray;
        }
        //*************************************
        private byte[] ShiftRefBytes()
        {
            // Create 6 byte array of zeros (short ref spad array)
            byte[] shiftedRefSpadByteArray = new byte[cRefSpadEnables].Select(i => (byte)0).ToArray();
            
            // Moves every nibble up one position across the six bytes, taking byte 0 as the
            // lowest. A byte's high nibble becomes the next byte's low nibble, and its low nibble
            // becomes its own high nibble. For example, 12 34 00 00 00 00 becomes 20 41 03 00 00
            // 00, and the high nibble of the last byte is dropped.
            byte bitOverspill = 0;
            for (int i = 0; i < cRefSpadEnables; i++)
            {
                string refByteStr = String.Format("{0:X2}", m_refSpadEnables[i]);

                // Only bytes 0 to 4 spill into a following byte; the last one has none.
                if (i < (cRefSpadEnables - 1))
                {
                    bitOverspill = (byte)("0123456789ABCDEF".IndexOf(Char.ToUpper(refByteStr[0])));
                    shiftedRefSpadByteArray[i + 1] += bitOverspill;
                }

                bitOverspill = (byte)("0123456789ABCDEF".IndexOf(Char.ToUpper(refByteStr[1])));
                // A low nibble times 16 is at most 0xF0, and the spilled-in value is at most 0x0F,
                // so adding the two never overflows a byte.
                shiftedRefSpadByteArray[i] += (byte)(bitOverspill * 16);
            }
            return shiftedRefSpadByteArray;
        }
        //*************************************
        private byte[] ShiftRefBytes(byte[] spadArrayShort)
        {
            // Create 6 byte array of zeros (short ref spad array)
            byte[] shiftedRefSpadByteArray = new byte[cRefSpadEnables].Select(i => (byte)0).ToArray();

            // Same nibble shift as the parameterless overload, applied to the given array instead
            // of the stored enables. The array must hold at least six bytes, and only the first
            // six are read.
            byte bitOverspill = 0;
            for (int i = 0; i < cRefSpadEnables; i++)
            {
                string refByteStr = String.Format("{0:X2}", spadArrayShort[i]);

                if (i < (cRefSpadEnables - 1))
                {
                    bitOverspill = (byte)("0123456789ABCDEF".IndexOf(Char.ToUpper(refByteStr[0])));
                    shiftedRefSpadByteArray[i + 1] += bitOverspill;
                }

                bitOverspill = (byte)("0123456789ABCDEF".IndexOf(Char.ToUpper(refByteStr[1])));
                shiftedRefSpadByteArray[i] += (byte)(bitOverspill * 16);
            }

            return shiftedRefSpadByteArray;
        }
        //*************************************
        private int ParseEnablesCount(byte[] spadBytes)
        {
            // Counts set bits nibble by nibble through m_hexToEnablesCountArray. For example, 0F
            // 31 gives 4 + 2 + 1 = 7, and an empty array gives 0.
            int refSpadCount = 0;
            int byteHexVal;
            for (int i = 0; i < spadBytes.Length; i++)
            {
                string byteHexStr = String.Format("{0:X2}", spadBytes[i]);
                for (int j = 0; j < cHexCharPerByte; j++)
                {
                    string hexChars = "0123456789ABCDEF";
                    byteHexVal = (byte)hexChars.IndexOf(Char.ToUpper(byteHexStr[j]));
                    refSpadCount += m_hexToEnablesCountArray[byteHexVal];
                }
            }

            return refSpadCount;
        }
        //*************************************
        public string getCalFileName(string calRootFolderPath)
        {
            // The name is built from the current local time, from day through milliseconds, and
            // the file sits directly in the root folder. save and saveMz leave it there after
            // copying it to the fixed name, so the root gathers one timestamped file per save.
            string filename = calRootFolderPath +
                                string.Format("CalData_{0}.txt", DateTime.Now.ToString("dd_MMM_yyyy_HHmm_ss_fff"));

            if (!Directory.Exists(calRootFolderPath))
            {
                Directory.CreateDirectory(calRootFolderPath);
            }

            // These literal names must match m_calFolderLUT, because CopyAndBackup copies into
            // root + m_calFolderLUT[sensor], and File.Copy needs that folder to exist.
            string calRootLeftFolderPath = calRootFolderPath + "LeftDevice\\";
            string calRootCenterFolderPath = calRootFolderPath + "CenterDevice\\";
            string calRootRightFolderPath = calRootFolderPath + "RightDevice\\";

            if (!Directory.Exists(calRootLeftFolderPath))
                Directory.CreateDirectory(calRootLeftFolderPath);

            if (!Directory.Exists(calRootCenterFolderPath))
                Directory.CreateDirectory(calRootCenterFolderPath);

            if (!Directory.Exists(calRootRightFolderPath))
                Directory.CreateDirectory(calRootRightFolderPath);

            return filename;
        }
        //*************************************
        public void save(string deviceId,
                         VL53L1_SERIAL_COMMS_DLL.RangingMode rangingMode,
                         VL53L1_SERIAL_COMMS_DLL.VL53L1Device sensor,
                         VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI roi)
        {
                      
            // The root is worked out again on every call from SensorModel.SensorId.DeviceName, so
            // a change of device name sends later saves to a different folder.
            string calRootFolderPath = Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\Calibration\\");

            string filename = getCalFileName(calRootFolderPath);

            save(filename,
                 deviceId,
                 rangingMode,
                 sensor,
                 roi);

            // load reads this fixed-name copy. The ack table is not updated here, so
            // CalDataCheckRequired rises only after a later checkExistingCalFiles flags the file
            // and a load with the check consumes the flag.
            CopyAndBackup(filename, calRootFolderPath + m_calFolderLUT[sensor], m_calFileTitleLUT[rangingMode, sensor]);

        }
        //*************************************
        public void saveMz(string deviceId,
                         VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode,
                         VL53L1_SERIAL_COMMS_DLL.VL53L1Device sensor)
        {
            // Same root and timestamped name as save, so single-zone and multi-zone saves share
            // one root folder.
            string calRootFolderPath = Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\Calibration\\");

            string filename = getCalFileName(calRootFolderPath);

            saveMzData(filename,
                 deviceId,
                 roiMode,
                 sensor);

            // The fixed name comes from m_mzCalFileTitleLUT by ROI mode, so one multi-zone file is
            // kept for each ROI mode and device.
            CopyAndBackup(filename, calRootFolderPath + m_calFolderLUT[sensor], m_mzCalFileTitleLUT[roiMode, sensor]);

        }
        //*************************************
        public float[] MzOffsetData { get { return m_mzOffsetCalData; } }
        //*************************************
        private void save(string fileName,
                          string deviceId,
                          VL53L1_SERIAL_COMMS_DLL.RangingMode rangingMode,
                          VL53L1_SERIAL_COMMS_DLL.VL53L1Device sensor,
                          VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI roi)
        {
            // Any write failure is rethrown with this method's name prefixed. A partly written
            // timestamped file may then be left on disk, and the fixed-name copy is not made.
            try
            {
                // The general section is written from the arguments, not from m_rangingMode,
                // m_sensor and m_roi. The ref SPAD, offset and xtalk sections come from the
                // fields. m_roiMode, the multi-zone data and the return enables are not written.
                IniFile file = new IniFile(fileName);

                file.WriteDataItem(cGeneralSectionStr, cRangingMode, rangingMode);
                file.WriteDataItem(cGeneralSectionStr, cVl53l1Device, sensor);
                file.WriteDataItem(cGeneralSectionStr, cDeviceIdStr, deviceId);
                file.WriteDataArray(cGeneralSectionStr, cRoiStr, roi.ToArray());
                // The calibrated flags are saved as stored, not worked out again from the
                // statuses.
                file.WriteDataItem(cGeneralSectionStr, cRefSpadsCalibratedStr, m_refSpadsCalibrated);
                file.WriteDataItem(cGeneralSectionStr, cXTalkCalibratedStr, m_xtalkCalibrated);
                file.WriteDataItem(cGeneralSectionStr, cOffsetCalibratedStr, m_offsetCalibrated);

                file.WriteDataItem(cRefSpadSectionStr, cRefSpadsCalStatusStr, m_refSpadsCalStatus);
                file.WriteDataArrayHex(cRefSpadSectionStr, cRefSpadDataStr, m_refSpadEnables);
                file.WriteDataItem(cRefSpadSectionStr, cRefSpadEnableCountStr, m_refSpadEnableCount);
                file.WriteDataItem(cRefSpadSectionStr, cRefSpadLocationStr, m_refSpadLocation);

                file.WriteDataItem(cOffsetSectionStr, cOffsetCalStatusStr, m_offsetCalStatus);
                file.WriteDataItem(cOffsetSectionStr, cInnerOffsetStr, m_innerOffset);
                file.WriteDataItem(cOffsetSectionStr, cOuterOffsetStr, m_outerOffset);
                file.WriteDataItem(cOffsetSectionStr, cRefPeakSignalCountRateStr, m_refPeakSignalCountRate_mcps);
                file.WriteDataItem(cOffsetSectionStr, cRefActualEffectiveSpadsStr, m_refActualEffectiveSpads);
                file.WriteDataItem(cOffsetSectionStr, cRefDistanceStr, m_refDistance_mm);
                file.WriteDataItem(cOffsetSectionStr, cRefReflectancePercentStr, m_refReflectancePercent);
                file.WriteDataItem(cOffsetSectionStr, cCoverglassTransmissionStr, m_coverglassTransmission);
                file.WriteDataItem(cOffsetSectionStr, cHistoGainFactorStr, m_histoGainFactor);
                file.WriteDataItem(cOffsetSectionStr, cStdRangingGainFactorStr, m_stdRangingGainFactor);

                file.WriteDataItem(cXTalkSectionStr, cXTalkCalStatusStr, m_xtalkCalStatus);
                file.WriteDataItem(cXTalkSectionStr, cXTalkPlaneOffsetStr, m_xtalkPlaneOffset_kcps);
                file.WriteDataItem(cXTalkSectionStr, cXTalkXPlaneGradientStr, m_xtalkXPlaneGradient_kcps);
                file.WriteDataItem(cXTalkSectionStr, cXTalkYPlaneGradientStr, m_xtalkYPlaneGradient_kcps);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeZoneIdStr, m_xTalkShapeZoneId);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeTimeStampStr, m_xTalkShapeTimeStamp);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeFirstBinStr, m_xTalkShapeFirstBin);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeBufferSizeStr, m_xTalkShapeBufferSize);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeNumberOfBinsStr, m_xTalkShapeNumberOfBins);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultRefPhaseStr, m_xTalkShapePhaseCalResultRefPhase);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultVcselStartStr, m_xTalkShapePhaseCalResultVcselStart);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeCalConfigVcselStartStr, m_xTalkShapeCalConfigVcselStart);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeVcselWidthStr, m_xTalkShapeVcselWidth);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeFastOscFrequencyStr, m_xTalkShapeFastOscFrequency);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeZeroDistancePhaseStr, m_xTalkShapeZeroDistancePhase);
                file.WriteDataArray(cXTalkSectionStr, cXTalkShapeShapeBinDataStr, m_xTalkShapeBinData);
            }
            catch (Exception ex)
            {
                throw new Exception(Utility.methodName() + " : " + ex.Message);
            }
        }
        //*************************************
        private void CopyAndBackup(string srcFilePath, string destFolder, string destFilename)
        {
            // Keeps one generation of history: afterwards the fixed name holds the new file and
            // .bak holds the one it replaced.
            string destFilePath = destFolder + destFilename;
            string backupFilePath = destFilePath + ".bak";
                                        
            // delete backup file if it exists
            if (File.Exists(backupFilePath))
            {
                // The old backup must go first, because File.Move throws when the target name
                // already exists.
                File.Delete(backupFilePath);
            }

            // backup file if it exists
            if (File.Exists(destFilePath))
            {
                // Moving the current file away also makes room for File.Copy, which is called
                // without overwrite and throws if the destination exists.
                File.Move(destFilePath, backupFilePath);
            }

            // copy new file
            File.Copy(srcFilePath, destFilePath);
        }
        //*************************************
        public void BackupAndDeleteFile(string srcFilePath)
        {
            // Renames the file instead of deleting it, so its data survives as .bak until the next
            // backup of the same path replaces it. A missing source file is not an error.
            string backupFilePath = srcFilePath + ".bak";
    
            // delete backup file if it exists
            if (File.Exists(backupFilePath))
            {
                File.Delete(backupFilePath);
            }

            // backup file if it exists
            if (File.Exists(srcFilePath))
            {
                File.Move(srcFilePath, backupFilePath);
            }
        }
        //*************************************
        public void loadFileInfo()
        {
            // Uses the same root and device folders as the save methods, so it finds exactly the
            // fixed-name files they produce.
            string baseFolderPath = Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\Calibration\\");
            string calFilePath;

            // The collection is replaced, not cleared. Any binding that holds the old instance
            // through CalFileInfo will not see the new entries.
            m_calFileInfo = new ObservableCollection<CalDataFile>();

            foreach (var key in m_calFileTitleLUT)
            {
                calFilePath = baseFolderPath + m_calFolderLUT[key.Key.Item2] + key.Value;
                if (System.IO.File.Exists(calFilePath))
                {
                    // A file that throws is skipped so the scan goes on. load also renames such a
                    // file to .bak, while loadMz leaves a failing file where it is.
                    try
                    {
                        // newCalDataCheck is false, so this scan does not consume the ack flags
                        // set by checkExistingCalFiles. Each load still overwrites the instance
                        // fields and m_fileLoadInfo, and the entry added next is built from that
                        // fresh m_fileLoadInfo.
                        var result = load(key.Key.Item1, key.Key.Item2, false);
                        if (result == Utility.Status.Okay)
                            m_calFileInfo.Add(new CalDataFile(m_fileLoadInfo));
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            foreach (var key in m_mzCalFileTitleLUT)
            {
                calFilePath = baseFolderPath + m_calFolderLUT[key.Key.Item2] + key.Value;
                if (System.IO.File.Exists(calFilePath))
                {
                    try
                    {
                        // loadMz records RangingMode.MultiZone and the ROI mode in m_fileLoadInfo,
                        // so multi-zone entries show that mode and not the file's stored one.
                        var result = loadMz(key.Key.Item1, key.Key.Item2, false);
                        if (result == Utility.Status.Okay)
                            m_calFileInfo.Add(new CalDataFile(m_fileLoadInfo));
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }
        //*************************************
        public ObservableCollection<CalDataFile> CalFileInfo { get { return m_calFileInfo; } }
        //*************************************
        public Utility.Status load(VL53L1_SERIAL_COMMS_DLL.RangingMode rangingMode,
                           VL53L1_SERIAL_COMMS_DLL.VL53L1Device sensor,
                           bool newCalDataCheck = true)
        {
            // Fail is returned when the fixed-name file is missing, and m_fileLoadInfo then keeps
            // its previous value.
            Utility.Status status = Utility.Status.Fail;
            
            string baseFolderPath = Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\Calibration\\");
            string calFilePath = baseFolderPath + m_calFolderLUT[sensor] + m_calFileTitleLUT[rangingMode, sensor];

            try
            {
                if (System.IO.File.Exists(calFilePath))
                {
                    // The write time is read before loading, so FileLoadInfo shows when the file
                    // was last saved.
                    var modifiedDateTime = System.IO.File.GetLastWriteTime(calFilePath);
                    // load(string) fills the fields first, so the m_roi and m_deviceIdStr passed
                    // below come from this file.
                    status = load(calFilePath);
                    m_fileLoadInfo = new FileLoadInfo(rangingMode,
                                                      sensor,
                                                      m_roi,
                                                      calFilePath,
                                                      m_deviceIdStr,
                                                      modifiedDateTime,
                                                      status);

                    // Cal Data Monitoring
                    if (status == Utility.Status.Okay)
                    {
                        // The ack is consumed once. The first successful load of a flagged file
                        // raises m_calDataCheckRequired, and later loads of the same file do not
                        // raise it again until checkExistingCalFiles flags it anew.
                        if(newCalDataCheck)
                        {
                            // Check new cal data file on success as no cal data is loaded
                            // If a new file exists, then toggle ack
                            if(m_newCalFileAckLUT[rangingMode, sensor])
                            {
                                m_newCalFileAckLUT[rangingMode, sensor] = false;
                                m_calDataCheckRequired = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A file that fails to parse is moved aside to ".bak" before the exception is
                // rethrown. Later loads for this mode and device therefore see no file and return
                // Fail instead of throwing again.
                BackupAndDeleteFile(calFilePath);
                // A bare throw keeps the original exception and its stack trace.
                throw;
                
            }

            return status;
        }
        //*************************************
        public Utility.Status loadMz(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode,
                                     VL53L1_SERIAL_COMMS_DLL.VL53L1Device sensor,
                                     bool newCalDataCheck = true)
        {
            // Unlike load, this has no catch: a parse failure propagates as it is and the file is
            // not moved to .bak.
            Utility.Status status = Utility.Status.Fail;
            string baseFolderPath = Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\Calibration\\");
            string calFilePath = baseFolderPath + m_calFolderLUT[sensor] + m_mzCalFileTitleLUT[roiMode, sensor];

            if (System.IO.File.Exists(calFilePath))
            {
                var modifiedDateTime = System.IO.File.GetLastWriteTime(calFilePath);
                status = loadMz(calFilePath);
                // Built only when the file exists, so a missing file leaves the previous
                // FileLoadInfo in place.
                m_fileLoadInfo = new FileLoadInfo(VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone,
                                                  roiMode,
                                                  sensor,
                                                  calFilePath,
                                                  m_deviceIdStr,
                                                  modifiedDateTime,
                                                  status);

                // Cal Data Monitoring
                if (status == Utility.Status.Okay)
                {
                    if(newCalDataCheck)
                    {
                        // Check new cal data file on success as no cal data is loaded
                        // If a new file exists, then toggle ack
                        if(m_mzNewCalFileAckLUT[roiMode, sensor])
                        {
                            m_mzNewCalFileAckLUT[roiMode, sensor] = false;
                            m_calDataCheckRequired = true;
                        }
                    }
                }
            }

            return status;
        }
        //*************************************
        public Utility.Status load(string fileName)
        {
            Utility.Status status = Utility.Status.Fail;

             try
             {
                // The three flags are cleared first, so a missing file returns Fail with all three
                // false, while every other field keeps its value.
                m_refSpadsCalibrated = false;
                m_xtalkCalibrated = false;
                m_offsetCalibrated = false;
                if (System.IO.File.Exists(fileName))
                {
                    // If loadFile throws part way, fields read before the failing key keep their
                    // new values and the rest keep the old ones. The error is rethrown with this
                    // method's name added to loadFile's own prefix.
                    loadFile(fileName);
                    
                    status = Utility.Status.Okay;
                }

                return status;
            }
            catch (Exception ex)
            {
                throw new Exception(Utility.methodName() + " : " + ex.Message);
            }
        }
        //*************************************
        public Utility.Status loadMz(string fileName)
        {
            Utility.Status status = Utility.Status.Fail;

            try
            {
                // Clears the ref SPAD, xtalk and multi-zone flags. m_offsetCalibrated is left
                // alone because multi-zone files keep their offset flag in m_mzOffsetCalibrated.
                m_refSpadsCalibrated = false;
                m_xtalkCalibrated = false;
                m_mzOffsetCalibrated = false;
                if (System.IO.File.Exists(fileName))
                {
                    loadMzFile(fileName);

                    status = Utility.Status.Okay;
                }

                return status;
            }
            catch (Exception ex)
            {
                throw new Exception(Utility.methodName() + " : " + ex.Message);
            }
        }
        //*************************************
        private void loadFile(string fileName)
        {
            // Keys are read from the same sections and names that save writes. The ROI array is
            // expected to hold four values, in the order left, right, top, bottom.
            try
            {
                // Each read below writes straight into a field by ref, with no staging copy, so
                // the instance changes key by key as the file is read.
                IniFile file = new IniFile(fileName);

                uint[] roiArray = new uint[4];

                file.ReadDataItem(cGeneralSectionStr, cRangingMode, ref m_rangingMode);
                file.ReadDataItem(cGeneralSectionStr, cVl53l1Device, ref m_sensor);
                file.ReadDataArray(cGeneralSectionStr, cRoiStr, ref roiArray);
                m_roi.left = roiArray[0];
                m_roi.right = roiArray[1];
                m_roi.top = roiArray[2];
                m_roi.bottom = roiArray[3];
                file.ReadDataItem(cGeneralSectionStr, cDeviceIdStr, ref m_deviceIdStr);
                // The calibrated flags come from the file and are not worked out from the statuses
                // read below.
                file.ReadDataItem(cGeneralSectionStr, cRefSpadsCalibratedStr, ref m_refSpadsCalibrated);
                file.ReadDataItem(cGeneralSectionStr, cXTalkCalibratedStr, ref m_xtalkCalibrated);
                file.ReadDataItem(cGeneralSectionStr, cOffsetCalibratedStr, ref m_offsetCalibrated);
                // Ref SPADs
                file.ReadDataItem(cRefSpadSectionStr, cRefSpadsCalStatusStr, ref m_refSpadsCalStatus);
                // The enables array is passed by ref, so whatever array ReadDataArrayHex leaves is
                // the one that RefSpadEnables and the SPAD layouts use afterwards.
                file.ReadDataArrayHex(cRefSpadSectionStr, cRefSpadDataStr, ref m_refSpadEnables);
                file.ReadDataItem(cRefSpadSectionStr, cRefSpadEnableCountStr, ref m_refSpadEnableCount);
                file.ReadDataItem(cRefSpadSectionStr, cRefSpadLocationStr, ref m_refSpadLocation);
                // Offset
                file.ReadDataItem(cOffsetSectionStr, cOffsetCalStatusStr, ref m_offsetCalStatus);
                file.ReadDataItem(cOffsetSectionStr, cInnerOffsetStr, ref m_innerOffset);
                file.ReadDataItem(cOffsetSectionStr, cOuterOffsetStr, ref m_outerOffset);
                file.ReadDataItem(cOffsetSectionStr, cRefPeakSignalCountRateStr, ref m_refPeakSignalCountRate_mcps);
                file.ReadDataItem(cOffsetSectionStr, cRefActualEffectiveSpadsStr, ref m_refActualEffectiveSpads);
                file.ReadDataItem(cOffsetSectionStr, cRefDistanceStr, ref m_refDistance_mm);
                file.ReadDataItem(cOffsetSectionStr, cRefReflectancePercentStr, ref m_refReflectancePercent);
                file.ReadDataItem(cOffsetSectionStr, cCoverglassTransmissionStr, ref m_coverglassTransmission);
                file.ReadDataItem(cOffsetSectionStr, cHistoGainFactorStr, ref m_histoGainFactor);
                file.ReadDataItem(cOffsetSectionStr, cStdRangingGainFactorStr, ref m_stdRangingGainFactor);
                // Xtalk
                file.ReadDataItem(cXTalkSectionStr, cXTalkCalStatusStr, ref m_xtalkCalStatus);
                file.ReadDataItem(cXTalkSectionStr, cXTalkPlaneOffsetStr, ref m_xtalkPlaneOffset_kcps);
                file.ReadDataItem(cXTalkSectionStr, cXTalkXPlaneGradientStr, ref m_xtalkXPlaneGradient_kcps);
                file.ReadDataItem(cXTalkSectionStr, cXTalkYPlaneGradientStr, ref m_xtalkYPlaneGradient_kcps);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeZoneIdStr, ref m_xTalkShapeZoneId);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeTimeStampStr, ref m_xTalkShapeTimeStamp);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeFirstBinStr, ref m_xTalkShapeFirstBin);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeBufferSizeStr, ref m_xTalkShapeBufferSize);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeNumberOfBinsStr, ref m_xTalkShapeNumberOfBins);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultRefPhaseStr, ref m_xTalkShapePhaseCalResultRefPhase);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultVcselStartStr, ref m_xTalkShapePhaseCalResultVcselStart);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeCalConfigVcselStartStr, ref m_xTalkShapeCalConfigVcselStart);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeVcselWidthStr, ref m_xTalkShapeVcselWidth);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeFastOscFrequencyStr, ref m_xTalkShapeFastOscFrequency);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeZeroDistancePhaseStr, ref m_xTalkShapeZeroDistancePhase);
                file.ReadDataArray(cXTalkSectionStr, cXTalkShapeShapeBinDataStr, ref m_xTalkShapeBinData);
                
            }
            catch(Exception ex)
            {
                throw new Exception(Utility.methodName() + " : " +ex.Message);
            }
        }
        //*************************************
        private void saveMzData(string fileName,
                          string deviceId,
                          VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode,
                          VL53L1_SERIAL_COMMS_DLL.VL53L1Device sensor)
        {
            // All per-ROI arrays are projected from m_mzOffsetCalFullData in the same order, so
            // index i refers to the same ROI in every key. MZ_OFFSETS_ROI_COUNT is written as the
            // length of m_mzOffsetCalData, which setMzOffsetData and loadMzFile both keep equal to
            // the ROI count.
            try
            {
                // Each projection walks m_mzOffsetCalFullData in index order and produces one
                // array per record field. The ROI id stored in each record is not written;
                // loadMzFile rebuilds it from the position.
                float[] effSpads = (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                                    select data.effectiveSpads).ToArray<float>();
                float[] medPhase = (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                                    select data.medianPhase).ToArray<float>();
                float[] medRange = (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                                    select data.medianRange).ToArray<float>();
                uint[] peakRate = (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                                   select data.peakRate).ToArray<uint>();
                float[] sigma = (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                                 select data.sigma).ToArray<float>();
                uint[] samples = (from VL53L1_SingleRoiOffsetCalData data in m_mzOffsetCalFullData
                                  select data.noSamples).ToArray<uint>();

                IniFile file = new IniFile(fileName);

                // The ranging mode is always written as MultiZone, whatever m_rangingMode holds.
                // OFFSET_CALIBRATED stores the multi-zone flag in this file.
                file.WriteDataItem(cGeneralSectionStr, cRangingMode, VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone);
                file.WriteDataItem(cGeneralSectionStr, cRoiModeStr, roiMode);
                file.WriteDataItem(cGeneralSectionStr, cVl53l1Device, sensor);
                file.WriteDataItem(cGeneralSectionStr, cDeviceIdStr, deviceId);
                file.WriteDataItem(cGeneralSectionStr, cRefSpadsCalibratedStr, m_refSpadsCalibrated);
                file.WriteDataItem(cGeneralSectionStr, cXTalkCalibratedStr, m_xtalkCalibrated);
                file.WriteDataItem(cGeneralSectionStr, cOffsetCalibratedStr, m_mzOffsetCalibrated);

                file.WriteDataArrayHex(cRefSpadSectionStr, cRefSpadDataStr, m_refSpadEnables);
                file.WriteDataItem(cRefSpadSectionStr, cRefSpadEnableCountStr, m_refSpadEnableCount);
                file.WriteDataItem(cRefSpadSectionStr, cRefSpadLocationStr, m_refSpadLocation);
                file.WriteDataItem(cRefSpadSectionStr, cRefSpadsCalStatusStr, m_refSpadsCalStatus);

                file.WriteDataItem(cOffsetSectionStr, cOffsetCalStatusStr, m_mzOffsetCalStatus);
                file.WriteDataItem(cOffsetSectionStr, cMzOffsetRoiCountStr, (uint)m_mzOffsetCalData.Length);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetStr, m_mzOffsetCalData);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetEffSpadsStr, effSpads);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetMedPhaseStr, medPhase);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetMedRangeStr, medRange);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetSamplesStr, samples);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetPeakRateStr, peakRate);
                file.WriteDataArray(cOffsetSectionStr, cMzOffsetSigmaStr, sigma);

                file.WriteDataItem(cXTalkSectionStr, cXTalkCalStatusStr, m_xtalkCalStatus);
                file.WriteDataItem(cXTalkSectionStr, cXTalkPlaneOffsetStr, m_xtalkPlaneOffset_kcps);
                file.WriteDataItem(cXTalkSectionStr, cXTalkXPlaneGradientStr, m_xtalkXPlaneGradient_kcps);
                file.WriteDataItem(cXTalkSectionStr, cXTalkYPlaneGradientStr, m_xtalkYPlaneGradient_kcps);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeZoneIdStr, m_xTalkShapeZoneId);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeTimeStampStr, m_xTalkShapeTimeStamp);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeFirstBinStr, m_xTalkShapeFirstBin);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeBufferSizeStr, m_xTalkShapeBufferSize);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeNumberOfBinsStr, m_xTalkShapeNumberOfBins);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultRefPhaseStr, m_xTalkShapePhaseCalResultRefPhase);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultVcselStartStr, m_xTalkShapePhaseCalResultVcselStart);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeCalConfigVcselStartStr, m_xTalkShapeCalConfigVcselStart);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeVcselWidthStr, m_xTalkShapeVcselWidth);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeFastOscFrequencyStr, m_xTalkShapeFastOscFrequency);
                file.WriteDataItem(cXTalkSectionStr, cXTalkShapeZeroDistancePhaseStr, m_xTalkShapeZeroDistancePhase);
                file.WriteDataArray(cXTalkSectionStr, cXTalkShapeShapeBinDataStr, m_xTalkShapeBinData);
            }
            catch (Exception ex)
            {
                throw new Exception(Utility.methodName() + " : " + ex.Message);
            }
        }
        //*************************************
        private void loadMzFile(string fileName)
        {
            try
            {
                IniFile file = new IniFile(fileName);

                float[] effSpads, medPhase, medRange, sigma;
                uint[] samples, peakRate;

                // RANGING_MODE is read into m_rangingMode. Files written by saveMzData always hold
                // MultiZone here.
                file.ReadDataItem(cGeneralSectionStr, cRangingMode, ref m_rangingMode);
                file.ReadDataItem(cGeneralSectionStr, cVl53l1Device, ref m_sensor);
                file.ReadDataItem(cGeneralSectionStr, cDeviceIdStr, ref m_deviceIdStr);
                // This format reads ROI_MODE and not the ROI array, so m_roi keeps whatever it
                // held before.
                file.ReadDataItem(cGeneralSectionStr, cRoiModeStr, ref m_roiMode);
                file.ReadDataItem(cGeneralSectionStr, cRefSpadsCalibratedStr, ref m_refSpadsCalibrated);
                file.ReadDataItem(cGeneralSectionStr, cXTalkCalibratedStr, ref m_xtalkCalibrated);
                file.ReadDataItem(cGeneralSectionStr, cOffsetCalibratedStr, ref m_mzOffsetCalibrated);

                // Ref SPADs
                file.ReadDataItem(cRefSpadSectionStr, cRefSpadsCalStatusStr, ref m_refSpadsCalStatus);
                file.ReadDataArrayHex(cRefSpadSectionStr, cRefSpadDataStr, ref m_refSpadEnables);
                file.ReadDataItem(cRefSpadSectionStr, cRefSpadEnableCountStr, ref m_refSpadEnableCount);
                file.ReadDataItem(cRefSpadSectionStr, cRefSpadLocationStr, ref m_refSpadLocation);

                // The ROI count must be read before the offset arrays, because it sizes them.
                // Every multi-zone array in the file is expected to hold this many entries.
                file.ReadDataItem(cOffsetSectionStr, cMzOffsetRoiCountStr, ref m_roiCount);
                // These are new arrays, so the old MzOffsetData array is no longer the stored one,
                // and callers still holding it keep the old values.
                m_mzOffsetCalData = new float[m_roiCount];
                effSpads = new float[m_roiCount];
                medPhase = new float[m_roiCount];
                medRange = new float[m_roiCount];
                samples = new uint[m_roiCount];
                peakRate = new uint[m_roiCount];
                sigma = new float[m_roiCount];

                // Offset
                file.ReadDataItem(cOffsetSectionStr, cOffsetCalStatusStr, ref m_mzOffsetCalStatus);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetStr, ref m_mzOffsetCalData);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetEffSpadsStr, ref effSpads);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetMedPhaseStr, ref medPhase);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetMedRangeStr, ref medRange);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetSamplesStr, ref samples);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetPeakRateStr, ref peakRate);
                file.ReadDataArray(cOffsetSectionStr, cMzOffsetSigmaStr, ref sigma);

                // The per-ROI records are rebuilt with the loop index as the ROI id. Their range
                // offsets are taken from the MZ_OFFSETS array.
                m_mzOffsetCalFullData = new VL53L1_SingleRoiOffsetCalData[m_roiCount];
                // For example, with an ROI count of 4 the loop builds records with ids 0 to 3, and
                // record 2 takes entry 2 of every array read above.
                for(int j=0;j<m_roiCount;j++)
                {
                    m_mzOffsetCalFullData[j] = 
                        new VL53L1_SingleRoiOffsetCalData((uint)j, 
                                                          effSpads[j], 
                                                          medPhase[j], 
                                                          medRange[j], 
                                                          samples[j], 
                                                          peakRate[j], 
                                                          m_mzOffsetCalData[j], 
                                                          sigma[j]);
                }
                
                // Xtalk
                file.ReadDataItem(cXTalkSectionStr, cXTalkCalStatusStr, ref m_xtalkCalStatus);
                file.ReadDataItem(cXTalkSectionStr, cXTalkPlaneOffsetStr, ref m_xtalkPlaneOffset_kcps);
                file.ReadDataItem(cXTalkSectionStr, cXTalkXPlaneGradientStr, ref m_xtalkXPlaneGradient_kcps);
                file.ReadDataItem(cXTalkSectionStr, cXTalkYPlaneGradientStr, ref m_xtalkYPlaneGradient_kcps);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeZoneIdStr, ref m_xTalkShapeZoneId);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeTimeStampStr, ref m_xTalkShapeTimeStamp);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeFirstBinStr, ref m_xTalkShapeFirstBin);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeBufferSizeStr, ref m_xTalkShapeBufferSize);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeNumberOfBinsStr, ref m_xTalkShapeNumberOfBins);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultRefPhaseStr, ref m_xTalkShapePhaseCalResultRefPhase);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapePhaseCalResultVcselStartStr, ref m_xTalkShapePhaseCalResultVcselStart);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeCalConfigVcselStartStr, ref m_xTalkShapeCalConfigVcselStart);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeVcselWidthStr, ref m_xTalkShapeVcselWidth);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeFastOscFrequencyStr, ref m_xTalkShapeFastOscFrequency);
                file.ReadDataItem(cXTalkSectionStr, cXTalkShapeZeroDistancePhaseStr, ref m_xTalkShapeZeroDistancePhase);
                file.ReadDataArray(cXTalkSectionStr, cXTalkShapeShapeBinDataStr, ref m_xTalkShapeBinData);
             }
            catch (Exception ex)
            {
                throw new Exception(Utility.methodName() + " : " + ex.Message);
            }
        }
        //*************************************
        public int RefSpadCalStatus { get { return m_refSpadsCalStatus; } set { m_refSpadsCalStatus = value; } }
        /// <summary>
        /// Status setters change only the status. The matching calibrated flag is not worked out
        /// again here, unlike in the set*Data methods.
        /// </summary>
        public int XTalkCalStatus { get { return m_xtalkCalStatus; } set { m_xtalkCalStatus = value; } }
        public int OffsetCalStatus { get { return m_offsetCalStatus; } set { m_offsetCalStatus = value; } }
        public int MzOffsetCalStatus { get { return m_mzOffsetCalStatus; } set { m_mzOffsetCalStatus = value; } }
        //*************************************
        public int RefSpadsCalStatus { get { return m_refSpadsCalStatus; } set { m_refSpadsCalStatus = value; } }
        /// <summary>
        /// RefSpadCalStatus and RefSpadsCalStatus both read and write m_refSpadsCalStatus, so the
        /// two names can be used interchangeably. The flag setters here change only the flag, never
        /// the status.
        /// </summary>
        public bool XTalkCalibrated { get { return m_xtalkCalibrated; } set { m_xtalkCalibrated = value; } }
        public bool OffsetCalibrated { get { return m_offsetCalibrated; } set { m_offsetCalibrated = value; } }
        /// <summary>
        /// MzOffsetCalibrated is saved under OFFSET_CALIBRATED in multi-zone files, and loadMzFile
        /// reads it back from that key.
        /// </summary>
        public bool MzOffsetCalibrated { get { return m_mzOffsetCalibrated; } set { m_mzOffsetCalibrated = value; } }
        public bool RefSpadsCalibrated { get { return m_refSpadsCalibrated; } set { m_refSpadsCalibrated = value; } }
        //*************************************
        public bool CalDataCheckRequired { get { return m_calDataCheckRequired; } set { m_calDataCheckRequired = value; } }
        //*************************************
        public uint RoiCount { get { return m_roiCount; } }
        //*************************************
        public FileLoadInfo FileLoadData { get { return m_fileLoadInfo; } }
        //*************************************
    }
}
