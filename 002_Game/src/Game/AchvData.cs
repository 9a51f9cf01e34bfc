/*
 * Holds one achievement entry's id and its labels, sprites and reward button, for other code to
 * fill in.
 */
using UnityEngine;

namespace Game
{
	namespace Achv
	{
		public class AchvData : MonoBehaviour
		{

			public int id;
			public UILabel title;
			public UILabel contentDesc;
			public UILabel rewardDesc;
			public UILabel point;
			public UISprite complete;
			public UISprite rewardDeco;
			public UISprite plus;
			public UISprite minus;
			public UISprite notice;
			public UIButton rewardBtn;
		}
	}
}
