/*
 * Decorates another IDownloadService with retries. Every download call is forwarded to the inner
 * service and repeated while it reports an error, up to the configured count; then the last error
 * is logged once and returned. An Ok result is returned at once, and attempts follow one another
 * with no delay. Base URL handling is delegated, and the wrapper initializes the inner service
 * from its own Initialize.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Serialization;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Downloads
{
    public class RetriableDownloadService : BaseService<RetriableDownloadService>, IDownloadService
    {
        private readonly IDownloadService _downloadService;
        /// <summary>
        /// Total number of attempts, not extra ones: the do-while loops run once and repeat while
        /// the finished attempts are fewer, so 3 means 3 calls and 0 still means 1.
        /// </summary>
        private readonly uint         _retriesAmount;

        public RetriableDownloadService(
            IRuntimeContext context, 
            IDownloadService downloadService, 
            uint retriesAmount) 
            : base(context)
        {
            _downloadService = downloadService;
            // The inner service's logging is switched off at construction; failures are reported
            // through the summary errors logged here.
            _downloadService.ToggleLogging(false);

            _retriesAmount = retriesAmount;
        }

        public override void Initialize()
        {
            base.Initialize();

            _downloadService.Initialize();
        }

        public void SetBaseUrl(HttpBaseUrl url)
        {
            _downloadService.SetBaseUrl(url);
            Logger<RetriableDownloadService>.Debug($"Base URL set to [{url.ToString()}]");
        }

        public HttpAbsoluteUrl ToAbsoluteUrl(HttpRelativeUrl url)
        {
            return _downloadService.ToAbsoluteUrl(url);
        }

        /// <summary>
        /// Toggles only this wrapper's logger; the inner service keeps the state set in the
        /// constructor.
        /// </summary>
        public void ToggleLogging(bool enabled)
        {
            Logger<RetriableDownloadService>.Toggle(enabled);
        }

        public async Task<Result<DownloadResult, DownloadErrorPayload>> DownloadAsync(HttpRelativeUrl url, Stream target, DownloadOptions options, CancellationToken cancellationToken)
        {
            return await DownloadAsync(ToAbsoluteUrl(url), target, options, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Each attempt writes into the same target; a seekable target is rewound to where the
        /// first attempt started, so the next attempt writes over a failed attempt's partial bytes.
        /// </summary>
        public async Task<Result<DownloadResult, DownloadErrorPayload>> DownloadAsync(HttpAbsoluteUrl url, Stream target, DownloadOptions options, CancellationToken cancellationToken)
        {
            var currentRetries = 0;
            // Captured before the first attempt. A non-seekable target gets no rewind, so a failed
            // attempt's partial bytes stay in front of the next attempt's.
            long? startPosition = target.CanSeek ? target.Position : null;
            Result<DownloadResult, DownloadErrorPayload> result;
            do
            {
                result = await _downloadService.DownloadAsync(url, target, options, cancellationToken).ConfigureAwait(false);
                if (result.IsOk)
                {
                    return result;
                }

                if (startPosition.HasValue)
                {
                    target.Position = startPosition.Value;
                }

                currentRetries++;
            } while (currentRetries < _retriesAmount);

            // result holds the last attempt's error here, since any Ok returned inside the loop;
            // the count in the message is the configured attempt count.
            Logger<RetriableDownloadService>.Error($"The download request [URL: {url.ToString()}] failed after [{_retriesAmount}] retries with [{result.Error.Error.ToString()} - {result.Error.StatusCode}].");
            return result;
        }

        public async Task<Result<DownloadedHeader, DownloadErrorPayload>> DownloadHeaderAsync(HttpRelativeUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            return await DownloadHeaderAsync(ToAbsoluteUrl(url), options, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The same loop without any rewind, as a header request writes to no stream.
        /// </summary>
        public async Task<Result<DownloadedHeader, DownloadErrorPayload>> DownloadHeaderAsync(HttpAbsoluteUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            var currentRetries = 0;
            Result<DownloadedHeader, DownloadErrorPayload> result;
            do
            {
                result = await _downloadService.DownloadHeaderAsync(url, options, cancellationToken).ConfigureAwait(false);
                if (result.IsOk)
                {
                    return result;
                }

                currentRetries++;
            } while (currentRetries < _retriesAmount);

            Logger<RetriableDownloadService>.Error($"The download header request [URL: {url.ToString()}] failed after [{_retriesAmount}] retries with [{result.Error.Error.ToString()} - {result.Error.StatusCode}].");
            return result;
        }

        public async Task<Result<T, DownloadErrorPayload>> DownloadJsonAsync<T>(HttpRelativeUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            return await DownloadJsonAsync<T>(ToAbsoluteUrl(url), options, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Each inner JSON attempt buffers into its own memory stream, so nothing carries over
        /// between attempts; a payload that fails to parse is retried like a network error.
        /// </summary>
        public async Task<Result<T, DownloadErrorPayload>> DownloadJsonAsync<T>(HttpAbsoluteUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            var currentRetries = 0;
            Result<T, DownloadErrorPayload> result;
            do
            {
                result = await _downloadService.DownloadJsonAsync<T>(url, options, cancellationToken).ConfigureAwait(false);
                if (result.IsOk)
                {
                    return result;
                }

                currentRetries++;
            } while (currentRetries < _retriesAmount);

            Logger<RetriableDownloadService>.Error($"The download JSON request [URL: {url.ToString()}] failed after [{_retriesAmount}] retries with [{result.Error.Error.ToString()} - {result.Error.StatusCode}].");
            return result;
        }
    }
}
