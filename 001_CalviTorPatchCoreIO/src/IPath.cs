namespace CalviTor.Patch.Core.IO
{
    /// <summary>
    /// Marks the path types: <see cref="Paths.BasePath"/>, <see cref="Paths.RelativePath"/> and
    /// <see cref="Paths.AbsolutePath"/>.
    /// </summary>
    public interface IPath
    {
    }
}
