/*
 * Copies an IList into a new array: ToArray copies element references through CopyTo, while
 * ToCloneArray stores the result of each element's Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.Core.Extension
{
public static class IListExtension 
{
	#region Public Function
	public static T[] ToArray<T>(this IList<T> source)
	{
		var dest = new T[source.Count];
		source.CopyTo(dest, 0);
		return dest;
	}
	public static T[] ToCloneArray<T>(this IList<T> source) where T : System.ICloneable
	{
		var destination = new T[source.Count];
		for (int i = 0, count = destination.Length; i < count; ++i) {
			destination[i] = (T)source[i].Clone();
		}					
		return destination;
	}
	#endregion
}
}
