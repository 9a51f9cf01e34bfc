namespace Newtonsoft.Json {
    /// <summary>
    /// Specifies formatting options for the <see cref="JsonTextReader"/> and <see cref="JsonTextWriter"/>.
    /// </summary>
    public enum Formatting {
        /// <summary>
        /// No special formatting is applied. This is the default.
        /// </summary>
        None,
        /// <summary>
        /// Causes child objects to be indented according to the <see cref="JsonTextWriter.Indentation"/> and
        /// <see cref="JsonTextWriter.IndentChar"/> settings.
        /// </summary>
        Indented
    }
}
