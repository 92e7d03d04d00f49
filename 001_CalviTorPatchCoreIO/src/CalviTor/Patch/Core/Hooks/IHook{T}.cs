/*
 * Declares a hook that runs with a payload of its own type.
 */
namespace CalviTor.Patch.Core.Hooks
{
    public interface IHook<T> : IHook where T : IHookPayload
    {
        void Execute(T payload);
    }
}
