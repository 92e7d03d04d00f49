/*
 * Declares how typed hooks are registered and then triggered with a matching payload.
 */
namespace CalviTor.Patch.Core.Hooks
{
    public interface IHookService
    {
        void RegisterHook<T>(IHook<T> hook) where T : IHookPayload;

        void TriggerHook<T>(T payload) where T : IHookPayload;
    }
}
