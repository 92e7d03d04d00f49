/*
 * Downloads the three kinds of JSON manifest (build, patch and self-update) from fixed folder
 * routes. Each method asks the download service for the whole file, logs a warning with the error
 * kind and status code on failure, and returns either the parsed manifest or the download error.
 * Initialize must run first, since it resolves the download service all three methods use. The
 * routes are relative strings; where they are resolved against a host is left to the download
 * service.
 */
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.Models.Patches;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;
using CalviTor.Patch.Core.Versioning;
using System;
using System.Threading;
using System.Threading.Tasks;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Models.SelfUpdates;
using CalviTor.Patch.Core.Models.Builds;

namespace CalviTor.Patch.Core.IO.Manifests
{
    public class ManifestFetcher : BaseService<ManifestFetcher>, IManifestFetcher
    {
        private IDownloadService _downloadService;

        public ManifestFetcher(IRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            _downloadService = this.GetService<IDownloadService>();
        }

        public async Task<Result<BuildManifest, DownloadErrorPayload>> FetchBuildManifestAsync(IVersion version, CancellationToken cancellationToken)
        {
            // An empty range asks for the whole file rather than a byte span.
            var options = new DownloadOptions()
            {
                Range = Optional<Range>.None()
            };

            // Route is the builds folder, the version text and the manifest name, e.g. a version
            // printing "1.2.0" gives "builds/1.2.0/manifest.json".
            string remoteFileRoute = PathConstants.BuildsFolderName + "/" + version.ToString() + "/" + PathConstants.BuildManifestFileName;
            var response = await _downloadService.DownloadJsonAsync<BuildManifest>(remoteFileRoute, options, cancellationToken);
            if (response.IsError)
            {
                Logger.Warning($"The [{remoteFileRoute}] manifest cannot be downloaded. Error: [{response.Error.Error.ToString()}] - Status Code: [{response.Error.StatusCode}]");
                // The error payload is returned as the failed result, so callers see the same kind
                // and status code that were logged.
                return response.Error;
            }

            return response.Ok;
        }

        public async Task<Result<PatchManifest, DownloadErrorPayload>> FetchPatchManifestAsync(IVersion from, IVersion to, CancellationToken cancellationToken)
        {
            var options = new DownloadOptions()
            {
                Range = Optional<Range>.None()
            };

            // The patch folder name joins both versions with '_', e.g. "1.0" to "1.1" gives
            // "patches/1.0_1.1/manifest.json".
            string remoteFileRoute = PathConstants.PatchesFolderName + "/" + PathsUtility.GetPatchName(from, to) + "/" + PathConstants.PatchManifestFileName;
            var response = await _downloadService.DownloadJsonAsync<PatchManifest>(remoteFileRoute, options, cancellationToken);

            if (response.IsError)
            {
                Logger.Warning($"The [{remoteFileRoute}] manifest cannot be downloaded. Error: [{response.Error.Error.ToString()}] - Status Code: [{response.Error.StatusCode}]");
                return response.Error;
            }

            return response.Ok;
        }

        public async Task<Result<SelfUpdateManifest, DownloadErrorPayload>> FetchSelfUpdateManifestAsync(CancellationToken token)
        {
            var options = new DownloadOptions()
            {
                Range = Optional<Range>.None()
            };

            // The updater manifest lives at a single fixed route with no version in it.
            string remoteFileRoute = PathConstants.UpdaterFolderName + "/" + PathConstants.UpdaterManifestFileName;
            var response = await _downloadService.DownloadJsonAsync<SelfUpdateManifest>(remoteFileRoute, options, token);

            if (response.IsError)
            {
                Logger.Warning($"The [{remoteFileRoute}] manifest cannot be downloaded. Error: [{response.Error.Error.ToString()}] - Status Code: [{response.Error.StatusCode}]");
                return response.Error;
            }

            return response.Ok;
        }
    }
}
