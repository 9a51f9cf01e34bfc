/*
 * Delegate for handlers of an adding-new event with AddingNewEventArgs.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
