using System;

namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    ///  Action enum returned in NotifyCollectionChangedEventArgs,
    /// describing the purpose of the CollectionChanged event.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// The actions take implicit values 0 to 4, with Reset as 4.
        /// </summary>
        Add,
        Remove,
        Replace,
        Move,
        Reset
    }
}
