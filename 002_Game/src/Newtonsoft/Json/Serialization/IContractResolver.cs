using System;

namespace Newtonsoft.Json.Serialization
{
    /// <summary>
    /// Resolves the contract for a type.
    /// </summary>
    public interface IContractResolver
    {
        /// <summary>
        /// Returns the contract used to serialize and deserialize the given type.
        /// </summary>
        JsonContract ResolveContract(Type type);
    }
}
