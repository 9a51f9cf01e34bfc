/*
 * Places character models at three anchors (left, center and right) and keeps per-slot state: the
 * character, clothes, model, animator and expression. The slot index is the enum value minus one,
 * and IndexToCharPos reverses that mapping. SetModel first clears slots that conflict with the new
 * placement. It then either reuses the model already in the slot or takes one from the asset
 * source and attaches it to the anchor. An expression requested while a slot is marked loading is
 * stored and played when InitModel attaches the model.
 */
using System;
using System.Collections.Generic;
using Game.Avg.Assets;
using UnityEngine;

namespace Game.Avg
{
	public class AvgUICharPoss : MonoBehaviour {
		public GameObject posLeft;
		public GameObject posCenter;
		public GameObject posRight;
	
		/// <summary>
		/// A default value, with charID 0 and no model, represents an empty slot.
		/// </summary>
		private struct CharPosInfo
		{
			public int charID;
			public int clothesID;
			public AvgCharCtrl avgCharCtrl;
			public Animator ani;
			public bool isLoading;
			public int expressionID;
			public int waitExpressionID;
		}
	
		private Dictionary<AvgCharPos, GameObject> _charPoss = null;
		private CharPosInfo[] _charPosInfo = null;
		private bool _initDone = false;
	
		private void OnEnable() {
			if (!_initDone) {
				Init();
			}
		}
	
		private void OnDestroy() {
			UnInit();
		}
	
		private void Init() {
			if (_initDone) {
				return;
			}
	
			_initDone = true;
	
			_charPoss = new Dictionary<AvgCharPos, GameObject>();
			_charPoss.Add(AvgCharPos.left, posLeft);
			_charPoss.Add(AvgCharPos.center, posCenter);
			_charPoss.Add(AvgCharPos.right, posRight);
	
			_charPosInfo = new CharPosInfo[3];
		}
	
		private void UnInit() {
			if (!_initDone) {
				return;
			}
	
			_charPoss.Clear();
			_charPoss = null;
	
			ClearModel();
			_charPosInfo = null;
	
			_initDone = false;
		}
	
		private int CharPosToIndex(AvgCharPos pos) {
			return (int)pos - 1;
		}
	
		private AvgCharPos IndexToCharPos(int ipos) {
			++ipos;
			if (Enum.IsDefined(typeof(AvgCharPos), ipos)) {
				return (AvgCharPos)ipos;
			}
			return AvgCharPos.none;
		}
	
		/// <summary>
		/// Parents the model under the slot anchor, zeroes its local position and turns it 180
		/// degrees about Y. It then copies the anchor's layer onto the model's direct children
		/// only. It clears the loading flag, shows the model and plays any expression stored while
		/// the slot was loading.
		/// </summary>
		private void InitModel(AvgCharCtrl avgCharCtrl, AvgCharPos pos) {
	
			if (avgCharCtrl == null) {
				return;
			}
	
			int ipos = CharPosToIndex(pos);
			GameObject gameObjPos = _charPoss[pos];
	
			_charPosInfo[ipos].isLoading = false;
			_charPosInfo[ipos].avgCharCtrl = avgCharCtrl;
	
			if (_charPosInfo[ipos].avgCharCtrl != null) {
				Transform charTransform = _charPosInfo[ipos].avgCharCtrl.transform;
	
				charTransform.parent = gameObjPos.transform;
				charTransform.localPosition = Vector3.zero;
				charTransform.localEulerAngles = new Vector3(0f, 180f, 0f);
	
				for (int i = 0; i < charTransform.childCount; ++i) {
					charTransform.GetChild(i).gameObject.layer = gameObjPos.layer;
				}
	
				if (!_charPosInfo[ipos].avgCharCtrl.activeInHierarchy) {
					_charPosInfo[ipos].avgCharCtrl.SetActive(true);
				}
				if (_charPosInfo[ipos].waitExpressionID > 0) {
					ShowExpression(pos, _charPosInfo[ipos].waitExpressionID);
					_charPosInfo[ipos].waitExpressionID = 0;
				}
			}
		}
	
