/*
 * Static dispatcher for a remote-control protocol: other programs post numbered window messages,
 * and ExecuteCommand turns each one into a call on the EwokApp main window or a write to its range
 * settings. Control runs down one long if-else chain keyed on the Commands values; at most one
 * branch runs per message. Parameters come from wParam, read as an integer code, a plain number or
 * the raw bits of a float, or from lParam, read as a COPYDATASTRUCT whose lpData carries a string.
 * The nested enums supply the integer codes that senders use for modes, and the class keeps no
 * state of its own between messages.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Interop;                   // HwndSource
using System.Runtime.InteropServices;           // Marshal
using System.Windows.Input;
using System.Runtime.CompilerServices;          // ConditionalWeakTable
using Microsoft.Win32;

namespace EwokEVK
{
    /// <summary>
    /// Maps the numeric window messages in Commands onto actions of the main EwokApp window and its
    /// range settings.
    /// </summary>
    public static class TestController
    {
        /// <summary>
        /// Message numbers received by ExecuteCommand. The numbers are not contiguous (50182 and
        /// 50183 are unused), so a new command needs its own explicit value and a matching branch
        /// in ExecuteCommand.
        /// </summary>
        public enum Commands : int
        {
            /// <summary>
            /// Carries no parameters; the hook calls startRanging on the main window and then
            /// refreshes command state.
            /// </summary>
            StartRanging = 50177,
            /// <summary>
            /// The counterpart of StartRanging, handled the same way but calling stopRanging.
            /// </summary>
            StopRanging = 50178,
            /// <summary>
            /// Expects lParam to point to a COPYDATASTRUCT, which the hook reads into memory.
            /// </summary>
            LoadSettings = 50179,
            /// <summary>
            /// No parameters; turns on data logging through the main window.
            /// </summary>
            EnableDataLog = 50180,
            /// <summary>
            /// No parameters; turns off data logging through the main window.
            /// </summary>
            DisableDataLog = 50181,
            /// <summary>
            /// No parameters; the hook calls shutDown on the main window.
            /// </summary>
            Close = 50184,
            /// <summary>
            /// lParam points to a COPYDATASTRUCT holding the folder path, and wParam carries the
            /// log count, so this one message sets both.
            /// </summary>
            DataLogFolderStr = 50185,
            /// <summary>
            /// The integer codes here match the declaration order of Mode, which ExecuteCommand
            /// compares against; reordering Mode changes what each code means.
            /// </summary>
            RangingMode = 50186,        // WPARAM : 0 = Default, 1 = Mz, 2 = Autonomous, 3 = Lite, 4 = Calibrate
            /// <summary>
            /// Codes follow the declaration order of MzDisplayMode: Array is 0, Display3D is 1,
            /// HeatMap is 2.
            /// </summary>
            MzDisplayMode = 50187,      // WPARAM : 0 = Array, 1 = Display3D, 2 = HeatMap
            /// <summary>
            /// The codes are compared against this class's MzRoiMode enum, and each match is
            /// written to the API RoiMode member with the same name.
            /// </summary>
            MzRoiMode = 50188,          // WPARAM : 0 = 2x2, 1 = 3x3, 2 = 4x4, 3 = 10x10
            /// <summary>
            /// The codes are compared against this class's OutputMode enum and mapped by name onto
            /// the API OutputMode values.
            /// </summary>
            OutputMode = 50189,         // WPARAM : 0 = All, 1 = Nearest, 2 = Strongest
            /// <summary>
            /// wParam is cast to Int32 and stored in the TimingBudget setting without any scaling.
            /// </summary>
            TimingBudget = 50190,       // WPARAM : ms
            /// <summary>
            /// Each ROI edge has its own message, so a sender that wants to change the whole ROI
            /// sends four messages, and each edge takes effect as its message arrives.
            /// </summary>
            RoiLeft = 50191,            // WPARAM spads
            /// <summary>
            /// Written to the RoiRight setting, handled the same way as RoiLeft.
            /// </summary>
            RoiRight = 50192,           // WPARAM spads
            /// <summary>
            /// Written to the RoiBottom setting, handled the same way as RoiLeft.
            /// </summary>
            RoiBottom = 50193,          // WPARAM spads
            /// <summary>
            /// Written to the RoiTop setting, handled the same way as RoiLeft.
            /// </summary>
            RoiTop = 50194,             // WPARAM spads
            /// <summary>
            /// Sets only the count; the data log folder is left as it was.
            /// </summary>
            DataLogCount = 50195,       // WPARAM : number of ranges to acquire
            /// <summary>
            /// No parameters; calls calRefSpadsSetup on the main window.
            /// </summary>
            CalRefSpadsSetup = 50196,
            /// <summary>
            /// No parameters; calls calXTalkSetup on the main window.
            /// </summary>
            CalXTalkSetup  = 50197,
            /// <summary>
            /// The height is stored in the OffsetCalHeight setting before the offset setup runs.
            /// </summary>
            CalOffsetSetup = 50198,       // WPARAM : target height ( mm) 
            /// <summary>
            /// No parameters; calls calExecute on the main window.
            /// </summary>
            CalExecute = 50199,
            /// <summary>
            /// No parameters; calls calRead on the main window.
            /// </summary>
            CalRead = 50200,
            /// <summary>
            /// No parameters; calls calSave on the main window.
            /// </summary>
            CalSave = 50201,
            /// <summary>
            /// The node name arrives as the lpData string of a COPYDATASTRUCT at lParam.
            /// </summary>
            TestBegin = 50202,          // LPARAM - Name of XML node
            /// <summary>
            /// Like TestBegin, the text arrives through a COPYDATASTRUCT at lParam.
            /// </summary>
            InsertTestMsg = 50203,      // LPARAM - Message to write to data log
            /// <summary>
            /// Calls testEnd on the main window.
            /// </summary>
            TestEnd = 50204,            // No Params
            /// <summary>
            /// Validity is checked against the API ThresholdDetectionMode enum rather than a local
            /// enum, so the accepted codes are whatever values that enum defines.
            /// </summary>
            ThresholdSelect = 50205,     // WPARAM 0 = Proximity, 1 = Phase, 2 = Raw, 3 = Crosstalk
            /// <summary>
            /// Stored in the DistanceThresholdMode setting after an Enum.IsDefined check against
            /// the API ThresholdMode.
            /// </summary>
            RangeThresholdMode = 50206,  // WPARAM : 0 Outside, 1 Inside, 2 LessThan, 3 GreaterThan, 4 GreaterThanOrEqual - enabled for Proximity and Phase
            /// <summary>
            /// Stored in the RateThresholdMode setting and checked against the same API
            /// ThresholdMode enum as RangeThresholdMode.
            /// </summary>
            SignalThresholdMode = 50207,  // WPARAM : 0 Outside, 1 Inside, 2 LessThan, 3 GreaterThan, 4 GreaterThanOrEqual - Raw and Crosstalk modes
            /// <summary>
            /// Stored in the DistanceThresholdLow setting, with the default override turned on
            /// first.
            /// </summary>
            RangeThresholdMin = 50208,  // WPARAM : int32 - Proximity and Phase Range only
            /// <summary>
            /// Stored in the DistanceThresholdHigh setting; no check against RangeThresholdMin is
            /// made here.
            /// </summary>
            RangeThresholdMax = 50209,  // WPARAM : int32 - Proximity and Phase Range only
            /// <summary>
            /// Stored in RateThresholdLowMcps after the wParam bits are reinterpreted as a float.
            /// </summary>
            SignalThresholdMin = 50210, // WPARAM : floatbits32 - ALL modes
            /// <summary>
            /// Stored in RateThresholdHighMcps with the same bit reinterpretation as
            /// SignalThresholdMin.
            /// </summary>
            SignalThresholdMax = 50211,  // WPARAM : floatbits32 - ALL modes
            /// <summary>
            /// Written to the SmudgeDetectionOn setting as a bool.
            /// </summary>
            EnableDynamicXTalk = 50212,  // WPARAM 0 = Disable, 1 = Enable
        };

        /// <summary>
        /// Declaration order gives the integer codes used by the RangingMode message (Default = 0
        /// ... Calibrate = 4); insert new members only at the end.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Code 0.
            /// </summary>
            Default,
            /// <summary>
            /// Code 1; selects the multi-zone ranging tab.
            /// </summary>
            Mz,
            /// <summary>
            /// Code 2.
            /// </summary>
            Autonomous,
            /// <summary>
            /// Code 3.
            /// </summary>
            Lite,
            /// <summary>
            /// Code 4; selects the calibration tab.
            /// </summary>
            Calibrate,
        };

        /// <summary>
        /// Declaration order gives the MzDisplayMode message codes; Array maps to the numerical
        /// display.
        /// </summary>
        public enum MzDisplayMode
        {
            /// <summary>
            /// Code 0; written to the setting as Mode3Display.RoiArray.
            /// </summary>
            Array,
            /// <summary>
            /// Code 1; written to the setting as Mode3Display.DepthMap3D.
            /// </summary>
            Display3D,
            /// <summary>
            /// Code 2; written to the setting as Mode3Display.HeatMap.
            /// </summary>
            HeatMap
        };

        /// <summary>
        /// Declaration order gives the MzRoiMode message codes (Roi2x2 = 0 ... Roi10x10 = 3).
        /// </summary>
        public enum MzRoiMode
        {
            /// <summary>
            /// Code 0; maps to the API RoiMode.Roi2x2.
            /// </summary>
            Roi2x2,
            /// <summary>
            /// Code 1; maps to the API RoiMode.Roi3x3.
            /// </summary>
            Roi3x3,
            /// <summary>
            /// Code 2; maps to the API RoiMode.Roi4x4.
            /// </summary>
            Roi4x4,
            /// <summary>
            /// Code 3; maps to the API RoiMode.Roi10x10.
            /// </summary>
            Roi10x10
        };

        /// <summary>
        /// Declaration order gives the OutputMode message codes (All = 0, Nearest = 1, Strongest =
        /// 2).
        /// </summary>
        public enum OutputMode
        {
            /// <summary>
            /// Code 0; maps to the API OutputMode.All.
            /// </summary>
            All,
            /// <summary>
            /// Code 1; maps to the API OutputMode.Nearest.
            /// </summary>
            Nearest,
            /// <summary>
            /// Code 2; maps to the API OutputMode.Strongest.
            /// </summary>
            Strongest
        };

        /// <summary>
        /// Window-message hook for commands sent by other programs. Each branch recovers the main
        /// window from hWnd's root visual, so the hook must be attached to the EwokApp window; any
        /// other root visual makes the cast throw. The return value is always IntPtr.Zero, and
        /// handled is never set, so every message, including these, also goes on to the window's
        /// default processing.
        /// </summary>
        public static IntPtr ExecuteCommand(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)Commands.StartRanging)
            {
                // WPF calls window-message hooks on the window's dispatcher thread, so
                // startRanging and the controls it touches run on the UI thread.
                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                // Ranging starts before the requery below, so the refreshed CanExecute results
                // already see the ranging state.
                MainWindow.startRanging();

                // Makes WPF re-run CanExecute on its commands, so buttons tied to the ranging
                // state update without waiting for user input.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
            else
                if (msg == (int)Commands.StopRanging)
                {
                    // The window is looked up the same way as for StartRanging.
                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                    // Stops ranging through the main window; the message carries no parameters.
                    MainWindow.stopRanging();

                    // Done after stopRanging so that commands which depend on ranging are
                    // re-enabled or disabled to match the new state.
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
                else
                    if (msg == (int)Commands.LoadSettings)
                    {
                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                        // The COPYDATASTRUCT is read from lParam, but nothing further is done with
                        // it in this branch.
                        MessageHelper.COPYDATASTRUCT cds = (MessageHelper.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(MessageHelper.COPYDATASTRUCT));
                    }
                    else
                        if (msg == (int)Commands.EnableDataLog)
                        {
                            // Both data log branches ignore wParam and lParam.
                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                            // Turning the log on is a single call; the folder and count come from
                            // DataLogFolderStr or DataLogCount messages.
                            MainWindow.enableDataLog();
                        }
                        else
                            if (msg == (int)Commands.DisableDataLog)
                            {
                                // Looked up as in the other branches, even though this message
                                // carries no data.
                                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                // Turns off logging; the folder and count set by earlier messages
                                // are not touched here.
                                MainWindow.disableDataLog();
                            }
                            else
                                if (msg == (int)Commands.DataLogFolderStr)
                                {
                                    // The folder path arrives as a COPYDATASTRUCT at lParam, and
                                    // wParam carries the number of ranges to log, so one message
                                    // sets both the folder and the count.
                                    MessageHelper.COPYDATASTRUCT cds = (MessageHelper.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(MessageHelper.COPYDATASTRUCT));
                                    // The structure is read from lParam before the window is
                                    // looked up; the order does not matter because neither step
                                    // depends on the other.
                                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                    // The lpData string from the marshalled structure becomes the
                                    // folder path as it is, with no trimming or checking here.
                                    MainWindow.DataLogFolderPathString = cds.lpData;
                                    // The count uses the same IntPtr-to-int cast as the other
                                    // integer branches; for example, wParam 100 asks for 100
                                    // ranges.
                                    MainWindow.setDataLogCount((int)wParam);
                                }
                                else
                                    if (msg == (int)Commands.DataLogCount)
                                    {
                                        // Same lookup as the other branches; no lParam data is
                                        // read here.
                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                        // For example, wParam 500 sets a count of 500 and leaves
                                        // the log folder unchanged.
                                        MainWindow.setDataLogCount((int)wParam);
                                    }
                                else
                                    if (msg == (int)Commands.Close)
                                    {
                                        // Closing goes through the main window rather than being
                                        // handled in the hook.
                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                        // After shutDown returns, control still reaches the
                                        // IntPtr.Zero return at the end of the method.
                                        MainWindow.shutDown();
                                    }
                                    else
                                        if (msg == (int)Commands.RangingMode)
                                        {
                                            // The window is needed to switch tabs; this message
                                            // changes no settings directly.
                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                            // Casting IntPtr to Int32 throws OverflowException on
                                            // a 64-bit process if wParam does not fit in 32 bits.
                                            // A value that matches no Mode is ignored and the
                                            // current tab is kept.
                                            Int32 val = (Int32)wParam;
                                            // The codes are tested in the order Default, Mz,
                                            // Calibrate, Lite, Autonomous; because each code
                                            // matches exactly one member, the order does not
                                            // change the result, so wParam 4 skips the first two
                                            // tests and selects the calibration tab.
                                            if (val == (Int32)Mode.Default)
                                            {
                                                // Default mode uses the multi-object ranging tab;
                                                // Lite uses the plain ranging tab and Autonomous
                                                // uses the threshold tab.
                                                MainWindow.CurrentTab = MainWindow.tabItemMultiObjRanging;
                                            }
                                            else
                                                if (val == (Int32)Mode.Mz)
                                                {
                                                    // Code 1 selects the multi-zone tab.
                                                    MainWindow.CurrentTab = MainWindow.tabItemMultiZoneRanging;
                                                }
                                                else
                                                    if (val == (Int32)Mode.Calibrate)
                                                    {
                                                        // Code 4 selects the calibration tab.
                                                        MainWindow.CurrentTab = MainWindow.tabItemCalibration;
                                                    }
                                                    else
                                                        if (val == (Int32)Mode.Lite)
                                                        {
                                                            // Code 3 selects the plain ranging tab.
                                                            MainWindow.CurrentTab = MainWindow.tabItemRanging;
                                                        }
                                                        else
                                                            if (val == (Int32)Mode.Autonomous)
                                                            {
                                                                // Code 2 selects the threshold tab.
                                                                MainWindow.CurrentTab = MainWindow.tabItemThreshold;
                                                            }
                                        }
                                        else
                                            if (msg == (int)Commands.MzDisplayMode)
                                            {
                                                // The display mode lives in the range settings, so
                                                // no tab changes here.
                                                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                // The same overflow rule for the IntPtr cast applies
                                                // here as for RangingMode.
                                                Int32 val = (Int32)wParam;

                                                // A value outside MzDisplayMode leaves the display
                                                // mode unchanged.
                                                if (val == (Int32)MzDisplayMode.Array)
                                                {
                                                    // Enum-valued settings are set directly, without the
                                                    // overrideDflt call used for the integer settings.
                                                    MainWindow.SensorSystem.rangeSettings().Opm3Display.setVal(API.VL53L1_DeviceParameters.Mode3Display.RoiArray);
                                                }
                                                else
                                                    if (val == (Int32)MzDisplayMode.HeatMap)
                                                    {
                                                        // Code 2 is tested before code 1, but since the
                                                        // codes differ this has no effect on the result.
                                                        MainWindow.SensorSystem.rangeSettings().Opm3Display.setVal(API.VL53L1_DeviceParameters.Mode3Display.HeatMap);
                                                    }
                                                    else
                                                        if( val == (Int32)MzDisplayMode.Display3D)
                                                        {
                                                            // Display3D, code 1, is written to the setting as
                                                            // DepthMap3D.
                                                            MainWindow.SensorSystem.rangeSettings().Opm3Display.setVal(API.VL53L1_DeviceParameters.Mode3Display.DepthMap3D);
                                                        }
                                            }
                                            else
                                                if (msg == (int)Commands.MzRoiMode)
                                                {
                                                    // Window lookup identical to the other branches.
                                                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                    // For example, wParam 3 matches Roi10x10 on the
                                                    // first test.
                                                    Int32 val = (Int32)wParam;

                                                    // A value outside MzRoiMode leaves the ROI mode
                                                    // unchanged.
                                                    if (val == (Int32)MzRoiMode.Roi10x10)
                                                    {
                                                        // The local enum value is translated to the API enum
                                                        // of the same name; the two enums' underlying
                                                        // numbers are never compared.
                                                        MainWindow.SensorSystem.rangeSettings().RoiMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10);
                                                    }
                                                    else
                                                        if (val == (Int32)MzRoiMode.Roi2x2)
                                                        {
                                                            // Code 0 sets a 2x2 ROI grid.
                                                            MainWindow.SensorSystem.rangeSettings().RoiMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2);
                                                        }
                                                        else
                                                            if (val == (Int32)MzRoiMode.Roi3x3)
                                                            {
                                                                // Code 1 sets a 3x3 ROI grid.
                                                                MainWindow.SensorSystem.rangeSettings().RoiMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3);
                                                            }
                                                            else
                                                                if (val == (Int32)MzRoiMode.Roi4x4)
                                                                {
                                                                    // Code 2 sets a 4x4 ROI grid.
                                                                    MainWindow.SensorSystem.rangeSettings().RoiMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4);
                                                                }
                                                }
                                                else
                                                    if (msg == (int)Commands.OutputMode)
                                                    {
                                                        // Window lookup identical to the other branches.
                                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                        // Values other than 0, 1 or 2 match no branch below.
                                                        Int32 val = (Int32)wParam;       // Either 0 = All, 1 = Nearest, 2 = Strongest

                                                        // A value outside OutputMode leaves the output mode
                                                        // unchanged.
                                                        if (val == (Int32)OutputMode.All)
                                                        {
                                                            // Code 0 is written as OutputMode.All.
                                                            MainWindow.SensorSystem.rangeSettings().OutputMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.OutputMode.All);
                                                        }
                                                        else
                                                            if (val == (Int32)OutputMode.Nearest)
                                                            {
                                                                // Code 1 is written as OutputMode.Nearest.
                                                                MainWindow.SensorSystem.rangeSettings().OutputMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.OutputMode.Nearest);
                                                            }
                                                            else
                                                                if (val == (Int32)OutputMode.Strongest)
                                                                {
                                                                    // Code 2 is written as OutputMode.Strongest.
                                                                    MainWindow.SensorSystem.rangeSettings().OutputMode.setVal(API.VL53L1_SERIAL_COMMS_DLL.OutputMode.Strongest);
                                                                }
                                                    }
                                                    else
                                                        if (msg == (int)Commands.TimingBudget)
                                                        {
                                                            // The window gives access to SensorSystem, whose
                                                            // range settings hold the value.
                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                            // For example, wParam 33 sets a 33 ms timing budget.
                                                            Int32 val = (Int32)wParam;       // value in mS
                                                            // The setting object is fetched once and then used
                                                            // for both the override and the value.
                                                            Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().TimingBudget;
                                                            // The default override is turned on before the value
                                                            // is written; this same order is used for every
                                                            // integer setting set from a message.
                                                            setting.overrideDflt(true);
                                                            // The value goes in exactly as it arrived in wParam,
                                                            // with no conversion.
                                                            setting.setVal( val);
                                                        }
                                                        else
                                                           if (msg == (int)Commands.RoiLeft)
                                                           {
                                                            // The window lookup is repeated in every ROI branch.
                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                            // The value is a count of spads, passed on exactly
                                                            // as received.
                                                            Int32 val = (Int32)wParam;       // Value in spads
                                                            // RoiLeft is the one edge changed; the other three
                                                            // keep their current values.
                                                            Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().RoiLeft;
                                                            // The override is turned on before the value is
                                                            // written, matching the other integer settings.
                                                            setting.overrideDflt(true);
                                                            // The new left edge is written at once; the other
                                                            // edges are not checked against it here.
                                                            setting.setVal(val);

                                                           }
                                                           else
                                                               if (msg == (int)Commands.RoiRight)
                                                               {
                                                                   // Same lookup as the other ROI branches.
                                                                   EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                   // The value is a count of spads, passed on exactly
                                                                   // as received.
                                                                   Int32 val = (Int32)wParam;       // Value in spads
                                                                   // Only the right edge changes.
                                                                   Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().RoiRight;
                                                                   // The override is turned on before the value is
                                                                   // written.
                                                                   setting.overrideDflt(true);
                                                                   // Writes the right edge exactly as received.
                                                                   setting.setVal(val);

                                                               }
                                                               else
                                                                  if (msg == (int)Commands.RoiBottom)
                                                                  {
                                                                      // Same lookup as the other ROI branches.
                                                                      EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                      // The value is a count of spads, passed on exactly
                                                                      // as received.
                                                                      Int32 val = (Int32)wParam;       // Value in spads
                                                                      // Only the bottom edge changes.
                                                                      Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().RoiBottom;
                                                                      // The override is turned on before the value is
                                                                      // written.
                                                                      setting.overrideDflt(true);
                                                                      // Writes the bottom edge exactly as received.
                                                                      setting.setVal(val);

                                                                  }
                                                                  else
                                                                     if (msg == (int)Commands.RoiTop)
                                                                     {
                                                                         // Same lookup as the other ROI branches.
                                                                         EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                         // The value is a count of spads, passed on exactly
                                                                         // as received.
                                                                         Int32 val = (Int32)wParam;       // Value in spads
                                                                         // Only the top edge changes.
                                                                         Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().RoiTop;
                                                                         // The override is turned on before the value is
                                                                         // written.
                                                                         setting.overrideDflt(true);
                                                                         // Writes the top edge exactly as received.
                                                                         setting.setVal(val);

                                                                     }
                                                                     else
                                                                        if (msg == (int)Commands.CalRefSpadsSetup)
                                                                        {
                                                                            // The three setup messages differ only in which
                                                                            // setup method they call.
                                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;

                                                                            // The message carries no parameters, and wParam is
                                                                            // ignored.
                                                                            MainWindow.calRefSpadsSetup();
                                                                        }
                                                                        else
                                                                            if (msg == (int)Commands.CalXTalkSetup)
                                                                            {
                                                                                // Same lookup as the other calibration branches.
                                                                                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;

                                                                                // The message carries no parameters, and wParam is
                                                                                // ignored.
                                                                                MainWindow.calXTalkSetup();
                                                                            }
                                                                            else
                                                                                if (msg == (int)Commands.CalOffsetSetup)
                                                                                {
                                                                                    // The target height in mm is stored into
                                                                                    // OffsetCalHeight before calOffsetSetup runs, so the
                                                                                    // setup sees the height sent with this message.
                                                                                    Int32 calTargetHeight = (Int32)wParam;

                                                                                    // The lookup comes after wParam is read; the order
                                                                                    // does not matter because the cast does not depend
                                                                                    // on the window.
                                                                                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                    // The offset calibration height is an Int32 setting
                                                                                    // in millimetres, handled like the other integer
                                                                                    // settings.
                                                                                    Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().OffsetCalHeight;
                                                                                    // The override is set before the value is written,
                                                                                    // as for the other integer settings.
                                                                                    setting.overrideDflt(true);
                                                                                    // For example, wParam 100 stores a 100 mm target
                                                                                    // height before the setup runs.
                                                                                    setting.setVal(calTargetHeight);
                                                                                    // This must stay after setVal, or the setup would
                                                                                    // see the previous height.
                                                                                    MainWindow.calOffsetSetup();
                                                                                }
                                                                                else
                                                                                    if (msg == (int)Commands.CalExecute)
                                                                                    {
                                                                                        // Execute, read and save are separate messages, each
                                                                                        // a single call on the main window.
                                                                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                        // No value from wParam or lParam is passed to
                                                                                        // calExecute.
                                                                                        MainWindow.calExecute();
                                                                                    }
                                                                                    else
                                                                                        if (msg == (int)Commands.CalRead)
                                                                                        {
                                                                                            // Same lookup as the other calibration branches.
                                                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                            // No parameters come from the message.
                                                                                            MainWindow.calRead();
                                                                                        }
                                                                                        else
                                                                                            if (msg == (int)Commands.CalSave)
                                                                                            {
                                                                                                // Same lookup as the other calibration branches.
                                                                                                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                // No parameters come from the message.
                                                                                                MainWindow.calSave();
                                                                                            }
                                                                                            else
                                                                                                if (msg == (int)Commands.TestBegin)
                                                                                                {
                                                                                                    // TestBegin, InsertTestMsg and TestEnd are separate
                                                                                                    // messages, each handled as it arrives.
                                                                                                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                    // lpData holds the XML node name for the test.
                                                                                                    MessageHelper.COPYDATASTRUCT cds = (MessageHelper.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(MessageHelper.COPYDATASTRUCT));
                                                                                                    // The node name is passed exactly as received in
                                                                                                    // lpData.
                                                                                                    MainWindow.testBegin(cds.lpData);
                                                                                                }
                                                                                                else
                                                                                                    if (msg == (int)Commands.InsertTestMsg)
                                                                                                    {
                                                                                                        // Same lookup as for TestBegin.
                                                                                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                        // lParam must point to a COPYDATASTRUCT in this
                                                                                                        // process's memory, because Marshal.PtrToStructure
                                                                                                        // reads straight from that address.
                                                                                                        MessageHelper.COPYDATASTRUCT cds = (MessageHelper.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(MessageHelper.COPYDATASTRUCT));
                                                                                                        // The message text goes to insertTestMsg exactly as
                                                                                                        // received.
                                                                                                        MainWindow.insertTestMsg(cds.lpData);
                                                                                                    }
                                                                                                    else
                                                                                                        if (msg == (int)Commands.TestEnd)
                                                                                                        {
                                                                                                            // No structure is read; this message has no
                                                                                                            // parameters.
                                                                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                            // Ends the test started by TestBegin through the
                                                                                                            // main window.
                                                                                                            MainWindow.testEnd();
                                                                                                        }
                                                                                                        else
                                                                                                            if (msg == (int)Commands.ThresholdSelect)
                                                                                                            {
                                                                                                                // Window lookup identical to the other branches.
                                                                                                                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                // The same overflow rule for the IntPtr cast applies
                                                                                                                // here as elsewhere.
                                                                                                                Int32 val = (Int32)wParam;       // 0 = Proximity, 1 = Phase, 2 = Raw, 3 = Crosstalk
                                                                                                                // Enum.IsDefined drops out-of-range codes, unlike
                                                                                                                // the earlier mode branches, which compare each
                                                                                                                // value explicitly; a value that is not defined is
                                                                                                                // ignored.
                                                                                                                if (Enum.IsDefined(typeof(API.VL53L1_SERIAL_COMMS_DLL.ThresholdDetectionMode), val)) {
                                                                                                                    // The cast is done only after IsDefined accepts the
                                                                                                                    // value, so only defined members reach the setting.
                                                                                                                    MainWindow.SensorSystem.rangeSettings().ThresholdDetectionMode.setVal( (API.VL53L1_SERIAL_COMMS_DLL.ThresholdDetectionMode)val);
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                                if (msg == (int)Commands.RangeThresholdMode)
                                                                                                                {
                                                                                                                    // Window lookup identical to the other branches.
                                                                                                                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                    // The mode list in the trailing note is checked at
                                                                                                                    // run time against the API enum, not against these
                                                                                                                    // words.
                                                                                                                    Int32 val = (Int32)wParam;       // 0 Outside, 1 Inside, 2 LessThan, 3 GreaterThan,  4 GreaterThanOrEqual
                                                                                                                    // Enum.IsDefined is handed an Int32; it accepts that
                                                                                                                    // only when the enum's underlying type is Int32 and
                                                                                                                    // throws ArgumentException otherwise.
                                                                                                                    if( Enum.IsDefined(typeof(API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode),val)){
                                                                                                                        // The range threshold mode is written to
                                                                                                                        // DistanceThresholdMode, and the signal threshold
                                                                                                                        // mode to RateThresholdMode.
                                                                                                                        MainWindow.SensorSystem.rangeSettings().DistanceThresholdMode.setVal((API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode)val);
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                    if (msg == (int)Commands.SignalThresholdMode)
                                                                                                                    {
                                                                                                                        // Window lookup identical to the other branches.
                                                                                                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                        // Uses the same codes as RangeThresholdMode but goes
                                                                                                                        // to a different setting.
                                                                                                                        Int32 val = (Int32)wParam;       // 0 Outside, 1 Inside, 2 LessThan, 3 GreaterThan,  4 GreaterThanOrEqual
                                                                                                                        // The same IsDefined check as RangeThresholdMode; a
                                                                                                                        // value that is not defined is ignored.
                                                                                                                        if (Enum.IsDefined(typeof(API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode), val))
                                                                                                                        {
                                                                                                                            // The enum setting is written directly, without
                                                                                                                            // overrideDflt.
                                                                                                                            MainWindow.SensorSystem.rangeSettings().RateThresholdMode.setVal( (API.VL53L1_SERIAL_COMMS_DLL.ThresholdMode)val);
                                                                                                                        }
                                                                                                                    }
                                                                                                                    else
                                                                                                                        if (msg == (int)Commands.RangeThresholdMin)
                                                                                                                        {
                                                                                                                            // Window lookup identical to the other branches.
                                                                                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                            // The value is stored as a plain integer in
                                                                                                                            // millimetres; for example, wParam 200 sets a lower
                                                                                                                            // limit of 200 mm.
                                                                                                                            Int32 val = (Int32)wParam;       // 0 : 65535 mm
                                                                                                                            // The lower distance limit for the Proximity and
                                                                                                                            // Phase threshold modes.
                                                                                                                            Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().DistanceThresholdLow;
                                                                                                                            // The override is turned on before the value is
                                                                                                                            // written.
                                                                                                                            setting.overrideDflt(true);
                                                                                                                            // Written at once; nothing here keeps the minimum
                                                                                                                            // below the maximum.
                                                                                                                            setting.setVal(val);
                                                                                                                        }
                                                                                                                        else
                                                                                                                            if (msg == (int)Commands.RangeThresholdMax)
                                                                                                                            {
                                                                                                                                // Window lookup identical to the other branches.
                                                                                                                                EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                                // For example, wParam 1500 sets an upper limit of
                                                                                                                                // 1500 mm.
                                                                                                                                Int32 val = (Int32)wParam;       // 0 : 65535 mm
                                                                                                                                // The upper distance limit, paired with
                                                                                                                                // DistanceThresholdLow.
                                                                                                                                Utilities.Setting<Int32> setting = MainWindow.SensorSystem.rangeSettings().DistanceThresholdHigh;
                                                                                                                                // The override is turned on before the value is
                                                                                                                                // written.
                                                                                                                                setting.overrideDflt(true);
                                                                                                                                // Written exactly as received.
                                                                                                                                setting.setVal(val);
                                                                                                                            }
                                                                                                                            else
                                                                                                                                if (msg == (int)Commands.SignalThresholdMin)
                                                                                                                                {
                                                                                                                                    // Window lookup identical to the other branches.
                                                                                                                                    EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                                    // This setting holds a float, unlike the Int32
                                                                                                                                    // settings in the earlier branches.
                                                                                                                                    Utilities.Setting<float> setting = MainWindow.SensorSystem.rangeSettings().RateThresholdLowMcps;         // The received float pattern is already a valid Mcps value
                                                                                                                                    // The override is turned on before the converted
                                                                                                                                    // float is written.
                                                                                                                                    setting.overrideDflt( true);
                                                                                                                                    // wParam carries the raw IEEE-754 bits of a float,
                                                                                                                                    // not a number to convert. For example, 0x40200000
                                                                                                                                    // is read as 2.5 Mcps. Going through UInt32 keeps
                                                                                                                                    // the 32-bit pattern unchanged.
                                                                                                                                    setting.setVal( BitConverter.ToSingle(BitConverter.GetBytes((UInt32)(Int32)wParam), 0));
                                                                                                                                }
                                                                                                                                else
                                                                                                                                    if (msg == (int)Commands.SignalThresholdMax)
                                                                                                                                    {
                                                                                                                                        // Window lookup identical to the other branches.
                                                                                                                                        EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                                        // The upper rate threshold, paired with
                                                                                                                                        // RateThresholdLowMcps.
                                                                                                                                        Utilities.Setting<float> setting = MainWindow.SensorSystem.rangeSettings().RateThresholdHighMcps;        // The received float pattern is already a valid Mcps value
                                                                                                                                        // The override is turned on before the converted
                                                                                                                                        // float is written.
                                                                                                                                        setting.overrideDflt( true);
                                                                                                                                        // Negative bit patterns come through the unchecked
                                                                                                                                        // Int32-to-UInt32 cast unchanged; for example,
                                                                                                                                        // 0xBF800000 arrives as a negative int and is read
                                                                                                                                        // back as -1.0, and GetBytes and ToSingle use the
                                                                                                                                        // same byte order, so the bits round-trip.
                                                                                                                                        setting.setVal( BitConverter.ToSingle(BitConverter.GetBytes((UInt32)(Int32)wParam), 0));
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                        if (msg == (int)Commands.EnableDynamicXTalk)
                                                                                                                                        {
                                                                                                                                            // Window lookup identical to the other branches.
                                                                                                                                            EwokApp MainWindow = (EwokApp)HwndSource.FromHwnd(hWnd).RootVisual;
                                                                                                                                            // For example, wParam 1 turns SmudgeDetectionOn on,
                                                                                                                                            // while wParam 2 turns it off.
                                                                                                                                            Int32 val = (Int32)wParam;       // 0 Disable, 1 Enable
                                                                                                                                            // Only 1 enables dynamic crosstalk; any other value,
                                                                                                                                            // not just 0, disables it.
                                                                                                                                            MainWindow.SensorSystem.rangeSettings().SmudgeDetectionOn.setVal( val == 1);// 1 = Enabled (True)
                                                                                                                                        }

            // Unknown messages fall through every branch and also return zero.
            return IntPtr.Zero;
        }
    }
}
