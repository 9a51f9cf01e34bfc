/*
 * Tooltip panel whose background grows to fit its label text. OnPanelAwake records the original
 * background heights and decoration Y positions as a baseline, and SetText writes the text and
 * then calls Resize. Resize never makes the background smaller than its original height. Any extra
 * height is added to the inner background as well, and the corner decorations move outward by half
 * of it, the top ones up and the bottom ones down.
 */
using UnityEngine;
using Game.Core;
using Game.Core.Extension;
using Game.Core.Event;
using Game.Core.Gui.Panel;
using Game.Core.Model.Item;
using LogUtil = TitanUtil.Log;
using Game.Common;
using Time = UnityEngine.Time;

namespace Game.Gui.Panel
{
	public class PanelToolTip : PanelBase
	{
		#region MEMBER FIELD
		/// <summary>
		/// Padding added to the label height when sizing the background.
		/// </summary>
		private const int height = 50;

		[SerializeField]
		private UISprite _mainBg;

		[SerializeField]
		private UISprite _subBg;

		[SerializeField]
		private GameObject _leftTopDeco;

		[SerializeField]
		private GameObject _leftDownDeco;

		[SerializeField]
		private GameObject _rightTopDeco;

		[SerializeField]
		private GameObject _rightDownDeco;

		[SerializeField]
		private UILabel _tipLabel;

		//the height of the panel.
		private int _mainBgOriHeight;

		//the height of the move area.
		private int _subBgOriHeight;
		
		//the top y coordinate of the "_leftTopDeco" gameObject.
		private float _leftTopDecoOriY;

		//the down y coordinate of the "_leftDownDeco" gameObject.
		private float _leftDownDecoOriY;

		//the top y coordinate of the "_rightTopDeco" gameObject.
		private float _rightTopDecoOriY;

		//the down y coordinate of the "_rightDownDeco" gameObject.
		private float _rightDownDecoOriY;
		#endregion





		#region PUBLIC FUNC
		public void SetText(string text)
		{
			_tipLabel.text = text;

			// Resize reads _tipLabel.height, so it runs after the new text is set.
			Resize();
		}
		#endregion
				



		#region PRIVATE FUNC
		protected override void OnPanelAwake()
		{
			//record the original infomation of the referring GameObject.
			_mainBgOriHeight 		= _mainBg.height;
			_subBgOriHeight 		= _subBg.height;

			_leftTopDecoOriY 		= _leftTopDeco.transform.localPosition.y;
			_leftDownDecoOriY 		= _leftDownDeco.transform.localPosition.y;
			_rightTopDecoOriY 		= _rightTopDeco.transform.localPosition.y;
			_rightDownDecoOriY 		= _rightDownDeco.transform.localPosition.y;
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{}

		protected override void OnPanelDisable()
		{}

		protected override void OnPanelDestroy()
		{}



		private void Resize()
		{	
			// Example: with an original height of 200, a label 180 tall gives 230 ≥ 200, so the
			// background becomes 230, offset is 30, the inner background grows by 30, and the top
			// and bottom decorations move 15 up and 15 down. A label 100 tall gives 150 < 200, so
			// offset is 0 and everything returns to the baseline.
			if (_tipLabel.height + height >= _mainBgOriHeight)
			{
				_mainBg.height = _tipLabel.height + height;
			}
			else{
				_mainBg.height = _mainBgOriHeight;
			}

			int offset = _mainBg.height - _mainBgOriHeight;

			_subBg.height = _subBgOriHeight + offset;

			// Positions are always computed from the recorded originals, not the current values,
			// so repeated resizes do not add up; half the offset goes to each edge.
			_leftTopDeco.transform.localPosition = new Vector3(_leftTopDeco.transform.localPosition.x,
					_leftTopDecoOriY + offset * 0.5f,
					_leftTopDeco.transform.localPosition.z);

			_rightTopDeco.transform.localPosition = new Vector3(_rightTopDeco.transform.localPosition.x,
					_rightTopDecoOriY + offset * 0.5f,
					_rightTopDeco.transform.localPosition.z);

			_leftDownDeco.transform.localPosition = new Vector3(_leftDownDeco.transform.localPosition.x,
					_leftDownDecoOriY - offset * 0.5f,
					_leftDownDeco.transform.localPosition.z);

			_rightDownDeco.transform.localPosition = new Vector3(_rightDownDeco.transform.localPosition.x,
					_rightDownDecoOriY - offset * 0.5f,
					_rightDownDeco.transform.localPosition.z);
		}
		#endregion
	}
}
