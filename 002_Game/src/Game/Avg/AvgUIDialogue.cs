/*
 * Shows the speaker's name and the dialogue line, looked up by id in two design tables the caller
 * assigns. The close button toggles the dialogue frame: the frame's tweens play forward to hide it
 * and in reverse to show it, and the button's sprites switch to match. Init runs on enable and
 * before each SetCharAndDialogue. It records the button's pressed and normal sprite names before
 * overwriting pressedSprite.
 */
using Game.Avg.Event;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Avg
{
	public sealed class AvgUIDialogue : MonoBehaviour {
		[SerializeField]
		private AvgUIButton avgBtnClose;
		[SerializeField]
		private UILabel nameLbl;
		[SerializeField]
		private GameObject nameBg;
		[SerializeField]
		private UILabel dialogueLbl;
		[SerializeField]
		private GameObject dialogueFrame;
		
		private List<UITweener> _dialogueTween;
		private UIButton _btnClose;
		private string _btnCloseSprNameOpen;
		private string _btnCloseSprNameClose;
		private bool _initDone = false;
		private bool _dialogueEnable;
		
		#region Properties
		/// <summary>
		/// Must be assigned before SetCharAndDialogue receives a positive charID, because
		/// GetCharName reads it directly. DialogueTbl follows the same rule for positive dialogue
		/// ids.
		/// </summary>
		public CharacterDesignTable CharTbl {
			private get;
			set;
		}
		public DialogueDesignTable DialogueTbl {
			private get;
			set; 
		}
		public string CharName {
			get { return nameLbl.text; }
			private set { SetText(nameLbl, value); }
		}
		public string DialogueString {
			get { return dialogueLbl.text; }
			private set { SetText(dialogueLbl, value); }
		}
		
		public int Depth
		{
			set {
				avgBtnClose.Depth = value; 
			}
		}
		
		/// <summary>
		/// Starts false. Each close-button click flips it.
		/// </summary>
		public bool IsCloseDialogue { get { return !_dialogueEnable; } }
		#endregion
		
		
		private void OnEnable() {
			Init();
		}
		
		private void OnDestroy() {
			UnInit();
		}
		
		private void Init() {
			if (_initDone == true) {
				return;
			}
			_initDone = true;
			
			// Every tween on the frame is disabled, set to play once and rewound, so the frame
			// starts in its shown pose and the first toggle plays forward from the beginning.
			_dialogueTween = new List<UITweener>(dialogueFrame.GetComponents<UITweener>());
			for (int i = 0; i < _dialogueTween.Count; ++i) {
				_dialogueTween[i].enabled = false;
				_dialogueTween[i].style = UITweener.Style.Once;
				_dialogueTween[i].ResetToBeginning();
			}
			
			_dialogueEnable = true;
			
			_btnClose = avgBtnClose.GetComponent<UIButton>();
			// The pressed sprite is stored as the open look and the normal sprite as the close
			// look. Pressed is then set to the close look so every state matches while the
			// dialogue is visible.
			_btnCloseSprNameOpen = _btnClose.pressedSprite;
			_btnCloseSprNameClose = _btnClose.normalSprite;
			_btnClose.pressedSprite = _btnCloseSprNameClose;
			
			avgBtnClose.Event.AddListener(AvgUIButtonEvent.CLICK, OnAvgBtnCloseEvent);
			
			CharName = DialogueString = string.Empty;
		}
		
		/// <summary>
		/// The tables are cleared even when Init never ran.
		/// </summary>
		private void UnInit() {
			if (_initDone == true) {
				_dialogueTween.Clear();
				_dialogueTween = null;
				
				_dialogueEnable = false;
				
				_btnClose = null;
				_btnCloseSprNameOpen = null;
				_btnCloseSprNameClose = null;
				
				avgBtnClose.Event.RemoveListener(AvgUIButtonEvent.CLICK, OnAvgBtnCloseEvent);
				
				_initDone = false;
			}
			
			CharTbl = null;
			DialogueTbl = null;
		}
		
		/// <summary>
		/// Null or empty text becomes an empty string. A hidden label is activated, so setting text
		/// also shows the label.
		/// </summary>
		private void SetText(UILabel lbl, string text) {
			if (string.IsNullOrEmpty(text)) {
				lbl.text = string.Empty;
			} else {
				lbl.text = text;
			}
			
			if (lbl.gameObject.activeInHierarchy == false) {
				lbl.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// An id of 0 or less clears that field. The name background is shown only for a positive
		/// charID.
		/// </summary>
		public void SetCharAndDialogue(int charID, int dialogueID) {
			Init();
			
			CharName = (charID > 0) ? GetCharName(charID) : string.Empty;
			nameBg.SetActive((charID > 0));
			DialogueString = (dialogueID > 0) ? GetDialogue(dialogueID) : string.Empty;
		}
		
		private string GetCharName(int charID) {
			CharacterDesignData data = CharTbl.GetDesignData(charID);
			if (data != null) {
				return data.shortName;
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Dialogue text passes through TextHandler.CombineTextWithGameData before display. A
		/// missing row yields an empty string.
		/// </summary>
		private string GetDialogue(int dialogueID) {
			DialogueDesignData data = DialogueTbl.GetDesignData(dialogueID);
			if (data != null) {
				return TextHandler.CombineTextWithGameData(data.dialogue);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Hiding plays the tweens forward and gives every button state the open sprite. Showing
		/// plays them in reverse and restores the close sprite.
		/// </summary>
		private void OnAvgBtnCloseEvent(AvgUIButtonEvent evt) {
			_dialogueEnable = !_dialogueEnable;
			for (int i = 0; i < _dialogueTween.Count; ++i) {
				_dialogueTween[i].enabled = true;
				if (_dialogueEnable == true) {
					_dialogueTween[i].PlayReverse();
					_btnClose.normalSprite = _btnCloseSprNameClose;
					_btnClose.hoverSprite = _btnCloseSprNameClose;
					_btnClose.pressedSprite = _btnCloseSprNameClose;
				} else {
					_dialogueTween[i].PlayForward();
					_btnClose.normalSprite = _btnCloseSprNameOpen;
					_btnClose.hoverSprite = _btnCloseSprNameOpen;
					_btnClose.pressedSprite = _btnCloseSprNameOpen;
				}
			}
		}
	}
}
