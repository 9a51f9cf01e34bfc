namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// Delegate for schema validation events, taking the sender and ValidationEventArgs.
    /// </summary>
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
