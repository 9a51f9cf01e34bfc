/*
 * Declares two generic delegate shapes, a parameterless factory and a call taking a target plus
 * loose arguments, and three interfaces over the non-generic collection contracts that each expose
 * one underlying object.
 */
namespace Newtonsoft.Json.Utilities
{
    public delegate object D1();

    internal delegate T Creator<T>();
    /// <summary>
    /// The params array lets callers pass any number of trailing arguments, including none, after
    /// the target.
    /// </summary>
    internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);

    internal interface IWrappedCollection: System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection
    {
        object UnderlyingCollection { get; }
    }

    internal interface IWrappedDictionary: System.Collections.IEnumerable, System.Collections.IDictionary, System.Collections.ICollection
    {
        object UnderlyingDictionary { get; }
    }
        
    /// <summary>
    /// Same base contracts as IWrappedCollection, differing only in the property name.
    /// </summary>
    internal interface IWrappedList : System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection
    {
        object UnderlyingList { get; }
    }
}
