/*
 * Declares shared model types: failure codes, callback delegate signatures, board and mode enums,
 * auto-connect states and an empty settings-data class.
 */
using System.Windows;
using Comms;
using System.Windows.Threading;
using Utilities;

namespace   SensorModel
{
    /// <summary>
    /// Separate from Comms.ErrorCode despite sharing its name; inside this namespace an unqualified
    /// ErrorCode means this enum.
    /// </summary>
    enum ErrorCode
    {
        InitFail,
        CutMisMatchFail,
        ReadRangeFail,
        SettingsFail,
        StopFail,
        StartFail,
        DataFailure
    }

    #region Delegates

    public delegate void DelegateStringArg(string arg);

    public delegate void DelegateBoolArg(bool arg);

    public delegate void DelegateAutoConnect();

    public delegate void DisplayRangeDataDelegate(float freq);

    #endregion Delegates

    public enum NucleoType { F401, L053 }

    public enum AutoConnectState { NucleoCheck, NucleoSTLinkFail, 
        AttemptingConnection, FlashingFw, Reconnect,  
        Success, NucleoNotDetected, ComPortUnknown, Failed }

    public enum Mode {Ranging, Histogram, Calibrate}

    /// <summary>
    /// System data held by the range settings; nothing is stored in it yet.
    /// </summary>
    public class SystemData { }

    /// <summary>
    /// The handler gets the file load info and returns a bool answer.
    /// </summary>
    public delegate bool KeepCalDataUserPromptDel(API.FileLoadInfo fileLoadInfo);

    public delegate void ResizeDataFilterCallBack(int size);

}
