/*
 * Runs all UITweeners on its own GameObject as one group. On enable they are rewound and disabled.
 * PlayTweener enables them, plays them forward and calls back once the play-once tweeners finish,
 * and SetTweenToEnd snaps supported tween types to their end value. The setters apply a value to
 * every tweener but are ignored before Init has collected them.
 */
using System;

using UnityEngine;

using TitanUtil;

namespace Game.Backpack.Refine
{
	public class RFUITweener : MonoBehaviour
	{
		private UITweener[] _tweeners;
		/// <summary>
		/// Number of tweeners with the Once style; PlayTweener waits for this many finishes.
		/// </summary>
		private int _onceTweenerCount = 0;
		private bool _initDone = false;

		// 便捷属性
		public float duration
		{
			set
			{
				if(!_initDone)
				{
					return;
				}
				for(int i = 0; i < _tweeners.Length; i++)
				{
					_tweeners[i].duration = value;
				}
			}
		}

		public float startDelay
		{
			set
			{
				if(!_initDone)
				{
					return;
				}
				for(int i = 0; i < _tweeners.Length; i++)
				{
					_tweeners[i].delay = value;
				}
			}
		}

		public int tweenGroup
		{
			set
			{
				if(!_initDone)
				{
					return;
				}
				for(int i = 0; i < _tweeners.Length; i++)
				{
					_tweeners[i].tweenGroup = value;
				}
			}
		}

		private void OnEnable()
		{
			Init();
			InitUI();
		}

		private void OnDestroy()
		{
			UnInit();
		}

		private void Init()
		{
			if(_initDone)
			{
				return;
			}
			_initDone = true;
			this._tweeners = GetComponents<UITweener>();
			for(int i = 0; i < _tweeners.Length; i++)
			{
				if(_tweeners[i].style == UITweener.Style.Once)
				{
					_onceTweenerCount++;
				}
			}
		}

		private void UnInit()
		{
			if(_initDone)
			{
				_tweeners = null;
				_onceTweenerCount = 0;
				_initDone = false;
			}
		}

		private void InitUI()
		{
			if(_tweeners == null)
			{
				return;
			}
			for(int i = 0; i < _tweeners.Length; i++)
			{
				_tweeners[i].ResetToBeginning();
				_tweeners[i].enabled = false;
			}
		}

		/// <summary>
		/// If the object is inactive or has no tweeners, the callback runs at once. Otherwise each
		/// Once tweener gets a one-shot finish handler, and all handlers share one counter. With
		/// two Once tweeners and one looping tweener, the callback fires on the second finish.
		/// </summary>
		public void PlayTweener(Action cb)
		{
			Init();
			int finished = 0;
			EventDelegate.Callback onFinished = () =>
			{
				finished++;
				if(_tweeners != null && finished < _onceTweenerCount) // 仅支持只动一次的动画
				{
					return;
				}
				if(cb != null)
				{
					cb();
				}
			};
			if(!this.gameObject.activeInHierarchy || _tweeners == null)
			{
				if(cb != null)
				{
					cb();
				}
				return;
			}
			for(int i = 0; i < _tweeners.Length; i++)
			{
				UITweener tweener = _tweeners[i];
				if(_tweeners[i].style == UITweener.Style.Once)
				{
					EventDelegate.Add(tweener.onFinished, onFinished, true);
				}
				tweener.enabled = true;
				tweener.PlayForward();
			}
		}

		/// <summary>
		/// Sets position, scale, alpha or colour tweens straight to their end value without playing
		/// them; other tween types are logged as errors.
		/// </summary>
		public void SetTweenToEnd()
		{
			Init();
			if(!this.gameObject.activeInHierarchy || _tweeners == null)
			{
				return;
			}
			for(int i = 0; i < _tweeners.Length; i++)
			{
				UITweener tweener = _tweeners[i];
				var type = tweener.GetType();
				if(type == typeof(TweenPosition))
				{
					(tweener as TweenPosition).value = (tweener as TweenPosition).to;
				}
				else if(type == typeof(TweenScale))
				{
					(tweener as TweenScale).value = (tweener as TweenScale).to;
				}
				else if(type == typeof(TweenAlpha))
				{
					(tweener as TweenAlpha).value = (tweener as TweenAlpha).to;
				}
				else if(type == typeof(TweenColor))
				{
					(tweener as TweenColor).value = (tweener as TweenColor).to;
				}
				else
				{
					Log.Error("undefined tween type: {0}", type);
				}
			}
		}

		/// <summary>
		/// Rewinds and disables all tweeners, as on enable.
		/// </summary>
		public void Reset()
		{
			InitUI();
		}
	}
}
