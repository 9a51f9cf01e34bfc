/*
 * Holds the serialized references of one assist item entry in the UI. It pairs an item id and type
 * that callers may read and change with icon, equipped marker, name and friend labels, and a check
 * object that are exposed read-only for other code to fill in.
 */
using UnityEngine;

namespace Game.Battle
{
    public class AssistItem : MonoBehaviour
    {
        /// <summary>
        /// Editable in the inspector and through ItemID, so scene data and code share one value.
        /// </summary>
        [SerializeField]
        private int _itemID;

        [SerializeField]
        private int _type;

        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UISprite _equipped;

        [SerializeField]
        private UILabel _name;

        [SerializeField]
        private UILabel _friend;

        [SerializeField]
        private GameObject _check;

        private void OnEnable()
        {
           
        }

        private void OnDestroy()
        {
            
        }

        public int ItemID
        {
            get { return _itemID; }
            set { _itemID = value; }
        }

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public UISprite Icon
        {
            get { return _icon; }
        }

        public UISprite Equipped
        {
            get { return _equipped; }
        }

        public UILabel Name
        {
            get { return _name; }
        }

        public UILabel Friend
        {
            get { return _friend; }
        }

        public GameObject Check
        {
            get { return _check; }
        }
    }
}
