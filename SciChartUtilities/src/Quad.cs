namespace SciChartUtilities
{
	using System.Collections.Generic;
	using System.Windows.Media;

	using SciChart.Charting3D.Primitives;

	/// <summary>
	/// A quadrilateral outline, built once by QuadGeometry and drawn on each of its render passes.
	/// Line strips are only handed out to scene entities (BeginLineStrips is protected), so Quad
	/// is one itself; it is drawn through Draw and is not added to the scene on its own.
	/// </summary>
	public class Quad : BaseSceneEntity
	{
		private readonly Color quadColor;
		private readonly Vector3[] corners;

		/// <summary>
		/// Initializes a new instance of the Quad class. The corners are taken in order; the
		/// outline closes back to the first one.
		/// </summary>
		public Quad(Color quadColor, Vector3[] corners)
		{
			this.quadColor = quadColor;
			this.corners = corners;
		}

		/// <summary>
		/// Draws the outline as one closed line strip.
		/// </summary>
		public void Draw()
		{
			using (var linesContext = this.BeginLineStrips(2, true))
			{
				linesContext.SetVertexColor(this.quadColor);

				foreach (var corner in this.corners)
				{
					linesContext.SetVertex3(corner.X, corner.Y, corner.Z);
				}
				linesContext.SetVertex3(this.corners[0].X, this.corners[0].Y, this.corners[0].Z);

				linesContext.Freeze();
				linesContext.Draw();
			}
		}

		public override void RenderScene(IRenderPassInfo3D e)
		{
			this.Draw();
		}

		#region Empty Methods

		public override void PerformSelection(bool isSelected, List<VertexId> vertexIds)
		{
		}

		#endregion
	}
}
