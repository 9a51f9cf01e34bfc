/*
 * Delegate for collection change events, taking the sender and NotifyCollectionChangedEventArgs.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void NotifyCollectionChangedEventHandler(
        object sender, NotifyCollectionChangedEventArgs e
    );
}
