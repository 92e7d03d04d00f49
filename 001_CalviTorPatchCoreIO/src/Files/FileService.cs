using System.IO.Abstractions;
using CalviTor.Patch.Core.Asserts;
using CalviTor.Patch.Core.Exceptions;
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Files;

/// <summary>
/// Represents the implementation of a <see cref="IService"/> used
/// to manage the file system and all its I/O operations.
/// </summary>
public class FileService : BaseService<FileService>, IFileService
{
    /// <summary>
    /// Tombstones are left beside the original file under its full name plus this suffix. For
    /// example, "a.dll" becomes "a.dll.tombstone".
    /// </summary>
    private static readonly string TombstoneFilesExtension = ".tombstone";
    
    /// <summary>
    /// Unreadable directories are skipped rather than failing the scan. The "." and ".." entries
    /// are never returned.
    /// </summary>
    private static readonly EnumerationOptions DirectoryEnumerationOptions = new()
    {
        IgnoreInaccessible = true,
        RecurseSubdirectories = true,
        ReturnSpecialDirectories = false
    };
    
    /// <summary>
    /// Resolved in Initialize, not in the constructor, so path conversions fail until Initialize
    /// has run.
    /// </summary>
    private IPathService _pathService = null!;
    
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileService"/> class.
    /// </summary>
    /// <param name="context">The context.</param>
    public FileService(IRuntimeContext context, IFileSystem fileSystem) : base(context)
    {
        _fileSystem = fileSystem;
    }
    
    /// <inheritdoc />
    public override void Initialize()
    {
        base.Initialize();
        
        _pathService = GetService<IPathService>();
    }
    
    /// <summary>
    /// Returns the absolute path from the given <see cref="IPath"/>.
    /// </summary>
    /// <param name="path">The path to resolve.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The resolved absolute path.</returns>
    public AbsolutePath GetAbsolutePath<TPath>(TPath path) where TPath : struct, IPath => _pathService.GetAbsolutePath<TPath>(path);

    /// <summary>
    /// Returns the relative path from the given <see cref="IPath"/>.
    /// </summary>
    /// <param name="path">The path to resolve.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The resolved relative path.</returns>
    public RelativePath GetRelativePath<TPath>(TPath path) where TPath : struct, IPath => _pathService.GetRelativePath<TPath>(path);

    /// <summary>
    /// Creates a new file at the specific path.
    /// </summary>
    /// <param name="path">The path of the file to create.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the newly created file.</returns>
    public FileHandle Create<TPath>(TPath path) where TPath : struct, IPath
    {
        var actualPath = GetAbsolutePath<TPath>(path);
        
        // Ensure the path to the file exists
        var directory = _fileSystem.Path.GetDirectoryName(actualPath);
        if (directory != null)
            _fileSystem.Directory.CreateDirectory(directory);
        
        // File.Create truncates any existing file and opens it exclusively for read and write.
        return new FileHandle(_fileSystem.File.Create(actualPath));
    }
    
    /// <summary>
    /// Creates a new file at the specific path.
    /// </summary>
    /// <param name="path">The path of the file to create.</param>
    /// <param name="mode">The mode to open the file.</param>
    /// <param name="access">The access to use.</param>
    /// <param name="share">The share to use.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the newly created file.</returns>
    public FileHandle Create<TPath>(TPath path, FileMode mode, FileAccess access, FileShare share) where TPath : struct, IPath
    {
        var actualPath = GetAbsolutePath<TPath>(path);
        
        // Ensure the path to the file exists
        var directory = _fileSystem.Path.GetDirectoryName(actualPath);
        if (directory != null)
            _fileSystem.Directory.CreateDirectory(directory);
        
        // The given mode decides whether an existing file is kept or overwritten.
        return new FileHandle(_fileSystem.FileStream.New(actualPath, mode, access, share));
    }

