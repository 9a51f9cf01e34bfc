using System;

namespace Newtonsoft.Json {
    /// <summary>
    /// Specifies type name handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Just because TypeNameHandling is <c>TypeNameHandling.All</c>or <c>TypeNameHandling.Objects</c> doesn't automatically mean a type will have its type name written. 
    /// With <c>TypeNameHandling.Objects</c> the serializer will write the type name for values that are declared as <see cref="Object"/> and for sealed types. 
    /// With <c>TypeNameHandling.Auto</c> the serializer will write the type name when if the type is different from the value's declared type.
    /// </para>
    /// </remarks>
    [Flags]
    public enum TypeNameHandling {
        /// <summary>
        /// Do not include the .NET type name when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Always include the .NET type name when serializing objects into JSON objects structure.
        /// If the object's property is of type <see cref="System.Object"/> or an interface, then include the .NET type name only 
        /// if the value type is not the same as the property's type. If a JSON object structure being deserialized does not 
        /// include the .NET type name then <see cref="System.Object"/> will be used if type name handling is enabled.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Always include the .NET type name when serializing into JSON arrays structure.
        /// If the array's element is of type <see cref="System.Object"/> or an interface, then include the .NET type name only 
        /// if the value type is not the same as the element type. If a JSON array structure being deserialized does not 
        /// include the .NET type name then <see cref="System.Object"/> will be used if type name handling is enabled.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Include the .NET type name when the type of the value is different to the declared type of the property, member or array value.
        /// If a JSON structure being deserialized does not include the .NET type name then the declared type of the property, member or array value will be used if type name handling is enabled.
        /// </summary>
        Auto = 4,
        /// <summary>
        /// Always include the .NET type name when serializing.
        /// If a JSON structure being deserialized does not include the .NET type name then <see cref="System.Object"/> will be used if type name handling is enabled.
        /// </summary>
        All = Objects | Arrays
    }
}
