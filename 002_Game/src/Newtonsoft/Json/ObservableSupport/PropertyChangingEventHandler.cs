/*
 * Delegate for property changing events, taking the sender and PropertyChangingEventArgs.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
