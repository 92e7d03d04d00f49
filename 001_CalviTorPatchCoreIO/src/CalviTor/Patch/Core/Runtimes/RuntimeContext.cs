using System;
using System.Collections.Generic;
using CalviTor.Patch.Core.Asserts;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.Runtimes
{
    /// <summary>
    /// Holds each service under the type it is asked for. Services find their peers in Initialize,
    /// so all of them are added first and then initialized once, in the order they were added.
    /// </summary>
    public class RuntimeContext : IRuntimeContext
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly List<object> _addedServices = new List<object>();

        /// <summary>
        /// A wrapper such as the retriable download service is added under the interface of the
        /// service it wraps; the wrapped one is not added.
        /// </summary>
        public void AddService<T>(T service) where T : class
        {
            _services[typeof(T)] = service;
            _addedServices.Add(service);
        }

        public T GetService<T>()
        {
            _services.TryGetValue(typeof(T), out var service);
            Assert.NotNull(service, $"The service [{typeof(T).Name}] is not registered in the runtime context.");

            return (T)service!;
        }

        public void InitializeServices()
        {
            foreach (var service in _addedServices)
            {
                if (service is IService initializable)
                {
                    initializable.Initialize();
                }
            }
        }
    }
}
