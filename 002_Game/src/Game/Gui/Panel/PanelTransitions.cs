/*
 * Loading screen implementing ILoadingBehavior: a caller flies it in, feeds target progress with
 * UpdateProgressBar, flies it out, and polls WaitFlyedIn, WaitFlyedOut and RunDone. Each frame
 * OnPanelUpdate moves the displayed value _factor toward the target _progress, draws it as a
 * percentage with digit sprites, walks an optional character model across the bar, and raises
 * CHANGE_HINT once the current hint is at least 20 seconds old. Fly-in and fly-out share the
 * _waitFly, _flyedIn and _flyedOut flags and play tween groups 1 and 2 through one UIPlayTween.
 * OnPanelEnable resets all of this through Init.
 */
using System;
using UnityEngine;
using Game.Core;
using Game.Core.Event;
using Game.Core.Gui.Interface;
using Game.Core.Gui.Panel;
using Game.Core.Model.Character;
using LogUtil = TitanUtil.Log;
using Game.Core.Extension;

namespace Game.Gui.Panel
{
	public class PanelTransitions: PanelBase, ILoadingBehavior
	{
		/// <summary>
		/// Values match the tweenGroup numbers set on child UITweeners: FlyIn is 1, FlyOut is 2.
		/// </summary>
		private enum TweenGroup
		{
			FlyIn = 1,

			FlyOut,
		}

		/// <summary>
		/// Layout override for one widget, chosen by whether a model is shown; a zero Size or zero
		/// Position means leave that property unchanged.
		/// </summary>
		[Serializable]
		private class HintSpriteConfig
		{
			/// <summary>
			/// FormerlySerializedAs keeps values that were serialized under the field name _sprite.
			/// </summary>
			[SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("_sprite")] private UIWidget _widget;

			[SerializeField] private Vector2 _size;

			[SerializeField] private Vector3 _position;


			public UIWidget Widget
			{
				get { return _widget; }
			}

			public Vector2 Size
			{
				get { return _size; }
			}

			public Vector3 Position
			{
				get { return _position; }
			}
		}

		/// <summary>
		/// Seconds a hint stays before it may be replaced, measured with Time.realtimeSinceStartup.
		/// </summary>
		private const float ChangeHitTime = 20f;

		[SerializeField]
		private UIProgressBar 	_progressBar;

		[SerializeField]
		private UISprite		_downWord;

		[SerializeField]
		private UISprite		_loadingWord;

		[SerializeField]
		private UISprite		_units;
		
		[SerializeField]
		private UISprite		_tens;
		
		[SerializeField]
		private UISprite		_hundreds;
		
		[SerializeField]
		private UILabel			_hint;
		
		[SerializeField]
		private GameObject 		_dots;

		[SerializeField]
		private UIWidget[]		_adjustProgressWidgets;
		
		[SerializeField]
		private HintSpriteConfig[]		_enlargeSpriteConfig;

		[SerializeField]
		private HintSpriteConfig[]		_narrowSpriteConfig;

		[SerializeField]
		private GameObject		_refPosGo;

		[SerializeField]
		private UILabel			_downloadHint;

		[SerializeField]
		private UILabel			_showDownloadNoticeHint;

		private CharCtrl		_charCtrl;
		private UIRoot 			_uiRoot;
		private Camera 			_camera;
		private UIPlayTween 	_playTween;
		/// <summary>
		/// _progress is the target set by the caller, _factor is the value actually shown, and
		/// _time is when the hint last changed.
		/// </summary>
		private float 			_progress;
		private float 			_factor;
		private float			_time;
		private bool 			_flyedIn;
		private bool 			_flyedOut;
		private bool 			_waitFly;



		public EventDispatcher<PanelTransitionsEvent> Event
		{
			get;
			private set;
		}

		public bool HasModel
		{
			get{ return _charCtrl != null; }
		}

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
			// Exact comparison is possible because _factor is clamped to exactly 1.0 in
			// OnPanelUpdate.
			return _progressBar.value == 1f && _factor == _progressBar.value;
		}

		/// <summary>
		/// Reparents the model under this panel, hides it until Init, moves it to the panel's
		/// layer, places it 0.35 to the right of the reference object, and turns it 90 degrees
		/// about Y at scale 240.
		/// </summary>
		public void SetSdModel(CharCtrl c)
		{
			_charCtrl = c;
			_charCtrl.transform.parent = this.transform;
			_charCtrl.gameObject.SetActive(false);
			NGUITools.SetLayer(_charCtrl.gameObject, this.gameObject.layer);

			Vector3 posOffset = new Vector3(0.35f, 0, 0);
			Vector3 endPos = _refPosGo.transform.position + posOffset;
			_charCtrl.transform.position = endPos;
			_charCtrl.transform.localRotation = Quaternion.identity;
			_charCtrl.transform.localEulerAngles = new Vector3(0, 90, 0);
			_charCtrl.transform.localScale = new Vector3(240, 240, 240);
		}

