/*
 * Pairs one assist record with the sprites, labels and buttons of its entry in the friend UI. The
 * class holds no logic, so other code fills the widgets from _assist and wires the button.
 */
using UnityEngine;

namespace Game
{
    namespace Friend
    {
        public class AssistData : MonoBehaviour
        {
            public AssistStruct _assist;
            public UISprite character;
            public UISprite battleAId;
            public UILabel friendName, lv, battleSkillName;
            public UISprite spBuff1, spBuff2, spBuff3, spBuff4;
            public UILabel lbBuff1, lbBuff2, lbBuff3, lbBuff4;
            public UILabel friendshipPoint;
            public UIButton friendInfo;
            public GameObject friendshipPointObj;
        }
    }
}