    /// <summary>
    /// Creates a new file at the specific path with a size already defined.
    /// </summary>
    /// <param name="path">The path of the file to create.</param>
    /// <param name="size">The size of the file.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the newly created file.</returns>
    public FileHandle CreateWithSize<TPath>(TPath path, long size) where TPath : struct, IPath
    {
        var fileHandle = Create<TPath>(path);
        // Preallocating lets blocks be written at any offset through Seek. A larger size is
        // zero-filled, and a smaller one truncates the file.
        fileHandle.SetSize(size);

        return fileHandle;
    }
    
    /// <summary>
    /// Creates a new file at the specific path with a size already defined.
    /// </summary>
    /// <param name="path">The path of the file to create.</param>
    /// <param name="size">The size of the file.</param>
    /// <param name="mode">The mode to open the file.</param>
    /// <param name="access">The access to use.</param>
    /// <param name="share">The share to use.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the newly created file.</returns>
    public FileHandle CreateWithSize<TPath>(TPath path, long size, FileMode mode, FileAccess access, FileShare share) where TPath : struct, IPath
    {
        var fileHandle = Create<TPath>(path, mode, access, share);
        fileHandle.SetSize(size);

        return fileHandle;
    }

    /// <summary>
    /// Opens a existing file at the specified path.
    /// </summary>
    /// <param name="path">The path of the file to open.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the opened file with read permissions.</returns>
    public FileHandle OpenRead<TPath>(TPath path) where TPath : struct, IPath
    {
        // FileShare.ReadWrite lets other handles, including this service's own writers, keep the
        // file open while it is read.
        return Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }
    
