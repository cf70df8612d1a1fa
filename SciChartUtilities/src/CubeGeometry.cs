namespace SciChartUtilities
{
	using System.Collections.Generic;
	using System.Windows.Media;

	using SciChart.Charting3D.Primitives;

	/// <summary>
	/// Implements a scene entity that draws the 12 edges of an axis-aligned box spanned by two
	/// opposite corners, in the same way LineGeometry draws its line.
	/// </summary>
	public class CubeGeometry : BaseSceneEntity
	{
		private readonly Vector3 bottomRight;
		private readonly Vector3 topLeft;
		private readonly Color cubeColor;

		/// <summary>
		/// Initializes a new instance of the CubeGeometry class.
		/// </summary>
		public CubeGeometry(Vector3 topLeft, Vector3 bottomRight, Color cubeColor)
		{
			this.topLeft = topLeft;
			this.bottomRight = bottomRight;
			this.cubeColor = cubeColor;
		}

		/// <summary>
		/// Returns a value indicating whether the scene entity is transparent.
		/// </summary>
		public override bool IsTransparent() => this.cubeColor.A != 255;

		public override void UpdateScene(IRenderPassInfo3D e)
		{
		}

		/// <summary>
		/// Draws the edges: the face at topLeft.Y and the face at bottomRight.Y as closed strips,
		/// then the four edges joining them.
		/// </summary>
		public override void RenderScene(IRenderPassInfo3D e)
		{
			float x0 = this.topLeft.X, x1 = this.bottomRight.X;
			float y0 = this.topLeft.Y, y1 = this.bottomRight.Y;
			float z0 = this.topLeft.Z, z1 = this.bottomRight.Z;

			this.CreateLineStrip(new Vector3(x0, y0, z0), new Vector3(x1, y0, z0), new Vector3(x1, y0, z1), new Vector3(x0, y0, z1), new Vector3(x0, y0, z0));
			this.CreateLineStrip(new Vector3(x0, y1, z0), new Vector3(x1, y1, z0), new Vector3(x1, y1, z1), new Vector3(x0, y1, z1), new Vector3(x0, y1, z0));
			this.CreateLineStrip(new Vector3(x0, y0, z0), new Vector3(x0, y1, z0));
			this.CreateLineStrip(new Vector3(x1, y0, z0), new Vector3(x1, y1, z0));
			this.CreateLineStrip(new Vector3(x1, y0, z1), new Vector3(x1, y1, z1));
			this.CreateLineStrip(new Vector3(x0, y0, z1), new Vector3(x0, y1, z1));
		}

		private void CreateLineStrip(params Vector3[] vertices)
		{
			using (var linesContext = this.BeginLineStrips(2, true))
			{
				linesContext.SetVertexColor(this.cubeColor);

				foreach (var vertex in vertices)
				{
					linesContext.SetVertex3(vertex.X, vertex.Y, vertex.Z);
				}

				linesContext.Freeze();
				linesContext.Draw();
			}
		}

		#region Empty Methods

		public override void PerformSelection(bool isSelected, List<VertexId> vertexIds)
		{
		}

		#endregion
	}
}
