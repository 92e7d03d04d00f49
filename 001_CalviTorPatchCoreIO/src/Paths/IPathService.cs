/*
 * Declares the base path that relative and absolute paths are resolved against, plus the root and
 * log locations.
 */
namespace CalviTor.Patch.Core.IO.Paths
{
    public interface IPathService
    {
        void SetBasePath(BasePath basePath);

        BasePath GetBasePath();

        AbsolutePath GetAbsolutePath<TPath>(TPath path) where TPath : struct, IPath;

        RelativePath GetRelativePath<TPath>(TPath path) where TPath : struct, IPath;

        AbsolutePath GetRootPath();

        AbsolutePath GetLogFolderPath();

        AbsolutePath GetLogFilePath(RelativePath logsFileName);
    }
}
