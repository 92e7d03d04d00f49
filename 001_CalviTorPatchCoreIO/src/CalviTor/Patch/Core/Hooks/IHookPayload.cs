namespace CalviTor.Patch.Core.Hooks
{
    /// <summary>
    /// Marks the data a hook is triggered with.
    /// </summary>
    public interface IHookPayload
    {
    }
}
