namespace SciChartUtilities
{
	/// <summary>
	/// A node of the binary tree of colour intensities walked by IntensityValueWalker: the root is
	/// 128 at level 1, and each level halves the step to the children below and above it.
	/// </summary>
	public class IntensityValue
	{
		private IntensityValue m_childA;
		private IntensityValue m_childB;

		public IntensityValue(IntensityValue parent, int value, int level)
		{
			Parent = parent;
			Value = value;
			Level = level;
		}

		public IntensityValue Parent { get; }
		public int Value { get; }
		public int Level { get; }

		public IntensityValue ChildA
		{
			get { return m_childA ?? (m_childA = new IntensityValue(this, Value - (128 >> Level), Level + 1)); }
		}

		public IntensityValue ChildB
		{
			get { return m_childB ?? (m_childB = new IntensityValue(this, Value + (128 >> Level), Level + 1)); }
		}
	}
}
