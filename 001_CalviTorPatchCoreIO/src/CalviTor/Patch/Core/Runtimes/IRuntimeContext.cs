namespace CalviTor.Patch.Core.Runtimes
{
    /// <summary>
    /// Hands each service the peers it asks for by type.
    /// </summary>
    public interface IRuntimeContext
    {
        T GetService<T>();
    }
}
