/*
 * Shows an item icon that scales in and out through a TweenScale on the same object. SetItem fills
 * the icon from the item design table by id. It clears the icon for ids of 0 or less and for ids
 * the table does not know. Init runs lazily from either SetItem or the Active setter.
 */
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Core.Common;
using UnityEngine;

namespace Game.Avg
{
	public sealed class AvgUIItem : MonoBehaviour {
		
		[SerializeField]
		private ItemIcon itemIcon;
		
		private TweenScale _tween;
		private bool _initDone = false;
		
		private void OnDestroy() {
			UnInit();
		}
		
		/// <summary>
		/// Hides the inherited member; hiding an already hidden item is a no-op, while showing
		/// always plays the show, so it cancels a hide that is still animating.
		/// </summary>
		public new bool Active {
			get { return this.gameObject.activeInHierarchy; }
			set {
				if (Active == value && !value) {
					return;
				}
				
				if (!_initDone) {
					Init();
				}
				
				_tween.enabled = true;
				if (value == true) {
					this.gameObject.SetActive(value);
					_tween.PlayForward();
					// Replacing the finish callback with an empty one stops a hide that is still
					// playing from deactivating the object after this show.
					_tween.SetOnFinished(delegate() {});
				} else {
					_tween.PlayReverse();
					// The object is deactivated only when the reverse tween finishes, so the
					// shrink is visible first.
					_tween.SetOnFinished(delegate() {
						this.gameObject.SetActive(value);
					});
				}
			}
		}
		
		private void Init() {
			if (_initDone == true) {
				return;
			}
			
			_initDone = true;
			
			itemIcon.SetEmpty();
			_tween = base.GetComponent<TweenScale>();
			// Set to play once so each show or hide runs a single pass. It stays disabled until
			// Active starts it.
			_tween.style = UITweener.Style.Once;
			_tween.enabled = false;
		}
		
		private void UnInit() {
			if (_initDone == false) {
				return;
			}
			
			itemIcon.SetEmpty();
			_tween = null;
			_initDone = false;
		}
		
		public void SetItem(int itemID) {
			if (!_initDone) {
				Init();
			}
			
			if (itemID <= 0) {
				itemIcon.SetEmpty();
				return;
			}
			
			ItemDesignTable itemTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
			ItemDesignData itemData = itemTbl.GetDesignData(itemID);
			if (itemData != null) {
				itemIcon.SetItemData(itemData);
			} else {
				itemIcon.SetEmpty();
			}
		}
	}
}
