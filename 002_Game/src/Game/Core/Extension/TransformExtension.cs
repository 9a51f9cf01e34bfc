/*
 * Provides component lookup with add-on-miss for a Transform's GameObject, and parenting that
 * resets the child's local position, rotation and scale.
 */
using UnityEngine;

namespace Game.Core.Extension
{
public static class TransformExtension 
{
	#region Public Function
	public static T GetAddComponent<T>(this Transform t) where T : Component
	{
		T _component = t.GetComponent<T>();
		if (_component == null) {		
			_component = t.gameObject.AddComponent<T>();
			return _component;
		}
		return _component;
	}
	
	public static void AddChild(this Transform t, GameObject child)
	{
		child.transform.parent = t;	
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		// The parent's layer is copied to all descendants, inactive ones included, only when the
		// child's own layer differs; otherwise the descendants keep their layers.
		if (child.layer != t.gameObject.layer) {
			child.layer = t.gameObject.layer;
			Transform[] children = child.GetComponentsInChildren<Transform>(true);
			foreach (Transform childChild in children) {
				if (child.transform == childChild) {
					continue;
				}
				childChild.gameObject.layer = t.gameObject.layer;
			}
		}
	}
	#endregion
}
}
