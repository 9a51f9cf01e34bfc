/*
 * Shows a message box whose content text and up to three buttons come from a QueryData. A request
 * that arrives while a message is already showing is queued; ClosePanel clears the current
 * message, cancels any pending delayed action, deactivates the panel and then shows the next
 * queued request in arrival order. Every close path (a button click, CloseSysMsg, or the delayed
 * action) adds a one-shot handler to the tween's onFinished and plays the tween in reverse, so
 * callbacks and ClosePanel run only after the exit animation ends. OnPanelAwake must run before
 * ShowMsg, because it creates the queue and the tween.
 */
using System;
using UnityEngine;
using Game.Core;
using Game.Core.Extension;
using Game.Core.Event;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using LogUtil = TitanUtil.Log;

using Game.Common;
using Game.Gui.Component;


namespace Game.Gui.Panel
{
	public class PanelSysMsg : PanelBase
	{

		[SerializeField]private UILabelString _labelContent;
		
		[SerializeField]private UILabelString _labelLeftBtn;
		
		[SerializeField]private UILabelString _labelMiddleBtn;
		
		[SerializeField]private UILabelString _labelRightBtn;
		
		[SerializeField]private UIButton _leftBtn;
		
		[SerializeField]private UIButton _middleBtn;
		
		[SerializeField]private UIButton _rightBtn;
		
		[SerializeField]private UIButton _closeBtn;
		
		private UIPlayTween _playTween;
		
		/// <summary>
		/// The message now on screen; null while none is shown. Together with IsActive it decides
		/// whether ShowMsg displays or queues.
		/// </summary>
		private QueryData _curQueryData;
		
		private System.Collections.Generic.Queue<QueryData> _queryQueue;
		
		public delegate void onFinish();
		/// <summary>
		/// Called once when the panel is disabled and then cleared, so each assignment fires at
		/// most once.
		/// </summary>
		public onFinish onFinished;


		public bool IsDone
		{
			get{ return !gameObject.activeInHierarchy; }
		}

		
		public void ShowMsg( QueryData queryData )
		{
			// The queued request is shown later by ClosePanel, after the current one closes.
			if( IsActive && _curQueryData != null )
			{
				_queryQueue.Enqueue( queryData );
				return;
			}
			
			_curQueryData = queryData;
			// Each message picks its own entering tween group.
			_playTween.tweenGroup = (int)_curQueryData.EnteringNum;
				
			if( !IsActive ) SetActive( true );
			
			if( _labelContent != null )
			{
                _labelContent.SetNewIdAndChangeText(_curQueryData.ContentID, _curQueryData.ContentArgs);
			}
			
            // Hide all three buttons first so buttons from the previous message do not carry over;
            // only buttons with a nonzero string ID are turned back on. Example: LeftBtnStrID 0,
            // MiddleBtnStrID 0, RightBtnStrID 5 shows only the right button.
            _leftBtn.gameObject.SetActive(false);
            _rightBtn.gameObject.SetActive(false);
			_middleBtn.gameObject.SetActive(false);
			
			if( _curQueryData.MiddleBtnStrID != 0 )
			{
                _middleBtn.gameObject.SetActive(true);
				_labelMiddleBtn.SetNewIdAndChangeText( _curQueryData.MiddleBtnStrID );
			}
			if( _curQueryData.LeftBtnStrID != 0 )
			{
                _leftBtn.gameObject.SetActive(true);
				_labelLeftBtn.SetNewIdAndChangeText( _curQueryData.LeftBtnStrID );
			}
			
			if( _curQueryData.RightBtnStrID != 0 )
			{
                _rightBtn.gameObject.SetActive(true);
				_labelRightBtn.SetNewIdAndChangeText( _curQueryData.RightBtnStrID );
			}

			if ( _curQueryData != null && _curQueryData.DelayTime != 0f )
			{
				// A nonzero DelayTime schedules an automatic close by method name; ClosePanel
				// cancels it if the message closes first.
				Invoke("DelayToDoAction", _curQueryData.DelayTime);
			}
		}

		#region UI FUNC
		
		public void CloseSysMsg()
		{
			// Closing an inactive panel does nothing.
			if( !IsActive ) return;
				
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				// Copy the data first, because ClosePanel nulls _curQueryData and may already show
				// the next queued message before CloseCb runs.
				QueryData closingData = _curQueryData;
				ClosePanel();
				
				if( closingData != null && closingData.CloseCb != null )
					closingData.CloseCb();
			}, true);
			
			_playTween.Play( false );
		}
		
		#endregion UI FUNC
        
		protected override void OnPanelAwake()
		{
            // All four buttons share ClickButton, which tells them apart by comparing GameObjects.
            UIEventListener event_listener = _leftBtn.gameObject.GetAddComponent<UIEventListener>();
            event_listener.onClick = ClickButton;

            event_listener = _middleBtn.gameObject.GetAddComponent<UIEventListener>();
            event_listener.onClick = ClickButton;

            event_listener = _rightBtn.gameObject.GetAddComponent<UIEventListener>();
            event_listener.onClick = ClickButton;

            event_listener = _closeBtn.gameObject.GetAddComponent<UIEventListener>();
            event_listener.onClick = ClickButton;

			_queryQueue = new System.Collections.Generic.Queue<QueryData>();
            
			// The tween plays forward on activation and restarts from the beginning on each play.
			_playTween = gameObject.GetAddComponent<UIPlayTween>();
			_playTween.playDirection = AnimationOrTween.Direction.Forward;
			_playTween.resetOnPlay = true;
			_playTween.trigger = AnimationOrTween.Trigger.OnActivate;
		}
		
		protected override void OnPanelStart()
		{
		}
		
		protected override void OnPanelUpdate()
		{
		}
		
		protected override void OnPanelEnable()
		{
			_playTween.Play( true );
		}
		
		protected override void OnPanelDisable()
        {
            if (onFinished != null)
			{
				onFinished();
				onFinished = null;
			}				
		}
		
		protected override void OnPanelDestroy()
		{
		}
		
		private void DelayToDoAction()
		{
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				// Here the callback runs before ClosePanel, while _curQueryData still holds the
				// closing message.
				if( _curQueryData != null && _curQueryData.DelayCb != null )
					_curQueryData.DelayCb();
				
				ClosePanel();
			}, true);
			
			_playTween.Play( false );
		}

        private void ClickButton(GameObject go)
		{
            // The callback is read at click time, so it belongs to the message that was clicked
            // even if the queue moves on later. Any object other than the three option buttons
            // returns here without closing.
            System.Action cb = null;

			if( go == _leftBtn.gameObject )
                cb = _curQueryData == null ? null : _curQueryData.LeftBtnCb;
            else if (go == _middleBtn.gameObject)
                cb = _curQueryData == null ? null : _curQueryData.MiddleBtnCb;
			else if( go == _rightBtn.gameObject )
                cb = _curQueryData == null ? null : _curQueryData.RightBtnCb;
			else return;
			
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				if( cb != null )
				{
					cb();
				}
			
				ClosePanel();
			}, true);
			
			_playTween.Play( false );
		}
		private void ClosePanel()
		{
			_curQueryData = null;
			CancelInvoke("DelayToDoAction");
			SetActive( false );
			// Show the next waiting request, if there is one.
			if (_queryQueue.Count > 0)
				ShowMsg(_queryQueue.Dequeue());
		}
	}

}
