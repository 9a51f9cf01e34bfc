namespace Game.Core.Event
{
/// <summary>
/// EventType is set by the dispatcher just before delivery.
/// </summary>
public abstract class EventBase
{
	/// <summary>
	/// Gets or sets the type of the event.
	/// </summary>
	/// <value>
	/// The type of the event. 
	/// </value>    
    public int EventType { get; internal set; }

	public override string ToString()
	{
		return string.Format("{0} event({1})", GetType().FullName, EventType.ToString());
	}
}
}
