/*
 * Runs directory operations through an IFileSystem on IPath values. Each method resolves its path
 * to an absolute one through the path service and checks existence where needed. A missing or
 * already existing directory is returned as a DirectoryServiceError rather than thrown. The path
 * service is fetched in Initialize, so Initialize must run before any path method. Copy, Clear and
 * the pattern Delete build on Create and the single-path Delete without inspecting their results.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Directories
{
    public class DirectoryService : BaseService<DirectoryService>, IDirectoryService
    {
        private IPathService _pathService;
        private IFileSystem _fileSystem;

        public DirectoryService(IRuntimeContext context, IFileSystem fileSystem)
            : base(context)
        {
            _fileSystem = fileSystem;
        }

        public override void Initialize()
        {
            base.Initialize();
            _pathService = GetService<IPathService>();
        }

        /// <summary>
        /// An existing directory yields AlreadyExists and is left as it is; with the standard file
        /// system, CreateDirectory also creates missing parents.
        /// </summary>
        public Result<DirectoryServiceError> Create<TPath>(TPath path) where TPath : struct, IPath
        {
            if (Exists(path))
            {
                return DirectoryServiceError.AlreadyExists;
            }

            AbsolutePath finalPath = _pathService.GetAbsolutePath(path);

            _fileSystem.Directory.CreateDirectory(finalPath);
            SynchronizedLogger<DirectoryService>.Trace($"Directory created [{path.ToString()}]");

            return Result.Ok<DirectoryServiceError>();
        }

        /// <summary>
        /// Only files directly inside are counted unless alsoCountDirectories is set, and neither
        /// search recurses: a directory holding 2 subdirectories and no files reports true by
        /// default and false with the flag.
        /// </summary>
        public Result<bool, DirectoryServiceError> IsEmpty<TPath>(TPath path, bool alsoCountDirectories = false) where TPath : struct, IPath
        {
            if (!Exists(path))
            {
                return DirectoryServiceError.DoesNotExist;
            }

            string finalPath = _pathService.GetAbsolutePath(path);
            int totalItems = 0;
            if (alsoCountDirectories)
            {
                totalItems += _fileSystem.Directory.GetDirectories(finalPath).Length;
            }

            totalItems += _fileSystem.Directory.GetFiles(finalPath).Length;

            return (totalItems == 0);
        }

        /// <summary>
        /// Deletion is recursive, contents included. The second existence check only chooses
        /// between deleting and a trace message; both branches return Ok.
        /// </summary>
        public Result<DirectoryServiceError> Delete<TPath>(TPath path) where TPath : struct, IPath
        {
            if (!Exists(path))
            {
                SynchronizedLogger<DirectoryService>.Debug($"Directory [{path.ToString()}] cannot be deleted: it does not exist");
                return DirectoryServiceError.DoesNotExist;
            }

            AbsolutePath finalPath = _pathService.GetAbsolutePath(path);

            if (Exists(finalPath))
            {
                _fileSystem.Directory.Delete(finalPath, true);
                SynchronizedLogger<DirectoryService>.Trace($"Directory deleted [{path.ToString()}]");
            }
            else
            {
                SynchronizedLogger<DirectoryService>.Trace($"Directory requested to be deleted, but does not exist [{path.ToString()}]");
            }

            return Result.Ok<DirectoryServiceError>();
        }

        /// <summary>
        /// Deletes every directory matching pattern under the root, searched per option. It returns
        /// Ok whenever the search succeeds, since the single deletes' results are dropped; with
        /// AllDirectories, a match inside an already deleted match just yields DoesNotExist.
        /// </summary>
        public Result<DirectoryServiceError> Delete<TPath>(TPath path, string pattern, SearchOption option) where TPath : struct, IPath
        {
            string finalPath = _pathService.GetAbsolutePath(path);

            string[] directories = _fileSystem.Directory.GetDirectories(finalPath, pattern, option);

            foreach (string directory in directories)
            {
                Delete(AbsolutePath.From(directory));
            }

            return Result<DirectoryServiceError>.GetOk();
        }
        public bool Exists<TPath>(TPath path) where TPath : struct, IPath
        {
            var finalPath = _pathService.GetAbsolutePath(path).ToString();
            return _fileSystem.Directory.Exists(finalPath);
        }

        /// <summary>
        /// Copies every file of the source tree into the same relative layout, creating each parent
        /// directory before its file. Create's AlreadyExists is ignored, so copying into an
        /// existing directory proceeds; empty subdirectories are not copied because only files are
        /// enumerated.
        /// </summary>
        public Result<DirectoryServiceError> Copy<TSourcePath, TDestinationPath>(TSourcePath source, TDestinationPath destination)
            where TSourcePath : struct, IPath
            where TDestinationPath : struct, IPath
        {
            if (!Exists(source))
            {
                SynchronizedLogger<DirectoryService>.Debug($"Directory [{source.ToString()}] cannot be copied: it does not exist");
                return DirectoryServiceError.DoesNotExist;
            }

            Create(destination);

            AbsolutePath sourceDir = _pathService.GetAbsolutePath(source);
            AbsolutePath destinationDir = _pathService.GetAbsolutePath(destination);

            var files = _fileSystem.Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                // Replace swaps each occurrence of the source path, e.g. C:\a\x.txt with source
                // C:\a and destination D:\b becomes D:\b\x.txt.
                var dest = file.Replace(sourceDir, destinationDir);
                var directoryName = _fileSystem.Path.GetDirectoryName(dest);

                var destToCreate = AbsolutePath.From(directoryName);
                Create(destToCreate);

                // With the standard file system this two-argument copy throws if dest exists, and
                // nothing here catches it.
                _fileSystem.File.Copy(file, dest);
            }
            
            SynchronizedLogger<DirectoryService>.Trace($"Directory [{source.ToString()}] containing [{files.Length}] files has been copied");

            return Result.Ok<DirectoryServiceError>();
        }

        /// <summary>
        /// A single Move call; the destination is not checked here, so the file system decides what
        /// happens when it exists.
        /// </summary>
        public Result<DirectoryServiceError> Move<TSourcePath, TDestinationPath>(TSourcePath source, TDestinationPath destination)
            where TSourcePath : struct, IPath
            where TDestinationPath : struct, IPath
        {
            if (!Exists(source))
            {
                SynchronizedLogger<DirectoryService>.Debug($"Directory [{source.ToString()}] cannot be copied: it does not exist");
                return DirectoryServiceError.DoesNotExist;
            }

            var sourceDir = _pathService.GetAbsolutePath(source);
            var destinationDir = _pathService.GetAbsolutePath(destination);

            _fileSystem.Directory.Move(sourceDir, destinationDir);

            return Result.Ok<DirectoryServiceError>();
        }

        /// <summary>
        /// Empties the directory but keeps it: top-level files are deleted one by one, then each
        /// subdirectory goes through the recursive Delete.
        /// </summary>
        public Result<DirectoryServiceError> Clear<TPath>(TPath path) where TPath : struct, IPath
        {
            if (!Exists(path))
            {
                SynchronizedLogger<DirectoryService>.Debug($"Directory [{path.ToString()}] cannot be cleaned: it does not exist");
                return DirectoryServiceError.DoesNotExist;
            }

            AbsolutePath finalPath = _pathService.GetAbsolutePath(path);

            foreach (string f in _fileSystem.Directory.GetFiles(finalPath, "*", SearchOption.TopDirectoryOnly))
            {
                var fileInfo = _fileSystem.FileInfo.New(f);

                // The standard File.Delete rejects read-only files with
                // UnauthorizedAccessException, so the bit is cleared first; the mask keeps all
                // other attributes.
                if (fileInfo.IsReadOnly == true)
                {
                    _fileSystem.File.SetAttributes(f, fileInfo.Attributes & ~FileAttributes.ReadOnly);
                }
                _fileSystem.File.Delete(f);
            }

            foreach (string d in _fileSystem.Directory.GetDirectories(finalPath, "*", SearchOption.TopDirectoryOnly))
            {
                Delete(AbsolutePath.From(d));
            }

            SynchronizedLogger<DirectoryService>.Trace($"Directory [{finalPath.ToString()}] has been cleaned");

            return Result.Ok<DirectoryServiceError>();
        }

        /// <summary>
        /// Probes by creating a randomly named file with a 1-byte buffer and DeleteOnClose, so
        /// disposing it at the return removes it. A missing directory gives false without a probe;
        /// only UnauthorizedAccessException maps to false, and other exceptions propagate.
        /// </summary>
        public bool IsWriteable<TPath>(TPath path) where TPath : struct, IPath
        {
            if (!Exists(path))
            {
                SynchronizedLogger<DirectoryService>.Debug($"Directory [{path.ToString()}] cannot be checked for write-ability: it does not exist");
                return false;
            }

            try
            {
                var fileName = _fileSystem.Path.GetRandomFileName();
                var finalPath = _fileSystem.Path.Combine(_pathService.GetAbsolutePath(path), fileName);

                using (_fileSystem.File.Create(finalPath, 1, FileOptions.DeleteOnClose))
                {
                    SynchronizedLogger<DirectoryService>.Trace($"Directory [{path.ToString()}] is writeable");
                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                SynchronizedLogger<DirectoryService>.Trace($"Directory [{path.ToString()}] is NOT writeable");
                return false;
            }
            
         }

        /// <summary>
        /// Both path helpers delegate to the path service and so need Initialize first.
        /// </summary>
        public AbsolutePath GetAbsolutePath<TPath>(TPath path) where TPath : struct, IPath
        {
            return _pathService.GetAbsolutePath(path);
        }

        public RelativePath GetRelativePath<TPath>(TPath path) where TPath : struct, IPath
        {
            return _pathService.GetRelativePath(path);
        }
    }
}
