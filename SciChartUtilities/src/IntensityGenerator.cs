namespace SciChartUtilities
{
	/// <summary>
	/// Gives the two-digit hex intensity for a colour index: each intensity serves one round of
	/// PatternGenerator's patterns, then the walker moves to the next one.
	/// </summary>
	public class IntensityGenerator
	{
		private IntensityValueWalker m_walker = new IntensityValueWalker();
		private int m_step;

		public string NextIntensity(int index)
		{
			int step = index / PatternGenerator.PatternCount;
			if (step < m_step)
			{
				m_walker = new IntensityValueWalker();
				m_step = 0;
			}
			for (; m_step < step; m_step++)
			{
				m_walker.MoveNext();
			}
			return m_walker.Current.Value.ToString("X2");
		}
	}
}
