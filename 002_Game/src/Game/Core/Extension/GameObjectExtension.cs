/*
 * Returns the GameObject's component of type T, adding one first when none is attached.
 */
using UnityEngine;

namespace Game.Core.Extension
{
public static class GameObjectExtension 
{
	#region public static function
	
	public static T GetAddComponent<T>(this GameObject go) where T : Component
	{
		T _component = go.GetComponent<T>();
		if (_component == null) {		
			_component = go.AddComponent<T>();
			return _component;
		}
		return _component;
	}
	#endregion
}
}
