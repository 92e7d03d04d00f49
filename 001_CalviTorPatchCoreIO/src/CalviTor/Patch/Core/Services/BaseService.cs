using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;

namespace CalviTor.Patch.Core.Services
{
    /// <summary>
    /// Holds the runtime context that a service finds its peers through; T names the service's
    /// log category.
    /// </summary>
    public abstract class BaseService<T> : IService
    {
        public IRuntimeContext RuntimeContext { get; }

        protected BaseService(IRuntimeContext runtimeContext)
        {
            RuntimeContext = runtimeContext;
        }

        public virtual void Initialize()
        {
        }

        public TService GetService<TService>()
        {
            return RuntimeContext.GetService<TService>();
        }

        public void ToggleLogging(bool enabled)
        {
            Logger<T>.Toggle(enabled);
        }
    }
}