		public void RemoveModel()
		{
			if (_charCtrl != null)
			{
				UnityEngine.Object.Destroy(_charCtrl.gameObject);
				_charCtrl = null;
			}
		}

		public void ResetProgressBar()
		{
			_progress = 0f;
			_factor = 0f;
			_progressBar.value = _progress;
		}
		
		public void UpdateProgressBar( float progress )
		{
			// Only stores the target; the bar itself moves in OnPanelUpdate.
			_progress = progress;
		}

		public void ShowDownLoadingOrLoading(bool showDownloading)
		{
			// Once the bar has started moving (_factor nonzero), the choice of words is fixed.
			if (_factor != 0f)
				return;

			if (!showDownloading)
			{
				_showDownloadNoticeHint.gameObject.SetActive(false);
				_downloadHint.gameObject.SetActive(false);
			}
			_loadingWord.gameObject.SetActive(true);
			_downWord.gameObject.SetActive(showDownloading);
		}
		
		public void DoFlyIn()
		{
			// Fly-in starts only from an inactive panel; repeat calls while it is active are
			// ignored.
			if( IsActive ) return;
			if( !IsActive ) SetActive( true );
			
			// One-shot handler, registered before Play so it catches this run's finish.
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				_flyedIn = true;
				_waitFly = false;
			}, true);
			
			_waitFly = true;
			_flyedIn = false;
			_playTween.tweenGroup = (int)TweenGroup.FlyIn;
			_playTween.Play( true );
		}
		
		public void DoFlyOut()
		{
			// Ignored while any fly is running or after fly-out has finished; on finish the panel
			// deactivates itself.
			if( _waitFly || _flyedOut ) return;
			
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				_flyedOut = true;
				_waitFly = false;
				SetActive( false );
			}, true);
			
			_waitFly = true;
			_flyedOut = false;
			_playTween.tweenGroup = (int)TweenGroup.FlyOut;
			_playTween.Play( true );
		}

		public void ShowFirstTimeDownloadNoticeHint()
		{
			_showDownloadNoticeHint.gameObject.SetActive(true);
		}

		public void SetHintText(string text)
		{
			// A new hint is ignored within 20 seconds of the last one; while _time is still 0 it
			// is always accepted. Example: set at 100 s, a call at 110 s is ignored and a call at
			// 120 s is accepted.
			if (_time != 0f && Time.realtimeSinceStartup - _time < ChangeHitTime)
				return;
			
			_hint.text = text;
			_time = Time.realtimeSinceStartup;
		}

		public void SetDownloadHintText(string text)
		{
			if (!_downloadHint.gameObject.activeInHierarchy)
				_downloadHint.gameObject.SetActive(true);
			
			_downloadHint.text = text;
		}

		protected override void OnPanelAwake()
		{
			Event = new EventDispatcher<PanelTransitionsEvent>();

			_playTween = gameObject.GetAddComponent<UIPlayTween>();
			_playTween.includeChildren = true;
			_playTween.playDirection = AnimationOrTween.Direction.Forward;
			_playTween.resetOnPlay = true;

			if (_uiRoot == null)
			{
				_uiRoot = NGUITools.FindInParents<UIRoot>(transform);
			}
			if (_uiRoot != null)
			{
				_camera = _uiRoot.GetComponentInChildren<Camera>();
				// Converts screen pixels to UIRoot virtual pixels. Example: activeHeight 720 on a
				// 1920×1080 camera gives 0.667, so the widgets are set 1280 wide, the full screen
				// width.
				float activeWindowPixelsToScreenPixelsRatio = (_uiRoot.activeHeight / (float)_camera.pixelHeight);
				float expectAdjustWidth = Mathf.CeilToInt(_camera.pixelWidth * activeWindowPixelsToScreenPixelsRatio);
				for (int i = 0, max = _adjustProgressWidgets.Length; i < max; ++i)
				{
					_adjustProgressWidgets[i].width = (int)expectAdjustWidth;
				}
			}

			// Disable every tweener that belongs to a group so none runs on its own; the
			// UIPlayTween starts them by group.
			UITweener[] tweener = GetComponentsInChildren<UITweener>();
			for (int i = 0; i < tweener.Length; ++i)
			{
				if (tweener[i].tweenGroup != 0)
				{
					tweener[i].enabled = false;
				}
			}
		}
		
		protected override void OnPanelStart()
		{}
		
		
		protected override void OnPanelUpdate()
		{
			// Progress is frozen while a fly animation runs.
			if( _waitFly ) return;
	
			if( _factor < _progress )
			{
				// Adds 0.03 per frame, so going from 0 to 1 takes about 34 frames; the clamp lands
				// exactly on 1.
				_factor = Mathf.Clamp(_factor + 0.03f, 0f, 1.0f);
				_progressBar.value = _factor;
				
				if (_charCtrl != null && _charCtrl.gameObject.activeInHierarchy)
				{
					Vector3 posOffset = new Vector3(-0.35f,0,0);
					Vector3 endPos = _refPosGo.transform.position + posOffset;

					// The model moves from 0.35 right to 0.35 left of the reference point,
					// interpolated by _factor, and stops moving once it reaches the end; at full
					// progress its Loadingend trigger is set.
					if (_charCtrl.transform.position.x > endPos.x)
					{
						Vector3 startPos = _refPosGo.transform.position + new Vector3(0.35f, 0, 0);
						_charCtrl.transform.position = Vector3.Lerp(startPos, endPos, _factor);
						if (RunDone())						
							_charCtrl.Animator.SetTrigger("Loadingend");
					}
				}
			}

			SetProgressNumber();

			// Fires every frame after 20 seconds until a SetHintText call resets _time.
			if (Time.realtimeSinceStartup - _time >= ChangeHitTime)
			{
				Event.Dispatch(PanelTransitionsEventType.CHANGE_HINT);
			}		
		}
		
		protected override void OnPanelEnable()
		{
			Init();
		}
		
		protected override void OnPanelDisable()
		{}
		
		protected override void OnPanelDestroy()
		{}

		private void SetProgressNumber()
		{
			// Example: 0.07 gives "007", showing only the units digit 7; 0.5 gives "050", showing
			// 5 and 0; 1.0 gives "100", where tens is shown as 0 because hundreds is active.
			int number = (int)(_factor*100);
			string str = number.ToString("000");

			_units.gameObject.SetActive(true);
			_units.spriteName = string.Format("nbr_{0}", str[2]);

			if ( str[0] != '0' )
			{
				_hundreds.gameObject.SetActive(true);
				_hundreds.spriteName = string.Format("nbr_{0}", str[0]);
			}
			else
			{
				_hundreds.gameObject.SetActive(false);
			}
			
			if ( str[1] != '0' || _hundreds.gameObject.activeInHierarchy )
			{
				_tens.gameObject.SetActive(true);
				_tens.spriteName = string.Format("nbr_{0}", str[1]);
			}
			else
			{
				_tens.gameObject.SetActive(false);
			}
			
		}

		private void SetHintSpriteConfigToSprite(HintSpriteConfig config)
		{
			if (config.Widget == null)
			{
				return;
			}

			// Zero values are treated as unset and skipped.
			if (config.Size != Vector2.zero)
			{
				config.Widget.width = (int) config.Size.x;
				config.Widget.height = (int) config.Size.y;
			}

			if (config.Position != Vector3.zero)
			{
				config.Widget.transform.localPosition = config.Position;
			}
		}

		private void Init()
		{
			_flyedOut 	= false;
			_flyedIn 	= false;
			_waitFly 	= false;
			_factor		= 0f;
			
			ResetProgressBar();
			SetProgressNumber();

			// With a model the narrow layout is used; without one, the enlarged layout is used.
			if (_charCtrl != null)
			{
				
				_charCtrl.gameObject.SetActive(true);

				Vector3 posOffset = new Vector3(0.35f,0,0);
				Vector3 endPos = _refPosGo.transform.position + posOffset;

				_charCtrl.transform.position = endPos;
				for (int i = 0; i < _narrowSpriteConfig.Length; i++)
				{
					HintSpriteConfig config = _narrowSpriteConfig[i];
					SetHintSpriteConfigToSprite(config);
				}
			}
			else
			{
				for (int i = 0; i < _enlargeSpriteConfig.Length; i++)
				{
					HintSpriteConfig config = _enlargeSpriteConfig[i];
					SetHintSpriteConfigToSprite(config);
				}
			}

			// Download hints start hidden each time the panel is enabled;
			// ShowFirstTimeDownloadNoticeHint and SetDownloadHintText switch them on.
			_downloadHint.gameObject.SetActive(false);
			_showDownloadNoticeHint.gameObject.SetActive(false);
			
			

		}
	}
}
