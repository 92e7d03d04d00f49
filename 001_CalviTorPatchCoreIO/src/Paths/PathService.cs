/*
 * Holds the current base folder and turns other paths into absolute or relative form against it.
 * Initialize resolves the publisher and publishes the base given at construction, so listeners
 * learn the starting value; each later SetBasePath publishes again. Subclasses supply the log
 * folder and log file locations.
 */
using CalviTor.Patch.Core.IO.Paths.Messages;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;
using CalviTor.Patch.Core.Utilities.Messaging;

namespace CalviTor.Patch.Core.IO.Paths
{
    public abstract class PathService : BaseService<PathService>, IPathService
    {
        private BasePath _basePath;
        private ICorePublisher _publisher;

        protected PathService(IRuntimeContext context, BasePath basePath) : base(context)
        {
            _basePath = basePath;
        }

        public override void Initialize()
        {
            base.Initialize();

            _publisher = RuntimeContext.GetService<ICorePublisher>();
            // Publishing the constructor's base here means subscribers see the first value as well
            // as later changes.
            SetBasePath(_basePath);
        }

        /// <summary>
        /// Calls before Initialize have no publisher resolved yet.
        /// </summary>
        public void SetBasePath(BasePath basePath)
        {
            _basePath = basePath;
            _publisher.PublishImmediate(new BasePathChangedMessage(_basePath));
        }

        public BasePath GetBasePath()
        {
            return _basePath;
        }

        /// <summary>
        /// Uses the base as it is at call time, so results change after SetBasePath.
        /// </summary>
        public AbsolutePath GetAbsolutePath<TPath>(TPath path) where TPath: struct, IPath
        {
            return PathsUtility.AsAbsolute(path, _basePath);
        }

        public RelativePath GetRelativePath<TPath>(TPath path) where TPath: struct, IPath
        {
            return PathsUtility.AsRelative(path, _basePath);
        }

        /// <summary>
        /// The base converts through BasePath's implicit operator to a raw-string AbsolutePath that
        /// keeps its trailing '/'.
        /// </summary>
        public AbsolutePath GetRootPath()
        {
            return GetBasePath();
        }

        public abstract AbsolutePath GetLogFolderPath();

        public abstract AbsolutePath GetLogFilePath(RelativePath logsFileName);
    }
}
