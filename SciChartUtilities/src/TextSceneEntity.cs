namespace SciChartUtilities
{
	using System.Collections.Generic;
	using System.Windows.Media;

	using SciChart.Charting3D.Primitives;

	/// <summary>
	/// A text label placed in the 3D scene (ZoneDisplayUserControl's ROI_n labels). It keeps the
	/// text and how it is to be shown; the SciChart stand-in has no text drawing, so RenderScene
	/// draws nothing.
	/// </summary>
	public class TextSceneEntity : BaseSceneEntity
	{
		/// <summary>
		/// Initializes a new instance of the TextSceneEntity class.
		/// </summary>
		public TextSceneEntity(string text, Color foreColor, Vector3 location, TextDisplayMode displayMode, int fontSize, string fontFamily)
		{
			this.Text = text;
			this.ForeColor = foreColor;
			this.Location = location;
			this.DisplayMode = displayMode;
			this.FontSize = fontSize;
			this.FontFamily = fontFamily;
		}

		public string Text { get; }
		public Color ForeColor { get; }
		public Vector3 Location { get; }
		public TextDisplayMode DisplayMode { get; }
		public int FontSize { get; }
		public string FontFamily { get; }

		/// <summary>
		/// Returns a value indicating whether the scene entity is transparent.
		/// </summary>
		public override bool IsTransparent() => this.ForeColor.A != 255;

		public override void RenderScene(IRenderPassInfo3D e)
		{
		}

		#region Empty Methods

		public override void PerformSelection(bool isSelected, List<VertexId> vertexIds)
		{
		}

		#endregion
	}
}
