/*
 * Declares delegate types for setting and getting string, int, float and bool values.
 * GetFloatDataDelegate has the same signature as GetFloatDelegate, so one method fits both.
 */
namespace GuiUtilities
{
    /// <summary>
    /// All setter.
    /// </summary>    
    public delegate void SetStringDelegate(string value);
    public delegate void SetIntDelegate(int value);
    public delegate void SetFloatDelegate(float value);
    public delegate void SetBoolDelegate(bool value);

    /// <summary>
    /// All getter.
    /// </summary>    
    public delegate string GetStringDelegate();
    public delegate int GetIntDelegate();
    public delegate float GetFloatDelegate();
    public delegate float GetFloatDataDelegate();
    public delegate bool GetBoolDelegate();
}
