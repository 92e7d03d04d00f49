/*
 * Reports the network as reachable when a header request to a fixed public HTTPS endpoint returns
 * true. Initialize must run first to resolve the download service; default download options are
 * passed, and the cancellation token goes straight to the request.
 */
using CalviTor.Patch.Core.Services;
using CalviTor.Patch.Core.IO.Downloads;
using System.Threading.Tasks;
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.Runtimes;
using System.Threading;

namespace CalviTor.Patch.Core.IO.Networks
{
    public class AwsNetworkChecker : BaseService<AwsNetworkChecker>, INetworkChecker
    {
        private IDownloadService _downloadService;

        public AwsNetworkChecker(IRuntimeContext runtimeContext) : base(runtimeContext)
        {
        }
        
        public override void Initialize()
        {
            base.Initialize();
            _downloadService = this.GetService<IDownloadService>();
        }

        public async Task<bool> IsNetworkAvailableAsync(CancellationToken token)
        {
            // The result of the header request is returned as is, so anything that makes it return
            // false counts as no network.
            return await _downloadService.DownloadHeaderAsync(HttpAbsoluteUrl.From("https://checkip.amazonaws.com/"), default(DownloadOptions), token);
        }
    }
}