    /// <summary>
    /// Opens a existing file at the specified path.
    /// </summary>
    /// <param name="path">The path of the file to open.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the opened file with write permissions.</returns>
    public FileHandle OpenWrite<TPath>(TPath path) where TPath : struct, IPath
    {
        return Open(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
    }
    
    /// <summary>
    /// Opens a existing file at the specified path.
    /// </summary>
    /// <param name="path">The path of the file to open.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the opened file with read-write permissions.</returns>
    public FileHandle OpenReadWrite<TPath>(TPath path) where TPath : struct, IPath
    {
        return Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
    }
    
    /// <summary>
    /// Opens a existing file at the specified path.
    /// </summary>
    /// <param name="path">The path of the file to open.</param>
    /// <param name="mode">The mode for opening the file.</param>
    /// <param name="access">The type of access to the file.</param>
    /// <param name="share">Specifies the type of access other threads have to the file.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The file handle of the opened file with the given permissions.</returns>
    public FileHandle Open<TPath>(TPath path, FileMode mode, FileAccess access, FileShare share) where TPath : struct, IPath
    {
        return new FileHandle(_fileSystem.File.Open(GetAbsolutePath(path), mode, access, share));
    }

    /// <summary>
    /// Truncates the file at the specified path.
    /// </summary>
    /// <param name="path">The path of the file to truncate.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void Truncate<TPath>(TPath path) where TPath : struct, IPath
    {
        // Opening with FileMode.Truncate empties the file; the handle is only needed for that side
        // effect. A missing file throws instead of being created.
        _fileSystem.File.Open(GetAbsolutePath(path), FileMode.Truncate, FileAccess.ReadWrite, FileShare.ReadWrite).Dispose();
    }
    
    /// <summary>
    /// Deletes the file at the specified path.
    /// </summary>
    /// <param name="path">The path of the file to delete.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void Delete<TPath>(TPath path) where TPath : struct, IPath
    {
        var actualPath = GetAbsolutePath(path);
        // Checked first so that deleting a missing file is a no-op.
        if (Exists(path))
        {
            _fileSystem.File.Delete(actualPath);
        }
    }

    /// <summary>
    /// Deletes the item contained in the specified path if exists.
    /// </summary>
    /// <param name="path">The path to lookup.</param>
    /// <param name="pattern">The pattern of files to match.</param>
    /// <returns>The number of deleted files.</returns>
    public int Delete<TPath>(TPath path, string pattern) where TPath : struct, IPath
    {
        if (!_fileSystem.Directory.Exists(GetAbsolutePath(path)))
            return 0;

        // The search is not recursive, so only files directly in this directory are removed.
        var files = _fileSystem.Directory.GetFiles(GetAbsolutePath(path), pattern);
        foreach (var file in files)
        {
            Delete(AbsolutePath.From(file));
        }

        // Returns the number of matches, not confirmed deletions; a file that disappears between
        // listing and deleting is still counted.
        return files.Length;
    }

    /// <summary>
    /// Deletes the tombstones files contained in the specified path if exists.
    /// </summary>
    /// <param name="path">The path to lookup.</param>
    public int DeleteTombstones<TPath>(TPath path) where TPath : struct, IPath
    {
        // Removes tombstones left by TryUnlock, for example "a.dll.tombstone" beside "a.dll".
        return Delete(path, "*" + TombstoneFilesExtension);
    }
    
    /// <summary>
    /// Deletes the item contained in the specified path if exists but ensures to unlock that item first.
    /// </summary>
    /// <param name="path">The path of the file to delete.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void DeleteWithUnlock<TPath>(TPath path) where TPath : struct, IPath
    {
        // The return value is ignored, so if unlocking fails, Delete may still throw on a locked
        // file.
        TryUnlock(path);
        Delete(path);
    }

    /// <summary>
    /// Returns the content of the file at the specified path as string.
    /// The file is loaded and unloaded in a single operation.
    /// </summary>
    /// <param name="path">The path of the file to read.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The content of the file as string.</returns>
    public string ReadContentAsString<TPath>(TPath path) where TPath : struct, IPath
    {
        return _fileSystem.File.ReadAllText(GetAbsolutePath(path)); 
    }

    /// <summary>
    /// Returns the content of the file at the specified path as an array of bytes.
    /// The file is loaded and unloaded in a single operation.
    /// </summary>
    /// <param name="path">The path of the file to read.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>The content of the file as an array of bytes.</returns>
    public byte[] ReadContentAsBytes<TPath>(TPath path) where TPath : struct, IPath
    {
        return _fileSystem.File.ReadAllBytes(GetAbsolutePath(path));
    }

    /// <summary>
    /// Writes a string content at the specified path.
    /// The content is loaded and unloaded in a single operation.
    /// </summary>
    /// <param name="path">The path of the file to write.</param>
    /// <param name="content">The content to write.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void WriteContent<TPath>(TPath path, string content) where TPath : struct, IPath
    {
        var actualPath = GetAbsolutePath(path);
        
        // Ensure the path to the file exists
        var directory = _fileSystem.Path.GetDirectoryName(actualPath);
        if (directory != null)
            _fileSystem.Directory.CreateDirectory(directory);
        
        // The directory is created first so that writing to a new subfolder does not throw
        // DirectoryNotFoundException.
        _fileSystem.File.WriteAllText(GetAbsolutePath(path), content);
    }

    /// <summary>
    /// Writes an array of bytes content at the specified path.
    /// The content is loaded and unloaded in a single operation.
    /// </summary>
    /// <param name="path">The path of the file to write.</param>
    /// <param name="content">The content to write.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void WriteContent<TPath>(TPath path, byte[] content) where TPath : struct, IPath
    {
        // Unlike the string overload, this one does not create missing parent directories.
        _fileSystem.File.WriteAllBytes(GetAbsolutePath(path), content);
    }
    
    /// <summary>
    /// Returns whether or not a file exists at a given path.
    /// </summary>
    /// <param name="path">The path of the file.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public bool Exists<TPath>(TPath path) where TPath : struct, IPath
    {
        return _fileSystem.File.Exists(GetAbsolutePath(path));
    }

    /// <summary>
    /// Copies a file from source path to destination path.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void Copy<TPath>(TPath source, TPath destination) where TPath : struct, IPath
    {
        // The null-forgiving operator assumes the destination is never a root path.
        _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(GetAbsolutePath(destination))!);
        // An existing destination is overwritten.
        _fileSystem.File.Copy(GetAbsolutePath(source), GetAbsolutePath(destination), overwrite: true);
    }

