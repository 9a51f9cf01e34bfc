/*
 * Loading panel implementing ILoadingBehavior with no visible progress. Progress is only stored,
 * so RunDone reports when the caller has passed exactly 1. Fly-in and fly-out play tween groups 1
 * and 2 through one UIPlayTween and use the same three-flag handshake as the other transition
 * panels. DoFlyIn activates the panel first and then ignores repeat calls while a fly is running
 * or fly-in has finished; activation resets the flags through Init.
 */
using System;
using UnityEngine;
using Game.Core.Event;
using Game.Core.Gui.Interface;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using LogUtil = TitanUtil.Log;
using Game.Core.Extension;

namespace Game.Gui.Panel
{
	public class PanelTransitions2: PanelBase, ILoadingBehavior
	{


		#region MEMBER FIELD
        private enum TweenGroup
        {
            FlyIn = 1,

            FlyOut,
        }
		
		[SerializeField] private UISprite _laceLeft;
		
		[SerializeField] private UISprite _laceRight;
		
		[SerializeField] private Animation _panelConnectiing;

		[SerializeField] private UISprite _background;

		private UIPlayTween 	_playTween;
		private float 			_progress;
		private bool 			_flyedIn;
		private bool 			_flyedOut;
		private bool 			_waitFly;
		#endregion





		#region PUBLIC FUNC
		public bool WaitFlyedIn()
		{
			return _waitFly && !_flyedIn;
		}

		public bool WaitFlyedOut()
		{
			return _waitFly && !_flyedOut;
		}

		public bool RunDone()
		{
			// Exact float comparison: the caller must pass exactly 1f.
			return _progress == 1f;
		}
		
		public void ResetProgressBar()
		{
			_progress = 0f;
		}

		public void UpdateProgressBar( float progress )
		{
			_progress = progress;
		}
		
		public void DoFlyIn()
		{
			if( !IsActive ) SetActive( true );

			// Checked after activation, because activating runs Init, which clears the flags.
			if( _waitFly || _flyedIn ) return;
			
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				_flyedIn = true;
				_waitFly = false;
			}, true);
			
			_flyedIn = false;
			_waitFly = true;
			_playTween.tweenGroup = (int)TweenGroup.FlyIn;
			_playTween.Play( true );
		}

		public void DoFlyOut()
		{
			if( _waitFly || _flyedOut ) return;
			
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				_flyedOut = true;
				_waitFly = false;
				// Deactivating here means the next activation starts again from Init.
				SetActive( false );
			}, true);
			
			_flyedOut = false;
			_waitFly = true;
			_playTween.tweenGroup = (int)TweenGroup.FlyOut;
			_playTween.Play( true );

		}
		#endregion
				



		#region PRIVATE FUNC
		protected override void OnPanelAwake()
		{
			_playTween = gameObject.GetAddComponent<UIPlayTween>();
			_playTween.includeChildren = true;
			_playTween.resetOnPlay = true;
			_playTween.playDirection = AnimationOrTween.Direction.Forward;
		}

		protected override void OnPanelStart()
		{
		}


		protected override void OnPanelUpdate()
		{
			if( _waitFly ) return;
		}

		protected override void OnPanelEnable()
		{
			Init();
		}

		protected override void OnPanelDisable()
		{}

		protected override void OnPanelDestroy()
		{}

		private void Init()
		{

			_flyedOut 	= false;
			_flyedIn 	= false;
			_waitFly 	= false;
			
			ResetProgressBar();
			
			// Disables only child tweeners in group 1 or 2 (FlyIn or FlyOut), leaving tweeners in
			// other groups alone, so the fly tweens run only when the UIPlayTween plays them.
			UITweener[] tweeners = GetComponentsInChildren<UITweener>();
			foreach(var t in tweeners)
			{
				if(Enum.IsDefined(typeof(TweenGroup), t.tweenGroup))
				{
					t.enabled = false;
				}
			}
		}
		#endregion
	}
}
