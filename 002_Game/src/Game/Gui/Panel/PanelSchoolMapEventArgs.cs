/*
 * Event argument raised by the school map panel; EventType lists the dispatch ids, and Value
 * carries an optional payload such as the selected map id.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelSchoolMapEvent : EventBase
    {
	public enum EventType
	{
	    ChangeMapMode = 1,
	    SelectMap = 2,
	    OpenMapTip = 3,
	    CloseMapTip = 4,
	}

	public PanelSchoolMapEvent()
	    : base()
	{
	}
	public PanelSchoolMapEvent(object value)
	    : base()
	{
	    _value = value;
	}

        public object Value
        {
            get { return _value; }
        }

	private object _value;
    }
}
