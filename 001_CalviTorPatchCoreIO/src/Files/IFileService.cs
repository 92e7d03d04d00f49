/*
 * Declares file operations that are generic over struct path types, each resolved against the base
 * path. They cover creating or opening handles, reading and writing whole contents, deleting
 * single files or files found by pattern or tombstone marker, and copying, moving and renaming.
 * They also handle locks, attributes and write times, and list a folder's files. Unlike the
 * directory service, these return plain values or nothing rather than error results.
 */
using CalviTor.Patch.Core.IO.Paths;

namespace CalviTor.Patch.Core.IO.Files;

/// <summary>
/// Represents the service that manages the file system and all its I/O operations; a path of any
/// <see cref="IPath"/> type is resolved against the path service's base path.
/// </summary>
public interface IFileService
{
    AbsolutePath GetAbsolutePath<TPath>(TPath path) where TPath : struct, IPath;

    RelativePath GetRelativePath<TPath>(TPath path) where TPath : struct, IPath;

    FileHandle Create<TPath>(TPath path) where TPath : struct, IPath;

    FileHandle Create<TPath>(TPath path, FileMode mode, FileAccess access, FileShare share) where TPath : struct, IPath;

    /// <summary>
    /// The new file already has the requested length, and its handle reports that size before
    /// anything is written.
    /// </summary>
    FileHandle CreateWithSize<TPath>(TPath path, long size) where TPath : struct, IPath;

    FileHandle CreateWithSize<TPath>(TPath path, long size, FileMode mode, FileAccess access, FileShare share) where TPath : struct, IPath;

    FileHandle OpenRead<TPath>(TPath path) where TPath : struct, IPath;

    FileHandle OpenWrite<TPath>(TPath path) where TPath : struct, IPath;

    FileHandle OpenReadWrite<TPath>(TPath path) where TPath : struct, IPath;

    FileHandle Open<TPath>(TPath path, FileMode mode, FileAccess access, FileShare share) where TPath : struct, IPath;

    void Truncate<TPath>(TPath path) where TPath : struct, IPath;

    void Delete<TPath>(TPath path) where TPath : struct, IPath;

    int Delete<TPath>(TPath path, string pattern) where TPath : struct, IPath;

    /// <summary>
    /// Deletes only files whose names end in the tombstone extension and returns how many went; a
    /// name like c.tombstone.txt stays.
    /// </summary>
    int DeleteTombstones<TPath>(TPath path) where TPath : struct, IPath;

    /// <summary>
    /// Removes a file even when it carries the read-only attribute.
    /// </summary>
    void DeleteWithUnlock<TPath>(TPath path) where TPath : struct, IPath;

    string ReadContentAsString<TPath>(TPath path) where TPath : struct, IPath;

    byte[] ReadContentAsBytes<TPath>(TPath path) where TPath : struct, IPath;

    /// <summary>
    /// Creates any missing parent folders before writing.
    /// </summary>
    void WriteContent<TPath>(TPath path, string content) where TPath : struct, IPath;

    void WriteContent<TPath>(TPath path, byte[] content) where TPath : struct, IPath;

    bool Exists<TPath>(TPath path) where TPath : struct, IPath;

    void Copy<TPath>(TPath source, TPath destination) where TPath : struct, IPath;

    void Move<TPath>(TPath source, TPath destination) where TPath : struct, IPath;

    /// <summary>
    /// After the call the source path no longer exists.
    /// </summary>
    void Rename<TPath>(TPath source, TPath destination) where TPath : struct, IPath;

    bool IsLocked<TPath>(TPath path) where TPath : struct, IPath;

    bool TryUnlock<TPath>(TPath path) where TPath : struct, IPath;

    bool TrySetAttributes<TPath>(TPath path, FileAttributes attributes) where TPath : struct, IPath;

    bool TrySetLastWrite<TPath>(TPath path, DateTime lastWrite) where TPath : struct, IPath;

    /// <summary>
    /// Recurses into subfolders, skips operating-system files such as .DS_Store and desktop.ini at
    /// any depth, and returns paths relative to the base.
    /// </summary>
    List<RelativePath> CollectFromDirectory<TPath>(TPath path) where TPath : struct, IPath;

    /// <summary>
    /// Returns the same set of files as CollectFromDirectory, with relative path, size, write time
    /// and attributes.
    /// </summary>
    List<FileInfo> CollectFromDirectoryWithInfo<TPath>(TPath path) where TPath : struct, IPath;

    FileInfo CollectInfo<TPath>(TPath path) where TPath : struct, IPath;
}
