/*
 * Bundles a FriendStruct with the portrait, labels and buttons of one friend entry. It has no
 * logic; other code fills and wires these widgets.
 */
using UnityEngine;

namespace Game
{
    namespace Friend
    {
        public class FriendData : MonoBehaviour
        {
            public FriendStruct _friend;
            public UISprite character;
            public UILabel friendName, lv, score, ends, lastLognTime;
            public UIButton inviteBtn, removeBtn, acceptBtn, rejectBtn;
            
        }
    }
}
