/*
 * Loading panel with three variants (main, relationship, branch), each a GameObject with its own
 * description label. Callers call SetType and SetDesc before DoFlyIn. DoFlyIn refuses while the
 * type is None, activates the panel, shows the chosen variant with the stored text, and plays
 * fly-in; Init, run on enable, hides all variants and resets progress and the fly flags.
 * Context-menu entries run a demo sequence through the Wait coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using Game.Core.Gui.Panel;
using Game.Core.Gui.Interface;
using TitanUtil;
using Game.Core.Extension;


namespace Game.Gui.Panel
{
	public class PanelTransitions3 : PanelBase, ILoadingBehavior
	{
		public enum Type
		{
			None = 0,

			Main = 1,

			Relationship = 2,

			Branch = 3,
		}

		private enum TweenGroup
        {
            FlyIn = 1,

            FlyOut,
        }

		[SerializeField]
		private GameObject 	_mainEventGo;

		[SerializeField]
		private GameObject	_relationshipEventGo;

		[SerializeField]
		private GameObject	_branchEventGo;

		[SerializeField]
		private UILabel 	_descMainLabel;

		[SerializeField]
		private UILabel 	_descRelationshipLabel;
		
		[SerializeField]
		private UILabel 	_descBranchLabel;

		/// <summary>
		/// Stored as an int; a value outside Type's named variants activates no variant in
		/// DoFlyIn's switch.
		/// </summary>
		private int				_type;
		private UIPlayTween 	_playTween;
		private float 			_progress;
		private bool 			_flyedIn;
		private bool 			_flyedOut;
		private bool 			_waitFly;
		private string			_descStr;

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
			if (_type == (int)Type.None)
			{
				Log.Warn("This transitions panel need to set type first.");
				return;
			}

			// The variant is switched on only after activation, because Init, run from
			// OnPanelEnable, switches all variants off.
			if( !IsActive ) SetActive( true );

			if( _waitFly || _flyedIn ) return;

			switch((Type)_type)
			{
				case Type.Main:
					_mainEventGo.SetActive(true);
					_descMainLabel.text = _descStr;
					break;
				case Type.Relationship:
					_relationshipEventGo.SetActive(true);
					_descRelationshipLabel.text = _descStr;
					break;
				case Type.Branch:
					_branchEventGo.SetActive(true);
					_descBranchLabel.text = _descStr;
					break;
			}

			_flyedIn = false;
			_waitFly = true;
			// One-shot handler that marks fly-in as done.
			EventDelegate.Add(_playTween.onFinished, () => 
    		{
				_flyedIn = true;
				_waitFly = false;
			}, true);
			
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
				SetActive( false );
			}, true);
			
			_flyedOut = false;
			_waitFly = true;
			_playTween.tweenGroup = (int)TweenGroup.FlyOut;
			_playTween.Play( true );
		}


		public void SetType(int type)
		{
			_type = type;
		}

		public void SetDesc(string content)
		{
			_descStr = content;
		}
		#endregion
				

		/// <summary>
		/// These entries appear in the Unity inspector's context menu; each sets a type, flies in
		/// and runs the demo progress loop.
		/// </summary>
		[ContextMenu("Show Main")]
		public void ShowMain()
		{
			SetType((int)Type.Main);
			DoFlyIn();

			StartCoroutine(Wait());
		}

		[ContextMenu("Show Relationship")]
		private void ShowRelationship()
		{
			SetType((int)Type.Relationship);
			DoFlyIn();
			
			StartCoroutine(Wait());
		}

		[ContextMenu("Show Branch")]
		private void ShowBranch()
		{
			SetType((int)Type.Branch);
			DoFlyIn();

			StartCoroutine(Wait());
		}

		#region PRIVATE FUNC
		protected override void OnPanelAwake()
		{
			_playTween = gameObject.GetAddComponent<UIPlayTween>();
			_playTween.includeChildren = true;
			_playTween.resetOnPlay = true;
			_playTween.playDirection = AnimationOrTween.Direction.Forward;

			// Keeps the description labels from being set to null when no SetDesc call came before
			// DoFlyIn.
			_descStr = string.Empty;
		}

		protected override void OnPanelStart()
		{
		}


		protected override void OnPanelUpdate()
		{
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
			// With any variant missing, the panel warns and deactivates itself instead of
			// initializing.
			if (_mainEventGo == null || _relationshipEventGo == null || _branchEventGo == null)
			{
				Log.Warn("One of these gameobject is null, please check!");
				SetActive(false);
				return;
			}
			_flyedOut 	= false;
			_flyedIn 	= false;
			_waitFly 	= false;
			
			ResetProgressBar();

			UITweener[] tweeners = GetComponentsInChildren<UITweener>();
			foreach(var t in tweeners)
			{	
				// Only tweeners in the FlyIn or FlyOut group are disabled.
				if(Enum.IsDefined(typeof(TweenGroup), t.tweenGroup))
				{
					t.enabled = false;
				}
			}

			_mainEventGo.SetActive(false);
			_relationshipEventGo.SetActive(false);
			_branchEventGo.SetActive(false);
		}
		#endregion



		/// <summary>
		/// Waits for fly-in, then raises progress by 0.01 per frame; Mathf.Min caps it so it ends
		/// at exactly 1f, which RunDone needs, after about 100 frames, and then it flies out.
		/// </summary>
		private IEnumerator Wait()
		{
			while(WaitFlyedIn())
			{
				Debug.Log("wait fly in");
				yield return null;
			}
			Debug.Log("flyed in");
				
			float progress = 0f;

			while(!RunDone())
			{	
				
				progress += 0.01f;
				UpdateProgressBar(Mathf.Min(progress, 1.0f));
				yield return null;
			}
			DoFlyOut();

			while(!WaitFlyedOut())
			{
				yield return null;
			}
		}
	}
}
