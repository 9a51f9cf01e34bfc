/*
 * Shows one stat row on the result screen: the new value drawn as digit sprites, the gain as a
 * label, and tweens for the row and its arrow. DataBind builds the digits, cloning the first digit
 * sprite on demand. PlayAnimation plays the row tween, then starts the arrow and calls back.
 */
using UnityEngine;
using Game.Gui.Component;
using Game.Core.Extension;

namespace Game.Backpack.Refine
{
	public sealed class RFUIResultInfoIncr : MonoBehaviour
	{
		private const string SPRITE_NAME_FORMAT = "nbr_green_{0}";
		private const string INCR_FORMAT = "(+{0})";
		
		[SerializeField] private UISprite _arrow;
		[SerializeField] private GameObject[] _numPositions = new GameObject [4];
		[SerializeField] private UILabel _incr;
		
		private RFUITweener _arrowTw;
		private RFUITweener _tw;
		private GameObject _numPrefab;
		private UISprite[] _nums;
		
		private bool _initDone;
		
		void OnEnable()
		{
			Init();
			InitUI();
		}
		
		void OnDestroy()
		{
			UnInit();
		}
		
		void Init()
		{
			if (_initDone) return;
			_initDone = true;
			
			if (_arrow != null)
				_arrowTw = _arrow.gameObject.GetAddComponent<RFUITweener>();
			
			_tw = gameObject.GetAddComponent<RFUITweener>();
			
			_nums = new UISprite[_numPositions.Length];
			// The sprite at the first position is the template cloned into the other positions
			// when more digits are needed.
			if (_numPositions.Length > 0 && _numPositions[0] != null) {
				_numPrefab = _numPositions[0];
				_nums[0] = _numPrefab.GetComponent<UISprite>();
			}
		}
		
		void UnInit()
		{
			if (_initDone)
			{
				_arrowTw = null;
				
				_tw = null;
				_numPrefab = null;
				_nums = null;
				
				_initDone = false;
			}
		}
		
		void InitUI()
		{
			if (!_initDone) return;
			
			for (int i = 0; i < _nums.Length; ++i) {
				if (_nums[i] != null) {
					_nums[i].spriteName = null;
					_nums[i].enabled = false;
				}
			}
			_incr.text = null;
			
			if (_arrowTw != null)
				_arrowTw.Reset();
			
			_tw.Reset();
		}
		
		public void DataBind(int newValue, int diffValue)
		{
			Init();
			InitUI();
			
			// The digits are reversed so index 0 is the ones digit: 125 becomes "521", and
			// position 0 shows 5. Digits beyond the position count are dropped, so 12345 with four
			// positions shows 2345.
			char[] newValueArr = newValue.ToString().ToCharArray();
			System.Array.Reverse(newValueArr);
			
			string newValueStr = new string(newValueArr);
			for (int i = 0; i < newValueStr.Length; ++i) {
				if (i >= _nums.Length)
					continue;
				
				if (_nums[i] == null) {
					GameObject go = NGUITools.AddChild(_numPositions[i], _numPrefab);
					_nums[i] = go.GetComponent<UISprite>();
					_nums[i].alpha = 1.0f;
				}
				
				// Each digit character picks its sprite; 5 becomes nbr_green_5.
				_nums[i].spriteName = string.Format(SPRITE_NAME_FORMAT, newValueStr[i]);
				_nums[i].enabled = true;
			}
			
			// A gain of 3 shows as "(+3)".
			_incr.text = string.Format(INCR_FORMAT, diffValue);
		}
		
		public void PlayAnimation(System.Action cb)
		{
			// The callback fires as soon as the arrow tween starts, not when it ends.
			System.Action action = delegate() {
				if (_arrowTw != null) {
					_arrowTw.PlayTweener(null);
				}
				
				if (cb != null)
					cb();
			};
			
			_tw.PlayTweener(action);
		}
		
		public void Reset()
		{
			InitUI();
		}
	}

}
