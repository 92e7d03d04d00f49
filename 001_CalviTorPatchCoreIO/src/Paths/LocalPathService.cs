using CalviTor.Patch.Core.Runtimes;

namespace CalviTor.Patch.Core.IO.Paths
{
    /// <summary>
    /// Paths under a base folder given at construction; logs go to its "logs" folder.
    /// </summary>
    public class LocalPathService : PathService
    {
        public LocalPathService(IRuntimeContext context, BasePath basePath) : base(context, basePath)
        {
        }

        public override AbsolutePath GetLogFolderPath()
        {
            return new AbsolutePath(GetBasePath(), PathConstants.LogsFolderName);
        }

        public override AbsolutePath GetLogFilePath(RelativePath logsFileName)
        {
            return GetLogFolderPath().Combine(logsFileName);
        }
    }
}
