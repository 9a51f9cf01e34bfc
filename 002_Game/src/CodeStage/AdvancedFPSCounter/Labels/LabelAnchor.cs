namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Defines where to place label.
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// Sets screen point to left upper corner.
		/// </summary>
		UpperLeft = 0,

		/// <summary>
		/// Sets screen point to right upper corner.
		/// </summary>
		UpperRight = 1,

		/// <summary>
		/// Sets screen point to left lower corner.
		/// </summary>
		LowerLeft = 2,

		/// <summary>
		/// Sets screen point to right lower corner.
		/// </summary>
		LowerRight = 3,
	}
}
