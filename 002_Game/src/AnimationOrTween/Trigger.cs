namespace AnimationOrTween
{
	/// <summary>
	/// Method used to activate the animation. Note that it requires a Collider!
	/// </summary>
	public enum Trigger
	{
		/// <summary>
		/// True and False variants fire only on that state of the event.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
