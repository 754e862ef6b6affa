namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// <para>Defines current performance level.</para>
	/// </summary>
	public enum FPSLevel: byte
	{
		/// <summary>Performance is good</summary>
		Normal,
		/// <summary>Performance has fallen down, but still acceptable</summary>
		Warning,
		/// <summary>Performance is really bad</summary>
		Critical
	}

	/// <summary>
	/// <para>Defines the operation mode used for the FPS Counter.</para>
	/// </summary>
	public enum OperationMode: byte
	{
		/// <summary>FPS Counter is completely disabled in this mode.</summary>
		Disabled,
		/// <summary>FPS Counter is always running in the background and takes all heavy operations under the hood. However it won't show anything on the screen until you'll turn it on manually.</summary>
		Background,
		/// <summary>Default mode, displays and updates FPS Counter on screen during runtime.</summary>
		Normal
	}
}