		/// <summary>
		/// Center placement marks all three slots for clearing. Left or right marks the center, the
		/// target slot and any other slot already showing the same character. The target slot is
		/// kept when it already holds the same character and clothes. For example, placing
		/// character 5 at left while 5 is on the right and 7 is in the center clears both of those
		/// slots.
		/// </summary>
		private void ResetCharPos(AvgCharPos pos, int charID, int clothesID) {
			int ipos = CharPosToIndex(pos);
			for (int i = 0; i < _charPosInfo.Length; ++i) 
			{
				bool doReset = false;
				if (pos == AvgCharPos.center) {
					doReset = true;
				} 
				else if (pos == AvgCharPos.left || pos == AvgCharPos.right) {
					if (i == 1) { // center にある場合リセットする
						doReset = true;
					}
				}
	
				if (i == ipos) { // 指定された場所にキャラがいる場合
					doReset = true;
				} else if (_charPosInfo[i].charID == charID
				           && i != ipos) { // 指定されたキャラが既に表示されている場合
					doReset = true;
				}
	
				// すでにキャラが指定されている場合はリセットしない
				if (i == ipos && _charPosInfo[i].charID == charID
				    && _charPosInfo[i].clothesID == clothesID) {
					doReset = false;
				}
	
				// downloader に Action を登録する場合があるため、明示的に呼び出す
				if (doReset && _charPosInfo[i].avgCharCtrl != null) {
					ResetCharPosData(i, false);
				}
			}
		}
	
	
		/// <summary>
		/// With destroy set, the model is destroyed. Otherwise it is hidden and parented back under
		/// this object. Either way every field of the slot is cleared, and an out-of-range index is
		/// ignored.
		/// </summary>
		private void ResetCharPosData(int ipos, bool destroy) {
	
			if (_charPosInfo == null || ipos < 0 || ipos >= _charPosInfo.Length) {
				return;
			}
	
			if (_charPosInfo[ipos].avgCharCtrl != null) {
				if (destroy) {
					_charPosInfo[ipos].avgCharCtrl.Destroy();
					_charPosInfo[ipos].isLoading = false;
				} else {
					if (_charPosInfo[ipos].avgCharCtrl.activeInHierarchy) {
						_charPosInfo[ipos].avgCharCtrl.SetActive(false);
					}
					_charPosInfo[ipos].avgCharCtrl.transform.parent = this.transform;
				}
			}
			_charPosInfo[ipos].avgCharCtrl = null;
			_charPosInfo[ipos].ani = null;
			_charPosInfo[ipos].charID = 0;
			_charPosInfo[ipos].clothesID = 0;
			_charPosInfo[ipos].expressionID = 0;
			_charPosInfo[ipos].waitExpressionID = 0;
		}
	
		public void SetActive(bool active) {
			if (!_initDone) {
				return;
			}
			for (int i = 0; i < _charPosInfo.Length; ++i) {
				if (_charPosInfo[i].avgCharCtrl != null) {
					_charPosInfo[i].avgCharCtrl.SetActive(active);
				}
			}
		}
	
	
		/// <summary>
		/// Init runs here too, so a model can be placed before OnEnable. With pos none the method
		/// returns after the reset step and places nothing.
		/// </summary>
		public void SetModel(AssetsChar assetsChar, int charID, int clothesID, AvgCharPos pos) {
	
			if (!_initDone) {
				Init();
			}
	
			// リセット
			ResetCharPos(pos, charID, clothesID);
	
			if (pos == AvgCharPos.none) {
				return;
			}
	
			// The asset key is the pair of charID and clothesID. If the cast yields null,
			// InitModel returns early, so the slot keeps its ids with isLoading still true and
			// later expressions are queued.
			AvgCharCtrl avgCharCtrl = assetsChar.GetAsset(new int[] {charID, clothesID}) as AvgCharCtrl;
			Animator ani = (avgCharCtrl != null) ? avgCharCtrl.Animator : null;
	
			int ipos = CharPosToIndex(pos);
	
			// 前回表示したキャラクターと同じ場合
			if (_charPosInfo[ipos].charID == charID
			    && _charPosInfo[ipos].clothesID == clothesID
			    && _charPosInfo[ipos].avgCharCtrl != null
			    && avgCharCtrl != null) {
	
				// 前回再生していた Animation Controller と違う場合は、
				// Animation Controller をUpdate
				if (ani != null && _charPosInfo[ipos].ani != ani) {
					_charPosInfo[ipos].ani = ani;
					_charPosInfo[ipos].avgCharCtrl.AnimCtrllerClipsOverridability = avgCharCtrl.AnimCtrllerClipsOverridability;
					_charPosInfo[ipos].avgCharCtrl.AttachAnimCtrller(ani.runtimeAnimatorController);
				}
				InitModel(_charPosInfo[ipos].avgCharCtrl, pos);
				return;
			}
	
			// 新規モデル
			_charPosInfo[ipos].ani = ani;
			_charPosInfo[ipos].charID = charID;
			_charPosInfo[ipos].clothesID = clothesID;
			_charPosInfo[ipos].isLoading = true;
	
			InitModel(avgCharCtrl, pos);
		}
		
