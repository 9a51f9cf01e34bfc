/*
 * Shows an item icon with a signed change amount. It shows a "+n" label for zero or gains and a
 * "-n" label for losses, and only one of the two labels is visible at a time.
 */
using UnityEngine;

namespace Game.Gui.Component
{
    public class UIItemChangeIcon : MonoBehaviour
    {
        #region Serialize Fields

        [SerializeField]
        private ItemIcon _itemIcon;

        [SerializeField]
        private UILabel _minusLabel;

        [SerializeField]
        private UILabel _plusLabel;

        #endregion

        public void SetEmpty()
        {
            _itemIcon.SetEmpty();
        }

        public void SetItemIdAndChangeValue(int id, int value)
        {
            _itemIcon.SetItemID(id);

            int changeValue = Mathf.Abs(value);

            // Both labels are hidden first so a label from an earlier call doesn't stay visible.
            _plusLabel.gameObject.SetActive(false);
            _minusLabel.gameObject.SetActive(false);

            // Zero counts as a gain and shows "+0". A value of -5 shows "-5" on the minus label.
            if (value >= 0)
            {
                _plusLabel.text = string.Format("+{0}", changeValue);
                _plusLabel.gameObject.SetActive(true);
            }
            else
            {
                _minusLabel.text = string.Format("-{0}", changeValue);
                _minusLabel.gameObject.SetActive(true);
            }
        }
        // Use this for initialization
        void Awake()
        {

        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
