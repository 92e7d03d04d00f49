/*
 * Declares fetching the three manifest kinds: a build manifest for one version, a patch manifest
 * between two versions, and the self-update manifest. Each returns either the manifest or a
 * download error payload.
 */
using System.Threading;
using System.Threading.Tasks;
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.Models.Builds;
using CalviTor.Patch.Core.Models.Patches;
using CalviTor.Patch.Core.Models.SelfUpdates;
using CalviTor.Patch.Core.Versioning;

namespace CalviTor.Patch.Core.IO.Manifests
{
    public interface IManifestFetcher
    {
        Task<Result<BuildManifest, DownloadErrorPayload>> FetchBuildManifestAsync(IVersion version, CancellationToken cancellationToken);

        /// <summary>
        /// The example program passes the current version first and the next version second.
        /// </summary>
        Task<Result<PatchManifest, DownloadErrorPayload>> FetchPatchManifestAsync(IVersion from, IVersion to, CancellationToken cancellationToken);

        Task<Result<SelfUpdateManifest, DownloadErrorPayload>> FetchSelfUpdateManifestAsync(CancellationToken token);
    }
}
