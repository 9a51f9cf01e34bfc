/*
 * Relays a character wound as an event: SetDamageInfo stores fall, headshot and side, and WoundOn
 * dispatches CHAR_WOUND with whatever was stored last, so the info must be set before WoundOn
 * runs.
 */
using Game.Battle.Event;
using Game.Core.Event;
using UnityEngine;

namespace Game.Battle
{
    public class BattleCharAniEvent : MonoBehaviour
    {
        public EventDispatcher<CharWoundEvent> Event { get; private set; }

        private bool _isFall;
        private bool _isHeadshot;
        private int _side;

        void Awake()
        {
            // Created in Awake, so Event is null before Awake and again after OnDestroy.
            Event = new EventDispatcher<CharWoundEvent>();
        }

        void OnDestroy()
        {
            UnInit();
        }

        public void SetDamageInfo(bool isFall, bool isHeadshot, int side)
        {
            _isFall = isFall;
            _isHeadshot = isHeadshot;
            _side = side;
        }

        private void WoundOn()
        {
            Event.Dispatch(CharWoundEventType.CHAR_WOUND, new CharWoundEvent(_isFall, _isHeadshot, _side));
        }

        private void UnInit()
        {
            Event = null;
        }
    }
}
