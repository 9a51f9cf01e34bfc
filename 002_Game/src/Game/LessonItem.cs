/*
 * Controls one lesson entry: name and cost labels, frame, icon, cost icon, background and a
 * schedule button. Awake blanks both labels and caches the UIButton on the same object.
 * SetIconActive grays the icon and background and disables that button; GetActive reads the
 * button's state back. SetAdvancedBackground swaps the background sprite between two names.
 */
using UnityEngine;

namespace Game
{
	namespace Gui
	{
		namespace Component
		{
			public class LessonItem : MonoBehaviour
			{
				public UILabel nameLabel;
                public UILabel costLabel;
				public UISprite frame;
				public UISprite icon;
				public UISprite costIcon;
                public UISprite background;
                public UIButton scheduleButton;
				
				/// <summary>
				/// Taken from this same object in Awake. SetIconActive and GetActive both use it.
				/// </summary>
				private UIButton _button;

				// Use this for initialization
				void Awake () 
				{
					nameLabel.text = string.Empty;
					costLabel.text = string.Empty;
					_button = gameObject.GetComponent<UIButton>();
                }

				// Use this for initialization
				void Start () 
				{
					
			    }
	
				// Update is called once per frame
				void Update () 
				{
			    }

                public void SetIconActive(bool active)
                {
                    if (active)
                    {
                        icon.color = Color.white;
                        background.color = Color.white;
                    }
                    else
                    {
                        icon.color = Color.gray;
                        background.color = Color.gray;
                    }
                    // The button's isEnabled flag doubles as the active state that GetActive
                    // returns, so the two always agree.
                    _button.isEnabled = active;
                }

                public void SetAdvancedBackground(bool adv)
                {
                    // True selects the pink variant of the background sprite; false restores the
                    // plain one.
                    if (adv)
                    {
                        background.spriteName = "column_infor _pink";
                    }
                    else
                    {
                        background.spriteName = "column_infor";
                    }
                }

                public bool GetActive()
                {
                    return _button.isEnabled;
                }
			}
		}
	}
}
