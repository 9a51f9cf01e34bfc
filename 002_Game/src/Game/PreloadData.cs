/*
 * CharAniCtrller links a character id to an animator controller and clip names. PreloadData groups
 * id arrays and per-id controller and clip dictionaries, all null until other code fills them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	namespace Avg
	{
		[System.Serializable]
		public class CharAniCtrller
		{
			public int                  charID;
			public RuntimeAnimatorController   aniCtrller;
			public string[]             aniClips;
		}

		public class PreloadData
		{
			public List<int[]> chars = null;
			public int[] voices = null;
			public int[] sounds = null;
			public int[] backgrounds = null;
			public int[] music = null;
			public int[] items = null;
			public Dictionary<int,RuntimeAnimatorController> charAniCtrller = null;
			public Dictionary<int,string[]> charAniClips = null;
		};
	}
}
