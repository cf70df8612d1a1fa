/*
 * Walks a binary tree of IntensityValue nodes in level order. MoveNext goes to the next node on
 * the same level, or from a level's last node to the leftmost node one level deeper.
 */
namespace SciChartUtilities
{
	public class IntensityValueWalker
	{
		public IntensityValueWalker()
		{
			Current = new IntensityValue(null, 128, 1);
		}

		public IntensityValue Current { get; set; }

		public void MoveNext()
		{
			if (Current.Parent == null)
			{
				Current = Current.ChildA;
			}
			else if (this.Current.Parent.ChildA == this.Current)
			{
				Current = Current.Parent.ChildB;
			}
			else
			{
				// Backtrack counts the levels climbed, so descending through ChildA that many
				// times returns to the same depth. When the climb reaches the root, one extra
				// level is added.
				int Backtrack = 1;
				Current = Current.Parent;
				while (Current.Parent != null && this.Current == this.Current.Parent.ChildB)
				{
					this.Current = this.Current.Parent;
					Backtrack++;
				}
				if (this.Current.Parent != null) this.Current = this.Current.Parent.ChildB;
				else Backtrack++;
				for (int i = 0; i < Backtrack; i++)
				{
					this.Current = this.Current.ChildA;
				}
			}
		}
	}
}
