/*
 * Holds one scene's scripted data as a Unity asset: the scene name, its prefab, four animator
 * controllers with their clip-name arrays, a main person, and a list of other persons. Each person
 * has held items and separate frame lists for success and failure. The frame queries pick a list
 * through Person.GetFrames and treat a null result as having no frames. For an other-person index
 * at or past the end of the list, they return 0 or null instead of throwing. The collector methods
 * walk every person and return the distinct item, mount and effect-prefab names and the positive
 * audio IDs as arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
namespace Game.Education
{
    [Serializable]
    public sealed class EduSceneData : ScriptableObject
    {
        public string SceneName = string.Empty;							//场景名称
        public string PrefabFile = string.Empty;							//场景prefab名称
		public RuntimeAnimatorController sdxAniCtrller;				//SD科学动画控制器
		public string[] sdxAniClips = null;							//SD科学绑定的动画名
		public RuntimeAnimatorController sdxbAniCtrller;			//SDb科学动画控制器
		public string[] sdxbAniClips = null;						//SDb科学绑定的动画名
		
		public RuntimeAnimatorController rdxAniCtrller;				//RD科学动画控制器
		public string[] rdxAniClips = null;							//RD科学绑定的动画名
        
		public RuntimeAnimatorController odxAniCtrller;				//Other科学动画控制器
		public string[] odxAniClips = null;							//Other科学绑定的动画名

        public Person MainPerson = new Person();					//主控的科学人物
		public List<OtherPerson> OtherPersons = new List<OtherPerson>();    //其它科学人物

		#region 参数接口
		/// <summary>
		/// Returns 0 when the result state maps to no frame list, so callers can loop from 1 to
		/// this count without a null check.
		/// </summary>
		public int GetMainPersonFrameCount(ResultState result)
		{
			int count = 0;
			List<PersonFrame> frames = MainPerson.GetFrames(result);
			if(frames != null)
			{
				count = frames.Count;
			}
			return count;
		}

		/// <summary>
		/// An idx at or past the end of OtherPersons gives 0, the same as a person with no frames
		/// for this result.
		/// </summary>
		public int GetOtherPersonFrameCount(int idx, ResultState result)
		{
			int count = 0;
			if(OtherPersons.Count>idx)
			{
				List<PersonFrame> frames = OtherPersons[idx].GetFrames(result);
				if(frames != null)
				{
					count = frames.Count;
				}
			}
			return count;
		}
		
		/// <summary>
		/// frameIdx is one-based because it is decremented before indexing. For example, frameIdx 1
		/// reads frames[0], and frameIdx 3 on a two-frame list becomes 2, fails the Count check,
		/// and returns null.
		/// </summary>
		public PersonFrame GetMainPersonFrameData(ResultState result, int frameIdx)
		{
			frameIdx--;
			PersonFrame frame = null;
			List<PersonFrame> frames = MainPerson.GetFrames(result);
			if(frames!=null && frames.Count > frameIdx)
			{
				frame = frames[frameIdx];
			}
			return frame;
		}

		/// <summary>
		/// Uses the same one-based frame index as the main-person version. It returns null when idx
		/// is past the end, when the result has no list, or when the frame is out of range.
		/// </summary>
		public PersonFrame GetOtherPersonFrameData(int idx, ResultState result, int frameIdx)
		{
			frameIdx--;
			PersonFrame frame = null;
			if(OtherPersons.Count>idx)
			{
				List<PersonFrame> frames = OtherPersons[idx].GetFrames(result);
				if(frames != null && frames.Count > frameIdx)
				{
					frame = frames[frameIdx];
				}
			}
			return frame;
		}

		/// <summary>
		/// fiox-这是主控的人物手持数据
		/// </summary>
		public HoldItems GetMainPersonHoldItems()
		{
			return MainPerson.holdItems;
		}
		/// <summary>
		/// fiox-这是其它任务的手持数据
		/// </summary>
		public HoldItems GetOtherPersonHoldItems(int idx)
		{
			// Returns null for an index past the end rather than a default HoldItems, so callers
			// must check for it.
			HoldItems holdItems = null;
			if(OtherPersons.Count>idx)
			{
				holdItems = OtherPersons[idx].holdItems;
			}
			return holdItems;
		}
		/// <summary>
		/// fiox-返回其它人员的所有模型数据
		/// </summary>
		public PersonModel[] GetOtherPersonModelData()
		{
			// The array runs parallel to OtherPersons, so models[i] belongs to the person that idx
			// i addresses in the other queries.
			PersonModel[] models = new PersonModel[OtherPersons.Count];
			for(int i=0;i<models.Length;i++)
			{
				models[i] = OtherPersons[i].body;
			}
			return models;
		}

        /// <summary>
        /// 获取剧本拿起的所有利器的名字
        /// </summary>
        public string[] GetAllItemNames()
        {
            // The dictionary serves only as a set of keys and its bool values are never read. The
            // order of the returned names follows dictionary enumeration.
            Dictionary<string, bool> names = new Dictionary<string, bool>();
            // The main person is scanned first, then each other person in list order, all into the
            // same set.
            GetAllItemNames(MainPerson.holdItems, ref names);

            for (int i = 0; i < OtherPersons.Count; i++)
            {
                GetAllItemNames(OtherPersons[i].holdItems, ref names);
            }

            List<string> arr = new List<string>();
            foreach (string name in names.Keys)
            {
                arr.Add(name);
            }
            return arr.ToArray();
        }

        /// <summary>
        /// 获取当前剧本问题中的利器
        /// </summary>
        private void GetAllItemNames(HoldItems holdItems, ref Dictionary<string, bool> names)
        {
            // A null HoldItems adds nothing. The right hand is checked before the left, and empty
            // names are skipped. A name held in both hands, or by several persons, is added once.
            if (holdItems == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(holdItems.rightHand))
            {
                if (!names.ContainsKey(holdItems.rightHand))
                {
                    names.Add(holdItems.rightHand, true);
                }
            }

            if (!string.IsNullOrEmpty(holdItems.leftHand))
            {
                if (!names.ContainsKey(holdItems.leftHand))
                {
                    names.Add(holdItems.leftHand, true);
                }
            }
        }

        /// <summary>
        /// 获取当前剧本问题中的坐骑
        /// </summary>
        public string[] GetAllMountNames()
        {
            Dictionary<string, bool> names = new Dictionary<string, bool>();

            // Gathers the main person's mount first, then each other person's mount. Empty mounts
            // are skipped and a shared mount appears once.
            HoldItems holdItems = MainPerson.holdItems;
            if (!string.IsNullOrEmpty(holdItems.mount))
            {
                if (!names.ContainsKey(holdItems.mount))
                {
                    names.Add(holdItems.mount, true);
                }
            }

            for (int i = 0; i < OtherPersons.Count; i++)
            {
                holdItems = OtherPersons[i].holdItems;
                if (!string.IsNullOrEmpty(holdItems.mount))
                {
                    if (!names.ContainsKey(holdItems.mount))
                    {
                        names.Add(holdItems.mount, true);
                    }
                }
            }

            List<string> arr = new List<string>();
            foreach (string name in names.Keys)
            {
                arr.Add(name);
            }
            return arr.ToArray();
        }


        /// <summary>
        /// 获取剧本问题中的所有的fx
        /// </summary>
        public string[] GetAllFxNames()
        {
            Dictionary<string, bool> names = new Dictionary<string, bool>();

            // Both success and failure frames are scanned whatever the result, so the list covers
            // every effect either outcome could need.
            GetAllFxNames(MainPerson.successFrames, ref names);
            GetAllFxNames(MainPerson.failureFrames, ref names);

            for (int i = 0; i < OtherPersons.Count; i++)
            {
                GetAllFxNames(OtherPersons[i].successFrames, ref names);
                GetAllFxNames(OtherPersons[i].failureFrames, ref names);
            }

            List<string> arr = new List<string>();
            foreach (string name in names.Keys)
            {
                arr.Add(name);
            }
            return arr.ToArray();
        }

        /// <summary>
        /// A null frame list is skipped, and each frame's effect list is passed on to the overload
        /// below.
        /// </summary>
        private void GetAllFxNames(List<PersonFrame> frames, ref Dictionary<string, bool> names)
        {
            if (frames == null)
            {
                return;
            }

            for (int i = 0; i < frames.Count; i++)
            {
                GetAllFxNames(frames[i].fx, ref names);
            }
        }

        /// <summary>
        /// Only prefabName is collected; hpName is not included. A null list is skipped, as are
        /// empty names.
        /// </summary>
        private void GetAllFxNames(List<Fx> fxs, ref Dictionary<string, bool> names)
        {
            if (fxs == null)
            {
                return;
            }

            string name = string.Empty;
            for (int i = 0; i < fxs.Count; i++)
            {
                name = fxs[i].prefabName;
                if (!string.IsNullOrEmpty(name) && !names.ContainsKey(name))
                {
                    names.Add(name, true);
                }
            }
        }

        /// <summary>
        /// 获取剧本帧中所有的sfxid
        /// </summary>
        public int[] GetAllSfxIDs()
        {
            Dictionary<int, bool> ids = new Dictionary<int, bool>();

            GetAllSfxIDs(MainPerson.successFrames, ref ids);
            GetAllSfxIDs(MainPerson.failureFrames, ref ids);

            for (int i = 0; i < OtherPersons.Count; i++)
            {
                GetAllSfxIDs(OtherPersons[i].successFrames, ref ids);
                GetAllSfxIDs(OtherPersons[i].failureFrames, ref ids);
            }

            List<int> arr = new List<int>();
            foreach (int id in ids.Keys)
            {
                arr.Add(id);
            }
            return arr.ToArray();
        }

        private void GetAllSfxIDs(List<PersonFrame> frames, ref Dictionary<int, bool> ids)
        {
            if (frames == null)
            {
                return;
            }

            for (int i = 0; i < frames.Count; i++)
            {
                // An audio value of 0 or below counts as no audio. For example, frames with audio
                // 5, 0 and 5 yield just {5}.
                if (frames[i].audio > 0 && !ids.ContainsKey(frames[i].audio))
                {
                    ids.Add(frames[i].audio, true);
                }
            }
        }
		#endregion
	
		#region 数据结构
		/// <summary>
		/// One step of a person's script: an animation with its duration, an expression with its
		/// own timing, an audio ID, start and end positions, and the effects fired during the step.
		/// </summary>
		[Serializable]
		public class PersonFrame
		{
			public string animation = string.Empty;	//默认动画
			public string expression = string.Empty;//表情
			public float faceStartTime;				//fix-开始的时间,在这个时间做表情
			public float faceLife = 0f;				//生命周期，0为长期固定的表情,其余为时间长短
			public bool isReplay = false;			
			public float aniTime = 0.0f;			//fix-这是动画，动画是持续了多久
			public int audio = 0;					//fix-这是语音
			public string startPosition = string.Empty;	//开始位置
			public string endPosition = string.Empty;	//结束位置id
			public List<Fx> fx = new List<Fx>();		//特效数据
		}
		
		[Serializable]
		public class HoldItems
		{
			public bool hide = false;						//是否隐藏主角科学人物
			public bool hideFail = false;					//是否失败隐藏
			
			public string rightHand = string.Empty;			//右手持有物
			public string leftHand = string.Empty;			//左手持有物
			public string mount = string.Empty;				//坐骑
		}
		
		[Serializable]
        public class Fx
        {
	        public string prefabName = string.Empty;		//特效名称
	        public string hpName = string.Empty;			//云字特效
	        public float startTime;						//特效的开始时间
	        public float lifetime;						//特效的持续时间
			/// <summary>
			/// FxPosition's values are not shown here.
			/// </summary>
			public FxPosition fxPosition;				//fix-特效的顺序
		}
		
		[Serializable]
		public class Person
		{
			/// <summary>
			/// All three members start as new instances, so a freshly created Person never exposes
			/// null held items or frame lists.
			/// </summary>
			public HoldItems holdItems = new HoldItems();//手持数据
			public List<PersonFrame> successFrames = new List<PersonFrame>();//胜利数据结构
			public List<PersonFrame> failureFrames = new List<PersonFrame>();//失败数据结构
			
			internal List<PersonFrame> GetFrames(ResultState resultState)
			{
				// GreatSuccess shares the success frames, so no separate script exists for it.
				if(resultState == ResultState.Success || resultState == ResultState.GreatSuccess)
				{
					return successFrames;
				}
				else if(resultState == ResultState.Failure)
				{
					return failureFrames;
				}
				// Any other ResultState gives null, and every caller above turns that into a count
				// of 0 or a null frame.
				return null;
			}
		}
		
		[Serializable]
		public class OtherPerson : Person
		{
			/// <summary>
			/// Only other persons carry model data; the main person has no body field here.
			/// </summary>
			public PersonModel body = new PersonModel();		//模型数据
		}
		
		[Serializable]
		public class PersonModel
		{
			/// <summary>
			/// Each part is a name string, and GetOtherPersonModelData returns these objects
			/// unchanged.
			/// </summary>
			public string baseName = string.Empty;//底模名
			public string body = string.Empty;//身体
			public string bodySkin = string.Empty;//身体皮肤
			public string face = string.Empty;//脸部
			public string hair = string.Empty;//头发
			public string hairSkin = string.Empty;//头发皮肤
		}
		#endregion
	}
}
