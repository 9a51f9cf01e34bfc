/*
 * Parses one event's JSON result into RawResult and indexes its actions by ActionDefine, so
 * callers can ask whether an action occurred and get each occurrence's integer arguments. Before a
 * successful parse, ID, Avg and Stop return 0, -1 and false.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TitanUtil;

namespace Game.Play.Event
{
	/// <summary>
	/// event result
	/// </summary>
	public sealed class EventResult
	{
		// raw event result
		public class RawResult
		{
			public RawResult()
			{
			}
			
			public int id
			{
				get;
				set;
			}
			
			public int avg
			{
				get;
				set;
			}
			
			public List<RawAction> acts
			{
				get;
				set;
			}
			
			public bool stop
			{
				get;
				set;
			}
			
			public class RawAction
			{
				public RawAction()
				{
				}
				public ActionDefine id
				{
					get;
					set;
				}
				
				public List<int> args
				{
					get;
					set;
				}
			}
		}
		
		RawResult _deserializedResult;
		Dictionary<ActionDefine, List<List<int>>> _actionArgsMap;
		
		public EventResult()
		{
		}
		
		public bool IsDeserialized
		{
			get { return _deserializedResult != null; }
		}
		
		public int ID
		{
			get { return IsDeserialized ? _deserializedResult.id : 0; }
		}
		
		public int Avg
		{
			get { return IsDeserialized ? _deserializedResult.avg : -1; }
		}
		
		public bool Stop
		{
			get { return IsDeserialized ? _deserializedResult.stop : false; }
		}
		
		public bool DeserializeAndProcess(uint eventID, string jsonResult)
		{
			try
			{
				_deserializedResult = JsonConvert.DeserializeObject<RawResult>(jsonResult);
				// The id read from the JSON is replaced by the eventID passed in.
				_deserializedResult.id = (int)eventID;
			}
			catch (JsonSerializationException e)
			{
				// A serialization failure is logged with the raw text and reported as false, which
				// makes EventTriggering.Save reject the result.
				Log.Error("result deserialize error: {0} raw json: '{1}'", e.Message, jsonResult);
				return false;
			}
			
			// A result without acts still counts as parsed. The action map stays null, so
			// HasAction is false and GetActionArgs returns null.
			if (_deserializedResult.acts == null)
			{
				return true;
			}

			_actionArgsMap = new Dictionary<ActionDefine, List<List<int>>>();
			// Actions are grouped by id in their original order, and repeated ids append. For
			// example, two acts with id A and args [1] and [2] give A -> [[1],[2]].
			for (int i = 0; i < _deserializedResult.acts.Count; ++i)
			{
				RawResult.RawAction item = _deserializedResult.acts[i];
				if (!_actionArgsMap.ContainsKey(item.id))
				{
					_actionArgsMap[item.id] = new List<List<int>>();
				}
				_actionArgsMap[item.id].Add(item.args);
			}
			return true;
		}
		
		public List<List<int>> GetActionArgs(ActionDefine id)
		{
			// Returns the list held in the map; null when the action is absent.
			if (_actionArgsMap != null && _actionArgsMap.ContainsKey(id))
			{
				return _actionArgsMap[id];
			}
			return null;
		}
		
		public bool HasAction(ActionDefine id)
		{
			return  _actionArgsMap != null && _actionArgsMap.ContainsKey(id) ? true : false;
		}
		
		public void Dump()
		{
			List<string> list = new List<string>();
			for (int i = 0; i < ActionDefineDebug.Values.Length; ++i)
			{
				ActionDefine id = ActionDefineDebug.Values[i];
				string name = ActionDefineDebug.Names[i];
				List<List<int>> args = GetActionArgs(id);
				if (args == null)
				{
					continue;
				}
				for (int j = 0; j < args.Count; ++j)
				{
					List<int> row = args[j];
					string[] strargs = row.ConvertAll<string>((v) => v.ToString()).ToArray();
					list.Add(string.Format("{0} [ {1} ]", name, string.Join(", ", strargs)));
				}
			}
		}
	}
}
