/*
 * Holds one player's shared profile as Newtonsoft decodes it from the server's JSON, with nested
 * classes for achievements, backpack entries and common info. ToString flattens it into one
 * comma-separated key=value line and skips any nested section that is null.
 */
using System.Collections.Generic;

namespace Game.Play.ShareInfo
{
	public class ShareInfoData
	{
		public class ShareInfoAchievement
		{
			public int point;
			public int champion;
			public int victory;
			public int sr;
			public int pvp;
		}

		public class ShareInfoBackpackEquipment
		{
			public int id;
			public int level;
		}

		public class ShareInfoCommonInfo
		{
			public int level;
			public int rank;
			public int char_id;
			public int clothes_id;
		}

		public string id;
		public ShareInfoAchievement Achievement;
		/// <summary>
		/// Both keys and values are integers, so the JSON object's keys are converted to int while
		/// decoding.
		/// </summary>
		public Dictionary<int, int> Attribute;
		public Dictionary<int, ShareInfoBackpackEquipment> Backpack;
		public ShareInfoCommonInfo CommonInfo;
		public int Finale;
		public string Name;
		public int Ownership;

		public override string ToString()
		{
			string builder = string.Empty;

			builder += "id=" + id;

			if (Achievement != null)
			{
				builder += ",achi_point=" + Achievement.point;
				builder += ",achi_champion=" + Achievement.champion;
				builder += ",achi_victory=" + Achievement.victory;
				builder += ",achi_sr=" + Achievement.sr;
				builder += ",achi_pvp=" + Achievement.pvp;
			}

			if (Attribute != null)
			{
				foreach (int key in Attribute.Keys)
				{
					builder += string.Format(",attr[{0}]={1}", key, Attribute[key]);
				}
			}

			if (Backpack != null)
			{
				foreach (int key in Backpack.Keys)
				{
					// Each entry prints its key, then its id and level separated by a comma and a
					// space, so key 3 with id 101 and level 2 gives ",bp[3]=101, 2".
					builder += string.Format(",bp[{0}]={1}, {2}", key, Backpack[key].id, Backpack[key].level);
				}
			}

			if (CommonInfo != null)
			{
				builder += ",comm_level=" + CommonInfo.level;
				builder += ",comm_rank=" + CommonInfo.rank;
				builder += ",comm_char_id=" + CommonInfo.char_id;
				builder += ",comm_clothes_id=" + CommonInfo.clothes_id;

			}

			builder += ",finale=" + Finale;
			builder += ",name=" + Name;
			builder += ",ownership=" + Ownership;

			return builder;
		}
	}
}
