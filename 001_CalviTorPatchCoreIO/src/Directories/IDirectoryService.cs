/*
 * Declares directory operations that are generic over struct path types, so callers pass relative,
 * absolute or base paths without boxing. Most of them report failure as a DirectoryServiceError
 * result instead of throwing.
 */
using System.IO;
using CalviTor.Patch.Core.IO.Paths;

namespace CalviTor.Patch.Core.IO.Directories
{
    /// <summary>
    /// Directory operations; a path of any <see cref="IPath"/> type is resolved against the path
    /// service's base path.
    /// </summary>
    public interface IDirectoryService
    {
        /// <summary>
        /// Reports AlreadyExists when the folder is already there, including when an earlier Create
        /// of a subfolder made it.
        /// </summary>
        Result<DirectoryServiceError> Create<TPath>(TPath path) where TPath : struct, IPath;

        /// <summary>
        /// By default only files count, so a folder that holds nothing but subfolders reads as
        /// empty; a missing folder gives DoesNotExist.
        /// </summary>
        Result<bool, DirectoryServiceError> IsEmpty<TPath>(TPath path, bool alsoCountDirectories = false) where TPath : struct, IPath;

        Result<DirectoryServiceError> Delete<TPath>(TPath path) where TPath : struct, IPath;

        /// <summary>
        /// Removes the subfolders whose names match the pattern, searched as the option says, even
        /// when those subfolders contain files.
        /// </summary>
        Result<DirectoryServiceError> Delete<TPath>(TPath path, string pattern, SearchOption option) where TPath : struct, IPath;

        bool Exists<TPath>(TPath path) where TPath : struct, IPath;

        Result<DirectoryServiceError> Copy<TSourcePath, TDestinationPath>(TSourcePath source, TDestinationPath destination)
            where TSourcePath : struct, IPath
            where TDestinationPath : struct, IPath;

        Result<DirectoryServiceError> Move<TSourcePath, TDestinationPath>(TSourcePath source, TDestinationPath destination)
            where TSourcePath : struct, IPath
            where TDestinationPath : struct, IPath;

        /// <summary>
        /// Empties the folder of files and subfolders but keeps the folder itself.
        /// </summary>
        Result<DirectoryServiceError> Clear<TPath>(TPath path) where TPath : struct, IPath;

        bool IsWriteable<TPath>(TPath path) where TPath : struct, IPath;

        AbsolutePath GetAbsolutePath<TPath>(TPath path) where TPath : struct, IPath;

        RelativePath GetRelativePath<TPath>(TPath path) where TPath : struct, IPath;
    }
}
