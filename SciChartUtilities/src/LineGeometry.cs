namespace SciChartUtilities
{
	using System.Collections.Generic;
	using System.Windows.Media;

	using SciChart.Charting3D;
	using SciChart.Charting3D.Primitives;
	using SciChart.Charting3D.Visuals.Primitives;

	/// <summary>
	/// Implements a scene entity that draws a 3D line based on a floating-point range
	/// </summary>
	public class LineGeometry : BaseSceneEntity
	{
		private readonly Vector3 bottomRight;
		private readonly Vector3 topLeft;
		private readonly Color lineColor;

		/// <summary>
		/// Initializes a new instance of the LineGeometry class.
		/// </summary>
		public LineGeometry(Vector3 topLeft, Vector3 bottomRight, Color lineColor)
		{
			this.topLeft = topLeft;
			this.bottomRight = bottomRight;
			this.lineColor = lineColor;
		}

		/// <summary>
		/// Returns a value indicating whether the scene entity is transparent.
		/// </summary>
		public override bool IsTransparent() => this.lineColor.A != 255;

		public override void UpdateScene(IRenderPassInfo3D e)
		{
		}

		/// <summary>
		/// Draws the line.
		/// </summary>
		public override void RenderScene(IRenderPassInfo3D e)
		{
		    // Only X is taken from bottomRight. Y and Z both come from topLeft, so the line always
		    // runs parallel to the X axis.
		    var verts = new [] { new Vector3(this.topLeft.X, this.topLeft.Y, this.topLeft.Z), new Vector3(this.bottomRight.X, this.topLeft.Y, this.topLeft.Z) };
			// The line is drawn with alpha 255 whatever lineColor's alpha is, while IsTransparent
			// still reports from the stored alpha.
			var lineColor = Color.FromArgb(255, this.lineColor.R, this.lineColor.G, this.lineColor.B);
			this.CreateLine(2, true, lineColor, verts[0], verts[1]);
		}

		private void CreateLine(float lineThickness, bool isAntiAlias, Color lineColor, Vector3 vertixStart, Vector3 vertixEnd)
		{
			// A two-vertex strip yields one segment, 2 thick and antialiased, as passed from
			// RenderScene.
			using (var linesContext = this.BeginLineStrips(lineThickness, isAntiAlias))
			{
				linesContext.SetVertexColor(lineColor);

				this.SetVertex(linesContext, vertixStart);
				this.SetVertex(linesContext, vertixEnd);

				linesContext.Freeze();
				linesContext.Draw();
			}
		}

		private void SetVertex(ILinesMesh linesContext, Vector3 vector3)
		{
			linesContext.SetVertex3(vector3.X, vector3.Y, vector3.Z);
		}

		#region Empty Methods

		public override void PerformSelection(bool isSelected, List<VertexId> vertexIds)
		{
		}

		#endregion
	}
}
