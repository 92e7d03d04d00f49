namespace CalviTor.Patch.Core.Versioning
{
    /// <summary>
    /// A version of the game; ToString gives its text, such as "1.0", used in remote routes.
    /// </summary>
    public interface IVersion
    {
    }
}
