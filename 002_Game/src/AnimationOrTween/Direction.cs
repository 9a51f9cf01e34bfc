namespace AnimationOrTween
{
	/// <summary>
	/// Direction of the activation.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Negative plays backward, positive forward, zero toggles.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
