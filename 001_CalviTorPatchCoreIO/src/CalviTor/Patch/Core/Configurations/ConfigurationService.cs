/*
 * Stores one configuration object per static type argument. Setting the same type again replaces
 * the earlier object, and getting a type that was never set returns none.
 */
using System;
using System.Collections.Generic;

namespace CalviTor.Patch.Core.Configurations
{
    /// <summary>
    /// Keeps one configuration object per type, as set by the program.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Keyed by typeof(T) at the call site, not by the object's runtime type, so an object set
        /// as its base type can be read back only as that base type.
        /// </summary>
        private readonly Dictionary<Type, object> _configurations = new Dictionary<Type, object>();

        public void SetConfiguration<T>(T configuration) where T : notnull
        {
            _configurations[typeof(T)] = configuration;
        }

        public Optional<T> GetConfiguration<T>()
        {
            if (_configurations.TryGetValue(typeof(T), out var configuration))
            {
                // The cast result becomes an Optional through its implicit conversion from T.
                return (T)configuration;
            }

            return Optional<T>.None();
        }
    }
}
