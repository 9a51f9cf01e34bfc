/*
 * Applies active state, a parent or destruction to a Unity object, resolving a Component to its
 * GameObject; other objects are skipped by the setters and destroyed directly.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Core.Res
{
	public sealed class ResUtil
	{
		public static void TrySetActive(Object obj, bool active)
		{
			GameObject gameObject = null;
			if (obj is GameObject)
			{
				gameObject = (GameObject)obj;
			}
			else if (obj is Component)
			{
				gameObject = ((Component)obj).gameObject;
			}
			if (gameObject != null)
			{
				gameObject.SetActive(active);
			}
		}

		public static void TrySetParent(Object obj, Transform parent)
		{
			GameObject gameObject = null;
			if (obj is GameObject)
			{
				gameObject = (GameObject)obj;
			}
			else if (obj is Component)
			{
				gameObject = ((Component)obj).gameObject;
			}
			if (gameObject != null)
			{
				gameObject.transform.parent = parent;
			}
		}

		public static void Destroy(Object obj)
		{
			if (obj is Component)
			{
				// The component's whole GameObject is destroyed, so a resource delivered as one of
				// its components is removed completely.
				Object.Destroy(((Component)obj).gameObject);
			}
			else
			{
				Object.Destroy(obj);
			}
		}
	}
}
