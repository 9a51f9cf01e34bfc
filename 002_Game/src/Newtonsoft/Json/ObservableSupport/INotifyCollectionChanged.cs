/*
 * Exposes one event, CollectionChanged, typed as NotifyCollectionChangedEventHandler.
 */
namespace Newtonsoft.Json.ObservableSupport {
    public interface INotifyCollectionChanged {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
