/*
 * Serializable data for one dialogue step: the expression, position, text id, effect and item to
 * show, which character speaks and which clothes they wear, and voice and sound ids, each with a
 * first flag. ExternalData holds an id with start and end values.
 */
using UnityEngine;

namespace Game
{
	namespace Avg
	{
		[System.Serializable]
		public class DialogueFrame
		{
			[System.Serializable]
			public class Char
			{
				public int charID = 0;
				public bool selfKnight = false;
				public int speaker = 0;
				public bool displayName = true;
			}

			[System.Serializable]
			public class CharClothes
			{
				public int clothesID = 0;
				public bool selfKnightClothes = false;
			}
			[System.Serializable]
			public class Audio
			{
				public int id = 0;
				public bool first = false;
			}
			
			public int expression = 0;
			public AvgCharPos charPos = AvgCharPos.none;
			public int strID = 0;
			public FxType effect = FxType.None;
			public int	itemID = 0;
			public Char character = new Char();
			public CharClothes charClothes = new CharClothes();
			public Audio voice = new Audio();
			public Audio sound = new Audio();
		}

		[System.Serializable]
		public class ExternalData
		{
			public int id = 0;
			public int start = 0;
			public int end = 0;
		}
	}
}
