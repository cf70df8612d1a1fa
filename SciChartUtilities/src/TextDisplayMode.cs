namespace SciChartUtilities
{
	/// <summary>
	/// How a TextSceneEntity is oriented in the 3D scene.
	/// </summary>
	public enum TextDisplayMode
	{
		/// <summary>
		/// The text always faces the camera.
		/// </summary>
		FacingCameraAlways,
	}
}
