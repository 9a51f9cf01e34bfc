namespace AnimationOrTween
{
	/// <summary>
	/// What to do, if the animation is disabled.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// Sign matches Direction: disable after the reverse or the forward play.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
