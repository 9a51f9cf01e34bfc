/*
 * Education scene table that can also be searched by scene name.
 */
using System.Collections.Generic;
using Game.Core.Form;
using Game.Form.Row;

namespace Game.Form.Table
{
    public class EduSceneDesignTable : DesignTable<EduSceneDesignData>
	{
        private Dictionary<string, int> _sceneNameMap;
		public EduSceneDesignTable() 
		{
			this.fileName = "eduscene";
		}

        /// <summary>
        /// Hides the base id lookup behind a string overload. The name index is built on the first
        /// call.
        /// </summary>
        public EduSceneDesignData GetDesignData(string sceneName)
        {
            if (_sceneNameMap == null)
            {
                _sceneNameMap = new Dictionary<string, int>();

                int[] ids = GetAllID();
                for (int i = 0; i < ids.Length; i++)
                {
                    // Dictionary.Add throws if two rows share a scene name.
                    _sceneNameMap.Add(GetDesignData(ids[i]).scene, ids[i]);
                }
            }

            int id = 0;
            if (_sceneNameMap.ContainsKey(sceneName))
            {
                id = _sceneNameMap[sceneName];
            }
            // An unknown name leaves id at 0, which gives null. A row whose id is 0 or below is
            // never returned here either.
            if(id > 0)
            {
                return GetDesignData(id);
            }
            return null;
        }
	}
}
