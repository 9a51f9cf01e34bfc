/*
 * Serializable description of a dialogue ending: an ending type and a list of options, each
 * pairing a string id with an avg id and an event id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	namespace Avg
	{
		[System.Serializable]
		public class Ending
		{
			public EndingType type = EndingType.None;
			public List<Option> options = new List<Option>();			
		}

		[System.Serializable]
		public class Option
		{
			public int strID;
			public int avgID;
			public int eventID;

			public Option()
			{
			}

			public Option(int strID,int avgID,int eventID)
			{
				this.strID = strID;
				this.avgID = avgID;
				this.eventID = eventID;
			}
		}
	}
}
