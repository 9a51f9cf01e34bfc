namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the animation is disabled when triggered to play.
	/// </summary>
	public enum EnableCondition
	{
		/// <summary>
		/// Decides whether a disabled object is enabled before playing or ignored.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
