namespace CalviTor.Patch.Core.Hooks
{
    /// <summary>
    /// Any hook, whatever its payload; the hook service keeps them in one list per payload type.
    /// </summary>
    public interface IHook
    {
    }
}