		/// <summary>
		/// Expects the slot to hold a model. It reapplies the same parent, position and rotation as
		/// InitModel but leaves layers and active state unchanged.
		/// </summary>
		public void ReSetModel(AvgCharPos pos) {
			GameObject gameObjPos = _charPoss[pos];
			int ipos = CharPosToIndex(pos);
			Transform charTransform = _charPosInfo[ipos].avgCharCtrl.transform;
	
			charTransform.parent = gameObjPos.transform;
			charTransform.localPosition = Vector3.zero;
			charTransform.localEulerAngles = new Vector3(0f, 180f, 0f);
		}
		
		public AvgCharCtrl GetModel(AvgCharPos pos)
		{
			int ipos = CharPosToIndex(pos);
			if (ipos >= 0 && ipos < _charPosInfo.Length) {
				return _charPosInfo[ipos].avgCharCtrl;
			}
			return null;
		}
		
	
		/// <summary>
		/// Destroys the model in every slot. UnInit calls this before dropping the slot array.
		/// </summary>
		public void ClearModel() {
			if (!_initDone) {
				return;
			}
			for (int i = 0; i < _charPosInfo.Length; ++i) {
				ResetCharPosData(i, true);
			}
		}
	
	
		/// <summary>
		/// Plays the expression only when its id changes, so repeating the current expression does
		/// not restart it. When the slot has no model, the id is stored only while the slot is
		/// loading and is otherwise dropped.
		/// </summary>
		public void ShowExpression(AvgCharPos pos, int expressionID) {
	
			if (pos == AvgCharPos.none) {
				return;
			}
	
			int ipos = CharPosToIndex(pos);
			if (_charPosInfo[ipos].avgCharCtrl == null) {
				// 読み込み中なら、予約しておく
				if (_charPosInfo[ipos].isLoading) {
					_charPosInfo[ipos].waitExpressionID = expressionID;
				}
				return;
			}
	
			if (_charPosInfo[ipos].expressionID != expressionID) {
				_charPosInfo[ipos].avgCharCtrl.PlayAnimation(expressionID);
				_charPosInfo[ipos].expressionID = expressionID;
			}
		}
	
	
		/// <summary>
		/// Returns the anchor transform of the first slot where this character has an active model,
		/// or null if there is none.
		/// </summary>
		public Transform GetCharPos(int charID) {
	
			if (!_initDone) {
				return null;
			}
			for (int i = 0; i < _charPosInfo.Length; ++i) {
	
				if (_charPosInfo[i].charID != charID) {
					continue;
				}
				if (_charPosInfo[i].avgCharCtrl == null) {
					continue;
				}
				if (!_charPosInfo[i].avgCharCtrl.activeInHierarchy) {
					continue;
				}
	
				AvgCharPos pos = IndexToCharPos(i);
				if (_charPoss.ContainsKey(pos)) {
					return _charPoss[pos].transform;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Returns 0 when pos falls outside the three slots, the slot is empty, or its model is
		/// hidden.
		/// </summary>
		public int GetCharByPos(AvgCharPos pos) {
			int ipos = CharPosToIndex(pos);
			if (ipos >= 0 && ipos < _charPosInfo.Length
			    && _charPosInfo[ipos].avgCharCtrl != null
			    && _charPosInfo[ipos].avgCharCtrl.activeInHierarchy) {
				return _charPosInfo[ipos].charID;
			}
			return 0;
		}
	}
}
