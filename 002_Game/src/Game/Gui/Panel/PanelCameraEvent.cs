/*
 * Event object for PanelCamera. The constants 1 to 9 identify which button was pressed; the panel
 * dispatches all of them without a value, so Value stays null for these events.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelCameraEvent : EventBase
    {
        public const int BACK_TO_VIEW = 1;
        public const int BACK_TO_CAMERA_ROOT = 2;
        public const int ZOOM_IN = 3;
        public const int ZOOM_OUT = 4;
        public const int SWITCH_CAMERA_SANPLE = 5;
        public const int CHARACTER_ACTION = 6;
        public const int TAKE_PHOTO = 7;
        public const int PHOTO_GALLERY = 8;
        public const int SHARE_PHOTO = 9;

        private object _value;

        public PanelCameraEvent()
        {
        }

        public PanelCameraEvent( object value )
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
