/*
 * Plays a success effect: every child gets a tweener, and PlayAnimation starts them all and calls
 * back once after the last one finishes. With no tweeners the callback runs at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Extension;

namespace Game.Backpack.Refine
{
	public class RFUIResultInfoSuccess : MonoBehaviour
	{
		private List<RFUITweener> _tws;
		
		private bool _initDone;
		
		void OnEnable()
		{
			Init();
			InitUI();
		}

		void Update()
		{
		}
		
		void OnDestroy()
		{
			UnInit();
		}
		
		void Init()
		{
			if (_initDone) return;
			_initDone = true;
			
			_tws = new List<RFUITweener>();
			
			// Collected once on first enable; children added later are not included.
			for (int i = 0; i < transform.childCount; ++i) {
				_tws.Add(transform.GetChild(i).gameObject.GetAddComponent<RFUITweener>());
			}
		}
		
		void UnInit()
		{
			if (_initDone)
			{
				_tws.Clear();
				_tws = null;
				
				_initDone = false;
			}
		}
		
		void InitUI()
		{
			if (!_initDone) return;
			
			for (int i = 0; i < _tws.Count; ++i) {
				if (_tws[i] != null) _tws[i].Reset();
			}
		}

		public void PlayAnimation(System.Action cb)
		{
			int finished = 0;
			// Counts only live entries; null ones never call back.
			int count = 0;
			for (int i = 0; i < _tws.Count; ++i) {
				if (_tws[i] != null) count++;
			}
			if (count == 0) {
				if (cb != null) cb();
				return;
			}
			// All tweeners share one counter, so with 3 children the callback runs on the third
			// completion.
			System.Action action = delegate() {
				finished ++;
				if (finished < count) return;
				
				if (cb != null) cb();
			};
			
			for (int i = 0; i < _tws.Count; ++i) {
				if (_tws[i] != null) _tws[i].PlayTweener(action);
			}
		}
		
		public void Reset()
		{
			InitUI();
		}
	}

}
