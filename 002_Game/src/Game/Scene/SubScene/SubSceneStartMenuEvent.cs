/*
 * Event payload holding one optional object, set only by the constructor and read through Value;
 * the parameterless constructor leaves it null.
 */
namespace Game.Scene.SubScene
{
    public sealed class SubSceneStartMenuEvent : Core.Event.EventBase
    {
        private object _value;

        public SubSceneStartMenuEvent()
        {
        }

        public SubSceneStartMenuEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
