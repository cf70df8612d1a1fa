/*
 * Wraps a single Quad, built from a colour and its corners, as a 3D scene entity. Each render pass
 * draws the quad, while update and selection do nothing.
 */
namespace SciChartUtilities
{
	using System.Collections.Generic;
	using System.Windows.Media;

	using SciChart.Charting3D;
	using SciChart.Charting3D.Primitives;
	using SciChart.Charting3D.Visuals.Primitives;

	public class QuadGeometry : BaseSceneEntity
	{
		private readonly Quad _quad;


		public QuadGeometry(Color color, Vector3[] corners)
		{
			this._quad = new Quad(color, corners);
		}

		public override void PerformSelection(bool isSelected, List<VertexId> vertexIds)
		{
		}

		public override void RenderScene(IRenderPassInfo3D e)
		{
			this._quad.Draw();
		}

		public override void UpdateScene(IRenderPassInfo3D e)
		{
		}
	}
}
