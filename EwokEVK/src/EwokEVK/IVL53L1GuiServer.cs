/*
 * Declares the COM-visible command set through which a driver or script controls the GUI. It
 * covers test logging, opening and closing, starting and stopping ranging, reading results,
 * calibration, thresholds, timing budget and the region of interest. The interface itself sets no
 * order of calls.
 */
using System.Runtime.InteropServices;

namespace EwokEVK
{
    /// <summary>
    /// Main Interface of the GUI controller(driver/interface will controll the GUI trough this interface)
    /// </summary>
    [Guid("01051244-D623-40D3-B8AC-69D310977E27")]
    [ComVisible(true)]
    public interface IVL53L1GuiServer
    {
        void Run();
        void TestBegin(string testId);
        void InsertTestMsg(string testMsg);
        void TestEnd();
        void StartRanging();
        void StopRanging();
        EwokRangeData GetRangeData();
        /// <summary>
        /// Unlike GetRangeData, which returns one struct, this returns an array and takes roiCount
        /// from the caller.
        /// </summary>
        EwokRangeData[] GetMzRangeData(int roiCount);
        void LoadSettings(string fname);
        void EnableDataLog();
        void DisableDataLog();
        void SetMode(int mode);
        void SetMzDisplayMode(int mode);
        void SetRoiMode(int roiMode);
        void SetOutputMode(int mode);
        void Exit();
        void Close();
        void Open();
        bool Online();
        void CalRefSpadsSetup();
        void CalXTalkSetup();
        void CalOffsetSetup(int targetHeight);
        void CalExecute(int maxTime_ms);
        void CalRead();
        void CalSave();
        void ThresholdSelect(int detectionMode);
        void RangeThresholdMode(int threshMode);
        void SignalThresholdMode(int detectionMode);
        void RangeThresholdMin(int min);
        void RangeThresholdMax(int max);
        /// <summary>
        /// Only the two signal threshold setters take float; every other setting is passed as int.
        /// </summary>
        void SignalThresholdMin(float min);
        void SignalThresholdMax(float max);
        /// <summary>
        /// The enable flag is an int, not a bool.
        /// </summary>
        void EnableDynamicXTalk(int enable);
        void SetTimingBudget(int timingBudget_ms);
        void SetRoiLeft(int roiLeft);
        void SetRoiRight(int roiRight);
        void SetRoiBottom(int roiBottom);
        void SetRoiTop(int roiTop);
    }
}
