/*
 * Turns drag and press callbacks on a UI button into events on its own dispatcher, each carrying
 * this button's game object. Pressing down dispatches PRESS and releasing dispatches CLICK.
 * ReplaceDefaultToState takes a snapshot of the button's four state colors and sprites the first
 * time it runs, then copies one state's look onto the normal and hover slots.
 */
using System.Collections.Generic;
using Game.Avg.Event;
using Game.Core.Event;
using UnityEngine;

namespace Game.Avg
{
	public sealed class AvgUIButton : MonoBehaviour {
		[SerializeField]
		private UISprite uiSprite;
		[SerializeField]
		private UILabel uiLabel;
		
		private EventDispatcher<AvgUIButtonEvent> _event;
		private UIButton _btn;
		private Dictionary<UIButtonColor.State, Color> _btnColors;
		private Dictionary<UIButtonColor.State, string> _btnSprites;
		private bool _initDone = false;
		
		#region Properties
		/// <summary>
		/// The dispatcher is created on first access, so listeners can attach at any time.
		/// </summary>
		public EventDispatcher<AvgUIButtonEvent> Event {
			get {
				if (_event == null)	{
					_event = new EventDispatcher<AvgUIButtonEvent>();
				}
				return _event;
			}
			private set {
				_event = value;
			}
		}
		public bool Active {
			get { return this.gameObject.activeInHierarchy; }
			set {
				if (Active != value) {
					this.gameObject.SetActive(value);
				}
			}
		}
		/// <summary>
		/// The label is drawn one depth above the sprite so the text stays in front of the button
		/// graphic.
		/// </summary>
		public int Depth {
			set {
				if (this.uiSprite != null) {
					this.uiSprite.depth = value;
				}
				if (this.uiLabel != null) {
					this.uiLabel.depth = value + 1;
				}
			}
		}
		#endregion
		
		private void OnDragOver() {
			this.Event.Dispatch(AvgUIButtonEvent.ROLLIN, new AvgUIButtonEvent(this.gameObject));
		}
		
		private void OnDragOut() {
			this.Event.Dispatch(AvgUIButtonEvent.ROLLOUT, new AvgUIButtonEvent(this.gameObject));
		}

		/// <summary>
		/// A release dispatches CLICK whatever happened during the press, including a drag off the
		/// button.
		/// </summary>
		private void OnPress(bool isPressed) {
			if (isPressed == true) {
				this.Event.Dispatch(AvgUIButtonEvent.PRESS, new AvgUIButtonEvent(this.gameObject));
			} else {
				this.Event.Dispatch(AvgUIButtonEvent.CLICK, new AvgUIButtonEvent(this.gameObject));
			}
		}

		private void OnDestroy() {
			UnInit();
		}
		
		/// <summary>
		/// The _initDone guard means the snapshot is taken only once. Later calls still read the
		/// original state values even after earlier calls overwrote the button's defaults.
		/// </summary>
		private void Init() {
			if (_initDone == true) {
				return;
			}
			_initDone = true;
			
			_btn = this.GetComponent<UIButton>();
			_btnColors = new Dictionary<UIButtonColor.State, Color>();
			_btnSprites = new Dictionary<UIButtonColor.State, string>();
			
			if (_btn != null) {
				_btnColors.Add(UIButtonColor.State.Normal, _btn.defaultColor);
				_btnColors.Add(UIButtonColor.State.Hover, _btn.hover);				
				_btnColors.Add(UIButtonColor.State.Pressed, _btn.pressed);
				_btnColors.Add(UIButtonColor.State.Disabled, _btn.disabledColor);
				
				_btnSprites.Add(UIButtonColor.State.Normal, _btn.normalSprite);
				_btnSprites.Add(UIButtonColor.State.Hover, _btn.hoverSprite);
				_btnSprites.Add(UIButtonColor.State.Pressed, _btn.pressedSprite);
				_btnSprites.Add(UIButtonColor.State.Disabled, _btn.disabledSprite);
			}
		}
		
		private void UnInit() {
			if (_initDone == true) {
				_btn = null;
				_btnColors.Clear();
				_btnColors = null;
				_btnSprites.Clear();
				_btnSprites = null;
			}
		}
		
		/// <summary>
		/// For example, passing Pressed gives the normal and hover states the original pressed
		/// color and sprite, so the button looks held down. The call does nothing if the object has
		/// no UIButton.
		/// </summary>
		public void ReplaceDefaultToState(UIButtonColor.State state) {
			Init();
			if (_btn == null) {
				return;
			}
			_btn.defaultColor = _btn.hover = _btnColors[state];
			_btn.normalSprite = _btn.hoverSprite = _btnSprites[state];
			_btn.SetState(state, true);
		}
	}
}
