namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Defines how whole AFPSCounter should work.
	/// </summary>
	public enum AFPSCounterOperationMode:byte
	{
		/// <summary>
		/// In Disabled mode you won't see any AFPSCounter and no memory will be reserved.
		/// </summary>
		Disabled = 0,

		/// <summary>
		/// If Background mode is set, AFPSCounter will update in background without any rendering to it.
		/// You'll only have result memory usage and you can read FPS_Fast and MS_Fast properties.
		/// </summary>
		Background = 1,

		/// <summary>
		/// In Normal rendering mode AFPSCounter will update and render itself depending on options set in inspector.
		/// You can set AFPSCounter to render inside the editor or in build in InspectorSettings object as well.
		/// </summary>
		Normal = 2
	}
}
