using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Core.DependencyUtil
{
/// <summary>
/// Partent Object dependcy many of the child objects
/// </summary>
public class ObjectsDependency
{
	/// <summary>
	/// Maps each parent object to its distinct dependent objects.
	/// </summary>
	private Dictionary<UnityEngine.Object, List<UnityEngine.Object>> _objToObjects;
	
	#region life cycle function;
	public ObjectsDependency()
	{
		_objToObjects = new Dictionary<UnityEngine.Object, List<UnityEngine.Object>>();
	}
	#endregion
	
	#region public function
	/// <summary>
	/// ParentObject add Ojbect
	/// </summary>
	/// <param name="po">
	/// A <see cref="UnityEngine.Object"/>
	/// </param>
	public void AddDependency(UnityEngine.Object po, UnityEngine.Object o)
	{
		// Neither adds a repeat object
		if (!_objToObjects.ContainsKey(po)) {
			_objToObjects[po] = new List<UnityEngine.Object>();
		}
		if (!_objToObjects[po].Contains(o)) {
			_objToObjects[po].Add(o);
		}
	}
	
	/// <summary>
	/// Get the all parent objects of the objects dependency container
	/// </summary>
	/// <returns>
	/// A <see cref="System.Collections.IEnumerable"/>
	/// </returns>
	public IEnumerable GetDependencyEnumerator()
	{
		var it = _objToObjects.GetEnumerator();
		while (it.MoveNext()) {
			yield return it.Current;
		}
	}
	#endregion
}
}
