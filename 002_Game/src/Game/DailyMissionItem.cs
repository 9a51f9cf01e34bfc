/*
 * Presents one daily mission row: title, progress text, reward icon and amount, a go button, a
 * reward button and an overlay for claimed rewards. The owner fills the row through the setters
 * and hooks up the two exposed buttons. Awake registers a press listener on the reward icon:
 * holding the icon shows a SceneGlobal tooltip with the item name and amount, and releasing it
 * closes the tooltip. Progress text is not written directly; it goes through a UILabelString on
 * the achieve label, which formats a system message id with progress and goal as its arguments.
 */
using Game.Core.Common;
using Game.Core.Extension;
using Game.Form.Row;
using Game.Form.Table;
using UnityEngine;

namespace Game
{
    namespace Gui
    {
        namespace Component
        {
            public class DailyMissionItem : MonoBehaviour
            {
                [SerializeField] private UILabel _titleLabel;
                [SerializeField] private UILabel _achieveLabel;
                [SerializeField] private UILabel _rewardItemAmountLabel;  // уј▓тЙЌуЅЕтЊЂТЋ░жЄЈТаЄуГЙ
                [SerializeField] private ItemIcon _itemIcon;  // уј▓тЙЌуЅЕтЊЂтЏЙТаЄ
                [SerializeField] private UIButton _goButton;
                [SerializeField] private UIButton _rewardButton;
                [SerializeField] private UISprite _rewardedBlack;  // ти▓жбєтЈќтљјуџётљЉтидВ╗УТ╗ЉуџёжЂ«ТЮ┐

                /// <summary>
                /// Only stored and returned through MissionID; nothing else in this class reads it.
                /// </summary>
                private int _missionID;
                private int _itemAmount;
                /// <summary>
                /// Read by the tooltip handler. While it is null, pressing the icon shows nothing,
                /// but releasing still closes the tooltip.
                /// </summary>
                ItemDesignData _itemData;

                // Use this for initialization
                void Awake()
                {
                    // GetAddComponent reuses the listener on the icon object or adds one.
                    // Assigning onPress replaces any handler already set there.
                    _itemIcon.gameObject.GetAddComponent<UIEventListener>().onPress = ItemOnPress;
                }

                // Use this for initialization
                void Start()
                {
                    
                }

                // Update is called once per frame
                void Update()
                {
                    
                }

                ///<summary>
                ///уЋЎтЈѕТїЅжњ«
                ///</summary>
                public UIButton GoButton 
                { 
                    get
                    {
                        return _goButton;
                    }
                }

                public UIButton RewardButton
                {
                    get
                    {
                        return _rewardButton;
                    }
                }

                public int MissionID
                {
                    get
                    {
                        return _missionID;
                    }
                }

                public void SetMissionID(int missionID)
                {
                    _missionID = missionID;
                }

                /// <summary>
                /// Loads the reward icon and stores the amount for the tooltip. The amount label is
                /// hidden here and its text only prepared, so by default the count appears only in
                /// the tooltip.
                /// </summary>
                public void SetItemData(ItemDesignData itemData, int itemAmount)
                {
                    _itemData = itemData;
                    _itemAmount = itemAmount;
                    // ItemIcon empties itself when itemData is null or its type is not a defined
                    // ItemType.
                    _itemIcon.SetItemData(_itemData);
                    _rewardItemAmountLabel.gameObject.SetActive(false);
                    _rewardItemAmountLabel.text = string.Format("{0}", _itemAmount);
                }

                public void SetTitle(string title)
                {
                    _titleLabel.gameObject.SetActive(true);
                    _titleLabel.text = title;
                }

                /// <summary>
                /// Example: progress 3 and goal 5 become the two format arguments of message
                /// sysMsgID, so the label shows that message filled with 3 and 5.
                /// </summary>
                public void SetAchieve(int sysMsgID, int progress, int goal)
                {
                    object[] sysMsgObjs = new object[2] { progress, goal };
                    ChangeUILabelText(_achieveLabel, sysMsgID, sysMsgObjs);
                }

                public void SetRewarded(bool rewarded)
                {
                    _rewardedBlack.gameObject.SetActive(rewarded);
                }

                /// <summary>
                /// state is true when the icon is pressed and false when it is released.
                /// </summary>
                private void ItemOnPress(GameObject go, bool state)
                {
                    if (state)
                    {
                        if (_itemData != null)
                        {
                            // The switch uses the item's id, not its type field. Ids 1 and 2 put
                            // the amount first: with amount 500 the text is "500 <name>". Every
                            // other id gives "<name> x 500".
                            int itemType = _itemData.id;
                            string toolTipText;
                            switch (itemType)
                            {
                                case 1:
                                case 2:
                                    toolTipText = string.Format("{0} {1}", _itemAmount, _itemData.name);
                                    break;
                                default:
                                    toolTipText = string.Format("{0} x {1}", _itemData.name, _itemAmount);
                                    break;
                            }

                            SingletonBase<Game.Core.Scene.SceneGlobal>.Instance.ShowToolTip(toolTipText);
                        }
                    }
                    else
                    {
                        SingletonBase<Game.Core.Scene.SceneGlobal>.Instance.CloseToolTip();
                    }
                }

                private void ChangeUILabelText(UILabel uiLabel, int sysMsgID, object[] sysMsgObjs)
                {
                    // The label gets a UILabelString if it lacks one; all text changes below go
                    // through it.
                    UILabelString uiLabelString = uiLabel.gameObject.GetAddComponent<UILabelString>();

                    if (uiLabelString == null)
                    {
                        return;
                    }

                    // Id 0 clears the text first. The call below still runs afterwards with id 0.
                    if (sysMsgID == 0)
                    {
                        uiLabelString.ClearText();
                    }
                    // With no arguments given, the label's current text becomes the single format
                    // argument.
                    if (sysMsgObjs == null)
                    {
                        sysMsgObjs = new object[] { uiLabel.text };
                    }

                    uiLabelString.SetNewIdAndChangeText(sysMsgID, sysMsgObjs);
                }
            }
        }
    }
}
