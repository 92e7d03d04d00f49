/*
 * Reports the network as reachable when a header request to a fixed public HTTPS site returns
 * true. The download service is resolved in Initialize, which must run first, and default download
 * options are used for the request.
 */
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;
using System.Threading;
using System.Threading.Tasks;

namespace CalviTor.Patch.Core.IO.Networks
{
    public class GoogleNetworkChecker : BaseService<GoogleNetworkChecker>, INetworkChecker
    {
        private IDownloadService _downloadService;

        public GoogleNetworkChecker(IRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            _downloadService = this.GetService<IDownloadService>();

        }

        public async Task<bool> IsNetworkAvailableAsync(CancellationToken token)
        {
            // With no registered response check of its own, this method returns whatever the
            // header request reports.
            return await _downloadService.DownloadHeaderAsync(HttpAbsoluteUrl.From("https://www.google.com"), default(DownloadOptions), token);
        }
    }
}