    /// <summary>
    /// Moves a file from source path to destination path.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void Move<TPath>(TPath source, TPath destination) where TPath : struct, IPath
    {
        _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(GetAbsolutePath(destination))!);
        // File.Move throws if the destination already exists; TryUnlock deletes any old tombstone
        // before calling this.
        _fileSystem.File.Move(GetAbsolutePath(source), GetAbsolutePath(destination));
    }
    
    /// <summary>
    /// Renames the file to another.
    /// </summary>
    /// <param name="source">The file at source path.</param>
    /// <param name="destination">The directory at destination path.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    public void Rename<TPath>(TPath source, TPath destination) where TPath : struct, IPath
    {
        Move(source, destination);
    }

    /// <summary>
    /// Checks whether or not a resource is locked by another program.
    /// </summary>
    /// <param name="path">The path to the resource.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>True if locked, otherwise false.</returns>
    public bool IsLocked<TPath>(TPath path) where TPath : struct, IPath
    {
        try
        {
            // Opening with FileMode.Open uses the default exclusive sharing, so any other open
            // handle makes this attempt fail.
            using var stream = _fileSystem.File.Open(GetAbsolutePath(path), FileMode.Open);
            // The file is unlocked because it is possible to open it
        }
        catch (FileNotFoundException)
        {
            GC.WaitForPendingFinalizers();

            // The file does not exist, it is not possible to check whether or not it is locked
            return false;
        }
        catch (IOException e)
        {
            // The low 16 bits of HResult hold the Win32 error code. Other I/O errors report the
            // file as not locked.
            var errorCode = e.HResult & 0xFFFF;

            // HResult == 32 is this exception: the file is being used by another process
            // HResult == 33 is this exception (on Windows): another part of the system has locked a section of the file
            // for exclusive use, preventing access to the specified part of the file. This process must wait until the region is
            // unlocked.
            return errorCode switch
            {
                32 or 33 => true,
                _ => false
            };
        }

        GC.WaitForPendingFinalizers();

        return false;
    }

    /// <summary>
    /// Tries to unlock the item at the given path.
    /// </summary>
    /// <param name="path">The path to the resource.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>True if the resource has been unlocked, otherwise false.</returns>
    public bool TryUnlock<TPath>(TPath path) where TPath : struct, IPath
    {
        // A missing file counts as unlocked, so the method returns true and leaves it untouched.
        if (!IsLocked(path))
            return true;
        
        Logger.Trace($@"Trying to unlock [{path}]...");
            
        var absolute = GetAbsolutePath(path);
        // The tombstone sits beside the original file, so the rename stays in the same directory.
        var absoluteTombstone = AbsolutePath.From(absolute + TombstoneFilesExtension);
            
        try
        {
            // File.Move refuses to overwrite, so a tombstone left over from an earlier attempt
            // must be removed first.
            if (Exists(absoluteTombstone))
                Delete(absoluteTombstone);
                
            // The file is renamed first and then copied back. A file held open by another process
            // can often still be renamed, so the locked copy moves aside and a fresh, unlocked
            // copy takes the original path. The tombstone is left in place for DeleteTombstones.
            Rename(absolute, absoluteTombstone);
            Copy(absoluteTombstone, absolute);
            return true;
        }
        catch
        {
            Logger.Trace($"Failed to unlock [{path}] file.");
        }

        return false;
    }

    /// <summary>
    /// Tries to set attributes to the resource at the given path.
    /// </summary>
    /// <param name="path">The path to the resource.</param>
    /// <param name="attributes">The attributes to set.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>True if the attributes has been set, otherwise false.</returns>
    public bool TrySetAttributes<TPath>(TPath path, FileAttributes attributes) where TPath : struct, IPath
    {
        try
        {
            _fileSystem.File.SetAttributes(GetAbsolutePath(path), attributes);
            return true;
        }
        catch
        {
            Logger.Trace($@"Failed to set attributes on [{path}] file.");
        }

        return false;
    }

    /// <summary>
    /// Tries to set the last write for the resource at the given path.
    /// </summary>
    /// <param name="path">The path to the resource.</param>
    /// <param name="lastWrite">The last write to set, in the UTC format.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>True if the last write has been set, otherwise false.</returns>
    public bool TrySetLastWrite<TPath>(TPath path, DateTime lastWrite) where TPath : struct, IPath
    {
        try
        {
            // The value is applied as UTC, so a DateTime of a different kind is not converted
            // first.
            _fileSystem.File.SetLastWriteTimeUtc(GetAbsolutePath(path), lastWrite);
            return true;
        }
        catch
        {
            Logger.Trace($@"Failed to set last write time on [{path}] file.");
        }

        return false;
    }
    
    /// <summary>
    /// Only these exact, case-sensitive file names are skipped, wherever they sit in the tree.
    /// </summary>
    private bool IsFileOsRelated(string filePath)
    {
        var fileName = _fileSystem.Path.GetFileName(filePath);

        return fileName switch
        {
            ".DS_Store" => true,
            "desktop.ini" => true,
            _ => false
        };
    }
    
    /// <summary>
    /// Collects all the files existing at a given path.
    /// </summary>
    /// <param name="path">The path on which collect the files.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>A collection of files collected from the specified directory.</returns>
    public List<RelativePath> CollectFromDirectory<TPath>(TPath path) where TPath : struct, IPath
    {
        // The search recurses through all subdirectories, as set by DirectoryEnumerationOptions.
        var files = _fileSystem.Directory.GetFiles(GetAbsolutePath(path), "*", DirectoryEnumerationOptions);
        var relativePaths = new List<RelativePath>(files.Length);

        for (var i = 0; i < files.Length; i++)
        {
            var file = files[i];
            if(IsFileOsRelated(file))
                continue;

            relativePaths.Add(GetRelativePath(AbsolutePath.From(file)));
        }

        return relativePaths;
    }
    
    /// <summary>
    /// Collects all the files existing at a given path and all their information.
    /// </summary>
    /// <param name="path">The path on which collect the files.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>A collection of files with all their information collected from the specified directory.</returns>
    public List<FileInfo> CollectFromDirectoryWithInfo<TPath>(TPath path) where TPath : struct, IPath
    {
        // The list's capacity is sized before OS files are filtered out, so it can be slightly
        // larger than needed.
        var files = _fileSystem.Directory.GetFiles(GetAbsolutePath(path), "*", DirectoryEnumerationOptions);
        var fileInfos = new List<FileInfo>(files.Length);

        for (var i = 0; i < files.Length; i++)
        {
            var file = files[i];
            if(IsFileOsRelated(file))
                continue;

            fileInfos.Add(CollectInfo(AbsolutePath.From(file)));
        }

        return fileInfos;
    }
    
    /// <summary>
    /// Collects all the information about the file at a given path.
    /// </summary>
    /// <param name="path">The path on which collect the information about the file.</param>
    /// <typeparam name="TPath">The type of the <see cref="IPath"/>, which can't be neither <see cref="RelativePath"/> nor <see cref="AbsolutePath"/>.</typeparam>
    /// <returns>All the information about the file at the specified path.</returns>
    public FileInfo CollectInfo<TPath>(TPath path) where TPath : struct, IPath
    {
        var actualPath = GetAbsolutePath(path);
        var fileInfo = _fileSystem.FileInfo.New(actualPath);

        // Times are taken in UTC so the values compare the same across time zones and daylight
        // saving changes.
        return new FileInfo
        {
            RelativePath = GetRelativePath(path),
            Attributes = fileInfo.Attributes,
            Size = fileInfo.Length,
            LastWriting = fileInfo.LastWriteTimeUtc
        };
    }
}
