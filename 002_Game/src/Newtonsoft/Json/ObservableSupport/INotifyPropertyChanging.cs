/*
 * Exposes one event, PropertyChanging, typed as PropertyChangingEventHandler.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public interface INotifyPropertyChanging
    {
        event PropertyChangingEventHandler PropertyChanging;
    }
}
