namespace SciChartUtilities
{
	/// <summary>
	/// Format strings that place an intensity into the red, green and blue bytes of a colour.
	/// </summary>
	public static class PatternGenerator
	{
		private static readonly string[] m_patterns = { "{0}0000", "00{0}00", "0000{0}", "{0}{0}00", "{0}00{0}", "00{0}{0}", "{0}{0}{0}" };

		public static int PatternCount { get { return m_patterns.Length; } }

		public static string NextPattern(int index)
		{
			return m_patterns[index % m_patterns.Length];
		}
	}
}
