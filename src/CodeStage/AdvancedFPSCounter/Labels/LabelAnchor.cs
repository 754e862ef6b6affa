namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// <para>Label anchor defines position of FPS Labels on the screen.</para>
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>Upper Left</summary>
		UpperLeft,
		/// <summary>Upper Right</summary>
		UpperRight,
		/// <summary>Lower Left</summary>
		LowerLeft,
		/// <summary>Lower Right</summary>
		LowerRight,
		/// <summary>Upper Center</summary>
		UpperCenter,
		/// <summary>Lower Center</summary>
		LowerCenter
	}
}
