namespace Utilities
{
  /// <summary>
  /// Pairs a display string with the uint value handed back when the item is chosen.
  /// </summary>
  public class ComboBoxItemString
  {
    /// <summary>
    /// Value we are to display.
    /// </summary>
    private string m_valueString;
    public string ValueString { get { return m_valueString; } set { m_valueString = value; } }

    /// <summary>
    /// Value we will act on.
    /// </summary>
    private uint m_value;
    public uint Value { get { return m_value; } set { m_value = value; } }
  }

  /// <summary>
  /// Basic container class to associate a value with a string for enum types.
  /// </summary>
  public class ComboBoxItemEnum<T>
  {
    /// <summary>
    /// Value we will act on.
    /// </summary>
    private T m_value;
    public T Value { get { return m_value; } set { m_value = value; } }

    /// <summary>
    /// Value we are to display.
    /// </summary>
    private string m_valueString;
    public string ValueString { get { return m_valueString; } set { m_valueString = value; } }
  }
}
