/*
 * Writes a number or a text into a label. If none is assigned in the inspector, it takes the
 * UILabel on this object the first time.
 */
using UnityEngine;

namespace Game.Backpack
{
    /// <summary>
    /// One value line of the equipment detail.
    /// </summary>
    public class BPEquipmentDetailAttr : MonoBehaviour
    {
        [SerializeField]
        private UILabel valueLbl;

        public void SetValue(int value)
        {
            SetValue(value.ToString());
        }

        public void SetValue(string value)
        {
            if (valueLbl == null)
            {
                valueLbl = GetComponent<UILabel>();
            }
            valueLbl.text = value;
        }
    }
}
