namespace Newtonsoft.Json {
    /// <summary>
    /// Default is 0, so an unset field of this type selects the public-constructor behaviour.
    /// </summary>
    public enum ConstructorHandling {
        /// <summary>
        /// First attempt to use the public default constructor, then fall back to the single argument constructor.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Json.NET will use a non-public default constructor before falling back to a single argument constructor.
        /// </summary>
        AllowNonPublicDefaultConstructor = 1,
    }
}
