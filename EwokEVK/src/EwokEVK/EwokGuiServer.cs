/*
 * Serves COM automation calls by moving each one onto the WPF dispatcher. There it takes the main
 * window and either acts on it directly or builds a window message and passes it straight to
 * TestController.ExecuteCommand. Text arguments are copied into unmanaged memory for that one call
 * and freed afterwards, and float arguments travel as their bit pattern in wParam. Range data is
 * read from the shared RangeFinder and copied into EwokRangeData results.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using API;

namespace EwokEVK
{
    /// <summary>
    /// The COM automation server: EwokApp registers this class for COM clients while the program
    /// runs. Each call is carried to the main window on its dispatcher; the calls that have a window
    /// message go through TestController, as a message from another program would.
    /// </summary>
    [ComVisible(true)]
    [Guid("01051244-D623-40D3-B8AC-69D310977E28")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EwokGuiServer : IVL53L1GuiServer
    {
        private static T onWindow<T>(Func<EwokApp, T> call)
        {
            // Dispatcher.Invoke runs the call on the UI thread and blocks until it returns, so COM
            // calls reach the window only through that thread. The window is taken from
            // Application.Current.MainWindow at the time of each call.
            return Application.Current.Dispatcher.Invoke(() => call((EwokApp)Application.Current.MainWindow));
        }

        private static void onWindow(Action<EwokApp> call)
        {
            // The action is wrapped in a Func that returns a dummy true, so both overloads share
            // the same Invoke path.
            onWindow(window => { call(window); return true; });
        }

        /// <summary>
        /// Passes a command to TestController.ExecuteCommand; a text argument goes in a
        /// COPYDATASTRUCT at lParam, as the message senders pass it.
        /// </summary>
        private static void send(TestController.Commands command, int wParam = 0, string text = null)
        {
            onWindow(window =>
            {
                IntPtr lParam = IntPtr.Zero;
                try
                {
                    if (text != null)
                    {
                        // cbData counts the characters plus one for the terminating zero, so "abc"
                        // gives 4. lpData is marshalled as an ANSI string (LPStr).
                        MessageHelper.COPYDATASTRUCT cds = new MessageHelper.COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = text.Length + 1, lpData = text };
                        lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
                        // StructureToPtr makes an unmanaged copy of the string for lpData.
                        // fDeleteOld is false because the newly allocated block holds nothing to
                        // free yet.
                        Marshal.StructureToPtr(cds, lParam, false);
                    }
                    bool handled = false;
                    // The window's own handle is passed, as the window hook would pass it. handled
                    // is required by the signature but is not read afterwards.
                    TestController.ExecuteCommand(new WindowInteropHelper(window).Handle, (int)command, (IntPtr)wParam, lParam, ref handled);
                }
                finally
                {
                    if (lParam != IntPtr.Zero)
                    {
                        // DestroyStructure frees the unmanaged string made for lpData, and
                        // FreeHGlobal frees the block itself. This runs even when ExecuteCommand
                        // throws.
                        Marshal.DestroyStructure(lParam, typeof(MessageHelper.COPYDATASTRUCT));
                        Marshal.FreeHGlobal(lParam);
                    }
                }
            });
        }

        private static EwokRangeData toEwokRangeData(RangeData rangeData)
        {
            // Copies one range entry: the object and ROI ids are cast to int, and
            // xtalkPlaneOffset_kcps becomes dynamicXTalk_kcps.
            return new EwokRangeData
            {
                count = rangeData.count,
                objectId = (int)rangeData.objectId,
                roi = (int)rangeData.roiId,
                trueRange_cm = rangeData.trueRange_cm,
                signalRate_Mcps = rangeData.signalRate_Mcps,
                ambientRate_Mcps = rangeData.ambientRate_Mcps,
                dynamicXTalk_kcps = rangeData.xtalkPlaneOffset_kcps
            };
        }

        public void Run() { onWindow(window => { window.Activate(); }); }
        public void TestBegin(string testId) { send(TestController.Commands.TestBegin, 0, testId); }
        public void InsertTestMsg(string testMsg) { send(TestController.Commands.InsertTestMsg, 0, testMsg); }
        public void TestEnd() { send(TestController.Commands.TestEnd); }
        public void StartRanging() { send(TestController.Commands.StartRanging); }
        public void StopRanging() { send(TestController.Commands.StopRanging); }

        public EwokRangeData GetRangeData()
        {
            // Returns the first entry of the latest frame, read on the UI thread like the window
            // calls.
            return onWindow(window => toEwokRangeData(SensorModel.RangeFinder.GetRangeFinder().LastRangeData[0]));
        }

        public EwokRangeData[] GetMzRangeData(int roiCount)
        {
            // Take returns at most roiCount entries. Asking for 16 when the frame holds 4 gives 4,
            // and a count of 0 or below gives an empty array.
            return onWindow(window => SensorModel.RangeFinder.GetRangeFinder().LastRangeData.Take(roiCount).Select(toEwokRangeData).ToArray());
        }

        public void LoadSettings(string fname) { send(TestController.Commands.LoadSettings, 0, fname); }
        public void EnableDataLog() { send(TestController.Commands.EnableDataLog); }
        public void DisableDataLog() { send(TestController.Commands.DisableDataLog); }
        public void SetMode(int mode) { send(TestController.Commands.RangingMode, mode); }
        public void SetMzDisplayMode(int mode) { send(TestController.Commands.MzDisplayMode, mode); }
        public void SetRoiMode(int roiMode) { send(TestController.Commands.MzRoiMode, roiMode); }
        public void SetOutputMode(int mode) { send(TestController.Commands.OutputMode, mode); }
        public void Exit() { send(TestController.Commands.Close); }
        /// <summary>
        /// Close only closes the model's communications and leaves the window open; Exit sends
        /// TestController's Close command instead.
        /// </summary>
        public void Close() { onWindow(window => { window.SensorSystem.closeComms(); }); }
        public void Open() { onWindow(window => { window.SensorSystem.detectDevice(); }); }
        public bool Online() { return onWindow(window => !window.SensorSystem.Offline); }
        public void CalRefSpadsSetup() { send(TestController.Commands.CalRefSpadsSetup); }
        public void CalXTalkSetup() { send(TestController.Commands.CalXTalkSetup); }
        public void CalOffsetSetup(int targetHeight) { send(TestController.Commands.CalOffsetSetup, targetHeight); }
        public void CalExecute(int maxTime_ms) { send(TestController.Commands.CalExecute, maxTime_ms); }
        public void CalRead() { send(TestController.Commands.CalRead); }
        public void CalSave() { send(TestController.Commands.CalSave); }
        public void ThresholdSelect(int detectionMode) { send(TestController.Commands.ThresholdSelect, detectionMode); }
        public void RangeThresholdMode(int threshMode) { send(TestController.Commands.RangeThresholdMode, threshMode); }
        public void SignalThresholdMode(int detectionMode) { send(TestController.Commands.SignalThresholdMode, detectionMode); }
        public void RangeThresholdMin(int min) { send(TestController.Commands.RangeThresholdMin, min); }
        public void RangeThresholdMax(int max) { send(TestController.Commands.RangeThresholdMax, max); }
        /// <summary>
        /// The float's four bytes are reinterpreted as an int so they fit in wParam unchanged; for
        /// example, 1.0f travels as 0x3F800000. Turning that int back into bytes gives the same
        /// float.
        /// </summary>
        public void SignalThresholdMin(float min) { send(TestController.Commands.SignalThresholdMin, BitConverter.ToInt32(BitConverter.GetBytes(min), 0)); }
        public void SignalThresholdMax(float max) { send(TestController.Commands.SignalThresholdMax, BitConverter.ToInt32(BitConverter.GetBytes(max), 0)); }
        public void EnableDynamicXTalk(int enable) { send(TestController.Commands.EnableDynamicXTalk, enable); }
        public void SetTimingBudget(int timingBudget_ms) { send(TestController.Commands.TimingBudget, timingBudget_ms); }
        public void SetRoiLeft(int roiLeft) { send(TestController.Commands.RoiLeft, roiLeft); }
        public void SetRoiRight(int roiRight) { send(TestController.Commands.RoiRight, roiRight); }
        public void SetRoiBottom(int roiBottom) { send(TestController.Commands.RoiBottom, roiBottom); }
        public void SetRoiTop(int roiTop) { send(TestController.Commands.RoiTop, roiTop); }
    }
}
