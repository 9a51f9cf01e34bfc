/*
 * Weekly summary screen. It compares each basic attribute and the money before and after the week,
 * shows a rank badge and an optional dialogue line. The caller fills it through SetPlayerData,
 * which writes the attribute rows at once, and through SetMoneyValue, SetDialogue,
 * SetRevertItemNum and SetRank. The rank is drawn only when the panel is enabled, so SetRank must
 * come first. Every UIPlayTween in the hierarchy is indexed by group and reports its completion to
 * OnPlayTweenGroupFinished. That handler chains the rank-up animation and raises event 2 when
 * group 2 ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Attrs;
using TitanUtil;

namespace Game.Gui.Panel
{
    public sealed class PanelWeeklyStatisticEvent : EventBase
    {
        private object _value;

        public PanelWeeklyStatisticEvent()
        {
        }

        public PanelWeeklyStatisticEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get
            {
                return _value;
            }
        }
    }

    public class PanelWeeklyStatistic : PanelBase
    {
        [SerializeField]
        private UILabel[] _oldAttrLabels;
        [SerializeField]
        private UILabel[] _newAttrLabels;
        [SerializeField]
        private UILabel[] _differenceLabels;

        [SerializeField]
        private UILabel _oldMoneyLabel;
        [SerializeField]
        private UILabel _newMoneyLabel;

        [SerializeField]
        private UIButton _lastWeekButton;
        [SerializeField]
        private UIButton _okButton;

        [SerializeField]
        private GameObject _dialogueRoot;

        [SerializeField]
        private UILabel _dialogue;

        [SerializeField]
        private UISprite _rankSprite;

        [SerializeField]
        private UILabel _itemNumLabel;

        /// <summary>
        /// Maps rank to the icon id handed to AssignAtlasCtrl. SetRankSprite accepts only these
        /// keys, 1 to 6.
        /// </summary>
        private Dictionary<int, int> _rankIcon = new Dictionary<int, int>()
        {
          {1, 196},
          {2, 188},
          {3, 187},
          {4, 186},
          {5, 185},
          {6, 184},
        };

        private Dictionary<int, UIPlayTween> _tweens;

        private PlayerAttrs _playerAttrs;

        private int _rank;
        private bool _rankUp;

        /// <summary>
        /// Row colours: _colorUp for a gain, _colorDown for a loss and _colorKeep for no change.
        /// Row 12 swaps up and down.
        /// </summary>
        private Color _colorUp = new Color(2.0f / 255, 246.0f / 255, 195.0f / 255);
        private Color _colorDown = new Color(1.0f, 0.0f, 0.0f);
        private Color _colorKeep = new Color(1.0f, 239.0f / 255, 199.0f / 255);

        public EventDispatcher<PanelWeeklyStatisticEvent> Event
        {
            get;
            private set;
        }


        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelWeeklyStatisticEvent>();

            EventDelegate.Add(_okButton.onClick, OkOnClick);
            EventDelegate.Add(_lastWeekButton.onClick, LastWeekOnClick);

            _tweens = new Dictionary<int, UIPlayTween>();

            // Inactive children are included, so tweens under hidden objects are indexed too. Each
            // tween gets an EventDelegate bound by method name to OnPlayTweenGroupFinished, with
            // its group as the argument. Renaming that method or changing its int parameter
            // therefore breaks the chain without a compile error.
            foreach (var tween in this.gameObject.GetComponentsInChildren<UIPlayTween>(true))
            {
                if (_tweens.ContainsKey(tween.tweenGroup))
                {
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }
                tween.resetOnPlay = true;
                _tweens[tween.tweenGroup] = tween;

                var eventDelegate = new EventDelegate(this, "OnPlayTweenGroupFinished");
                eventDelegate.parameters[0] = new EventDelegate.Parameter(tween.tweenGroup);
                EventDelegate.Add(tween.onFinished, eventDelegate);
            }
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelEnable()
        {
            // A _rank of 0 means SetRank has not been called, and no badge is set. With _rankUp,
            // the badge starts at rank - 1 and animates to the new rank.
            if(_rank != 0)
            {
                if(_rankUp)
                {
                    SetRankUpSprite(_rank);
                } 
                else
                {
                    SetRankSprite(_rank);
                }
            }
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        public void SetPlayerData(PlayerAttrs playerAttrs)
        {
            _playerAttrs = playerAttrs;

            InitUI();
        }

        public void SetRevertItemNum(int n)
        {
            _itemNumLabel.text = string.Format("({0})", n);
        }

        /// <summary>
        /// When group 2 finishes, event 2 is raised. When group 4 finishes, which is part of the
        /// rank-up sequence, the badge switches to the real rank and RankIn plays.
        /// </summary>
        private void OnPlayTweenGroupFinished(int group)
        {
            if (group == 2)
            {
                Event.Dispatch(2, new PanelWeeklyStatisticEvent());
            }
            else if(group == 4)
            {
                SetRankSprite(_rank);
                PlayTweenGroup(PanelWeeklyStatisticTweenGroup.RankIn, true);
            }
        }

        /// <summary>
        /// A group with no tween logs a warning instead of throwing.
        /// </summary>
        public void PlayTweenGroup(PanelWeeklyStatisticTweenGroup group, bool forward)
        {
            int _group = (int)group;
            if (_tweens.ContainsKey(_group))
            {
                _tweens[_group].Play(forward);
            }
            else
            {
                Log.Warn("No 'UIPlayTween' component to play tween group {0}", _group);
            }
        }

        private void InitUI()
        {
            // Enum value n fills label row n - 1, so value 1 fills row 0; the label arrays need an
            // entry for every value. The old value comes from the temporary attributes and the new
            // value from the current ones.
            foreach (BasicAttrType type in Enum.GetValues(typeof(BasicAttrType)))
            {
                int i = (int)type - 1;
                SetAttrValue(i, _playerAttrs.GetTempBasicAttr(type), _playerAttrs.GetBasicAttr(type));
            }
        }

        private void SetAttrValue(int index, int oldValue, int newValue)
        {
            _oldAttrLabels[index].text = oldValue.ToString();
            // Only the displayed new value is capped. With old 9000 and new 12000, the label shows
            // 9999 but the difference is still (+3000).
            _newAttrLabels[index].text = (newValue > 9999) ? (9999).ToString() : newValue.ToString();

            int difference = newValue - oldValue;
            if (difference > 0)
            {
                _differenceLabels[index].text = string.Format("(+{0})", difference.ToString());

                _differenceLabels[index].color = (index == 12) ? _colorDown : _colorUp;
                _newAttrLabels[index].color = (index == 12) ? _colorDown : _colorUp;
            }
            else if (difference < 0)
            {
                _differenceLabels[index].text = string.Format("({0})", difference.ToString());

                _differenceLabels[index].color = (index == 12) ? _colorUp : _colorDown;
                _newAttrLabels[index].color = (index == 12) ? _colorUp : _colorDown;
            }
            else
            {
                // A difference of zero prints "(0)".
                _differenceLabels[index].text = string.Format("({0})", difference.ToString());

                _differenceLabels[index].color = _colorKeep;
                _newAttrLabels[index].color = _colorKeep;
            }
        }

        public void SetRank(int rank, bool rankUp)
        {
            _rank = rank;
            _rankUp = rankUp;
        }

        private void SetRankSprite(int rank)
        {
            int iconID = _rankIcon[rank];
            var ctrl = _rankSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            ctrl.SetIconAtlasById(iconID);
            // Resizes the sprite to the new icon's native size.
            _rankSprite.MakePixelPerfect();
        }

        /// <summary>
        /// Shows the icon for rank - 1 first; rank 3, for example, starts at the rank-2 icon. After
        /// 1.5 s RankOut plays, and when group 4 finishes the icon for rank 3 replaces it.
        /// </summary>
        private void SetRankUpSprite(int rank)
        {
            _rank = rank;
            SetRankSprite(rank - 1);
            StartCoroutine(PlayRankUp());
        }

        /// <summary>
        /// Runs as a coroutine on this MonoBehaviour, so deactivating the panel within 1.5 s stops
        /// it before RankOut plays.
        /// </summary>
        private IEnumerator PlayRankUp()
        {
            yield return new WaitForSeconds(1.5f);
            PlayTweenGroup(PanelWeeklyStatisticTweenGroup.RankOut, true);
        }

        public void SetDialogue(string dialogue)
        {
            _dialogue.text = dialogue;

            // An empty string hides the whole dialogue box. Any other text, even whitespace, shows
            // it.
            if (dialogue == string.Empty)
            {
                _dialogueRoot.SetActive(false);
            }
            else
            {
                _dialogueRoot.SetActive(true);
            }
        }

        public void SetMoneyValue(long oldValue, long newValue)
        {
            _oldMoneyLabel.text = oldValue.ToString();
            _newMoneyLabel.text = newValue.ToString();
        }

        /// <summary>
        /// OK only starts the Leaving tween; any event that follows comes from
        /// OnPlayTweenGroupFinished when its group completes.
        /// </summary>
        private void OkOnClick()
        {
            PlayTweenGroup(PanelWeeklyStatisticTweenGroup.Leaving, true);
        }

        private void LastWeekOnClick()
        {
            Event.Dispatch(1, new PanelWeeklyStatisticEvent());
        }
    }
}
