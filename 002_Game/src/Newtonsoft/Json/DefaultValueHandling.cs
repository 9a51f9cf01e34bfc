using System;

namespace Newtonsoft.Json {
    /// <summary>
    /// Specifies default value handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <see cref="DefaultValueHandling.Populate"/> and <see cref="DefaultValueHandling.IgnoreAndPopulate"/> will
    /// populate the values of all members who have a null value and not just members whose value was sourced
    /// from their default value. If a member has a null value in the JSON then that value will still be used to
    /// populate the member. To prevent null values in JSON from populating properties annotate them with
    /// <code>[JsonProperty(NullValueHandling = NullValueHandling.Ignore]</code>.
    /// </para>
    /// </remarks>
    [Flags]
    public enum DefaultValueHandling {
        /// <summary>
        /// Include members where the member value is the same as the member's default value when serializing objects.
        /// Included members are written to JSON. Has no effect when deserializing.
        /// </summary>
        Include = 0,
        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// so that is is not written to JSON.
        /// This option will ignore all default values (e.g. <c>null</c> for objects and nullable; <c>0</c> for integers,
        /// decimals and floating point numbers; and <c>false</c> for booleans). The default value ignored can be changed by
        /// placing the <see cref="DefaultValueAttribute"/> on the property.
        /// </summary>
        Ignore = 1,
        /// <summary>
        /// Members with a null value will be set to their default value when deserializing.
        /// </summary>
        Populate = 2,
        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// and sets members to their default value when deserializing.
        /// </summary>
        IgnoreAndPopulate = 3
    }
}
