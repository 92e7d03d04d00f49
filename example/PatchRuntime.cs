using System.IO.Abstractions;
using CalviTor.Patch.Core.Configurations;
using CalviTor.Patch.Core.Hooks;
using CalviTor.Patch.Core.IO.Directories;
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.IO.Files;
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.IO.Manifests;
using CalviTor.Patch.Core.IO.Networks;
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.Localization;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Serialization;
using CalviTor.Patch.Core.Utilities.Messaging;

namespace CalviTor.Patch.Example
{
    /// <summary>
    /// Puts the core services together the way the program runs them.
    /// </summary>
    public static class PatchRuntime
    {
        /// <summary>
        /// Number of calls a download gets before its failure is reported.
        /// </summary>
        public const uint DownloadAttempts = 3;

        /// <summary>
        /// Downloads go to the server's base URL and local files under the work folder; the
        /// languages are read from the server's "localization" folder. The services are
        /// initialized before this returns.
        /// </summary>
        public static RuntimeContext Create(HttpBaseUrl serverUrl, BasePath workFolder, IDownloadMetrics downloadMetrics)
        {
            var context = new RuntimeContext();
            var fileSystem = new FileSystem();

            var configurationService = new ConfigurationService();
            configurationService.SetConfiguration(new LocalizationConfiguration
            {
                LocalizationFolderUrl = UrlsUtility.Combine(serverUrl, "localization")
            });

            var networkChecker = new CompoundNetworkChecker(context);
            networkChecker.RegisterChecker(new AwsNetworkChecker(context));
            networkChecker.RegisterChecker(new GoogleNetworkChecker(context));

            // The publisher comes before the path service, which announces its base path as it
            // initializes.
            context.AddService<ICorePublisher>(new CorePublisher());
            context.AddService<IConfigurationService>(configurationService);
            context.AddService<IJsonSerializationService>(new JsonSerializationService());
            context.AddService<IPathService>(new LocalPathService(context, workFolder));
            context.AddService<IHookService>(new HookService(context));
            context.AddService<IHttpService>(new HttpService(context));
            context.AddService<IDownloadService>(new RetriableDownloadService(context, new DownloadService(context, serverUrl, downloadMetrics), DownloadAttempts));
            context.AddService<IManifestFetcher>(new ManifestFetcher(context));
            context.AddService<IFileService>(new FileService(context, fileSystem));
            context.AddService<IDirectoryService>(new DirectoryService(context, fileSystem));
            context.AddService<INetworkChecker>(networkChecker);
            context.AddService<ILocalizationService>(new LocalizationService(context));
            context.InitializeServices();

            return context;
        }
    }
}
