/*
 * Downloads HTTP resources into a caller's stream, reads only a resource's reported size, or
 * parses a body as JSON, with relative URLs resolved against a settable base URL. Each public
 * method has a relative-URL form that resolves through ToAbsoluteUrl and calls the absolute form.
 * DownloadAsync does the work: it checks range support and status, copies the body in pooled
 * blocks, and reports bytes to the metrics. It also turns any exception into an error payload, and
 * DownloadJsonAsync buffers through it into memory. The HTTP and serialization services come from
 * Initialize, which must run first.
 */
using System;
using System.Buffers;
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
    public class DownloadService : BaseService<DownloadService>, IDownloadService
    {
        private const int DefaultDownloadBlockSize = 1024 * 256; //256KiB

        private HttpBaseUrl                  _baseUrl;
        private IHttpService                 _httpService;
        private IDownloadMetrics             _downloadMetrics;
        private IJsonSerializationService    _serializationService;

        public DownloadService(IRuntimeContext context, HttpBaseUrl baseUrl, IDownloadMetrics downloadMetrics) : base(context)
        {
            _baseUrl         = baseUrl;
            _downloadMetrics = downloadMetrics;
        }

        public override void Initialize()
        {
            base.Initialize();
            _httpService          = GetService<IHttpService>();
            _serializationService = GetService<IJsonSerializationService>();
        }

        /// <summary>
        /// Later relative URLs resolve against the new base; calls given an absolute URL are
        /// unaffected.
        /// </summary>
        public void SetBaseUrl(HttpBaseUrl url)
        {
            _baseUrl = url;
            Logger<DownloadService>.Debug($"Base URL set to [{url.ToString()}]");
        }

        public HttpAbsoluteUrl ToAbsoluteUrl(HttpRelativeUrl url)
        {
            return HttpAbsoluteUrl.From(_baseUrl, url);
        }

        public async Task<Result<DownloadResult, DownloadErrorPayload>> DownloadAsync(HttpRelativeUrl url, Stream target, DownloadOptions options, CancellationToken cancellationToken)
        {
            return await DownloadAsync(ToAbsoluteUrl(url), target, options, cancellationToken).ConfigureAwait(false);
        }

        public async Task<Result<DownloadResult, DownloadErrorPayload>> DownloadAsync(HttpAbsoluteUrl absoluteUrl, Stream target, DownloadOptions options, CancellationToken cancellationToken)
        {
            try
            {
                // options.Range, when set, goes into the request; the using disposes the response
                // on every return path, including the early error returns.
                using (var response = await _httpService.CreateRequest(absoluteUrl, options.Range).GetResponseAsync().ConfigureAwait(false))
                {
                    // This check comes before the status check, so a ranged request answered with
                    // 404 reports ServerDoesNotSupportRange, and NotImplemented is set as the
                    // status code instead of the one the server sent.
                    if (options.Range.HasValue && response.StatusCode != System.Net.HttpStatusCode.PartialContent)
                    {
                        Logger<DownloadService>.Warning($"The server does not support partial content and Range header for resource [{absoluteUrl.ToString()}]");
                        return new DownloadErrorPayload(DownloadError.ServerDoesNotSupportRange, System.Net.HttpStatusCode.NotImplemented);
                    }

                    if (!IsResponseValid(response))
                    {
                        Logger<DownloadService>.Warning($"The server returned an error for resource [{absoluteUrl.ToString()}]");
                        return new DownloadErrorPayload(DownloadError.ResourceReturnedError, response.StatusCode);
                    }

                    // An empty body ends here with a zero count; nothing is written to target and
                    // it is not flushed.
                    if (response.StatusCode == System.Net.HttpStatusCode.NoContent || response.ResponseSize == 0)
                    {
                        return new DownloadResult(0);
                    }

                    // The block size is capped at the response size, e.g. a 1000-byte response
                    // with the 262144 default reads in 1000-byte blocks. An unknown size (-1)
                    // leaves it as it is.
                    var downloadBlockSize = (options.DownloadBlockSize != 0) ? options.DownloadBlockSize : DefaultDownloadBlockSize;
                    if (response.ResponseSize >= 0 && response.ResponseSize < downloadBlockSize)
                    {
                        downloadBlockSize = (int) response.ResponseSize;
                    }

                    long totalReadCount  = 0;
                    var currentReadCount = 0;

                    // The pool may hand out a larger array; reads are bounded by
                    // downloadBlockSize, not by buffer.Length.
                    var buffer = ArrayPool<byte>.Shared.Rent(downloadBlockSize);

                    try
                    {
                        // The loop ends when ReadAsync returns 0. Each block is written and
                        // counted before the next read, so a failure midway leaves the bytes
                        // already written in target.
                        while ((currentReadCount = await response.ReadAsync(buffer, 0, downloadBlockSize, cancellationToken).ConfigureAwait(false)) > 0)
                        {
                            totalReadCount += currentReadCount;

                            await target.WriteAsync(buffer, 0, currentReadCount, cancellationToken).ConfigureAwait(false);
                            // The count is positive and at most downloadBlockSize, so the uint
                            // cast keeps its value.
                            _downloadMetrics.AddTransferredBytes((uint)currentReadCount);
                        }

                        await target.FlushAsync(cancellationToken).ConfigureAwait(false);
                    }
                    finally
                    {
                        // The buffer goes back to the pool also when a read or write throws.
                        ArrayPool<byte>.Shared.Return(buffer);
                    }

                    return new DownloadResult(totalReadCount);
                }
            }
            catch (Exception ex)
            {
                // Every exception, cancellation included since OperationCanceledException derives
                // from Exception, is logged and returned as ResourceReturnedError with
                // ServiceUnavailable instead of propagating to the caller.
                Logger<DownloadService>.Error($"The download request [URL: {absoluteUrl.ToString()}] originated an exception", ex);
                return new DownloadErrorPayload(DownloadError.ResourceReturnedError, System.Net.HttpStatusCode.ServiceUnavailable);
            }
        }

        public async Task<Result<DownloadedHeader, DownloadErrorPayload>> DownloadHeaderAsync(HttpRelativeUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            return await DownloadHeaderAsync(ToAbsoluteUrl(url), options, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes the same CreateRequest call as DownloadAsync, honouring Range, but reads no body.
        /// It returns the response's reported size as is, unless the size is zero or the status is
        /// NoContent.
        /// </summary>
        public async Task<Result<DownloadedHeader, DownloadErrorPayload>> DownloadHeaderAsync(HttpAbsoluteUrl absoluteUrl, DownloadOptions options, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await _httpService.CreateRequest(absoluteUrl, options.Range).GetResponseAsync().ConfigureAwait(false))
                {
                    if (options.Range.HasValue && response.StatusCode != System.Net.HttpStatusCode.PartialContent)
                    {
                        Logger<DownloadService>.Warning($"The server does not support partial content and Range header for resource [{absoluteUrl.ToString()}]");
                        return new DownloadErrorPayload(DownloadError.ServerDoesNotSupportRange, System.Net.HttpStatusCode.NotImplemented);
                    }

                    if (!IsResponseValid(response))
                    {
                        Logger<DownloadService>.Warning($"The server returned an error for resource [{absoluteUrl.ToString()}]");
                        return new DownloadErrorPayload(DownloadError.ResourceReturnedError, response.StatusCode);
                    }

                    if (response.StatusCode == System.Net.HttpStatusCode.NoContent || response.ResponseSize == 0)
                    {
                        return new DownloadedHeader(0);
                    }

                    return new DownloadedHeader(response.ResponseSize);
                }
            }
            catch (Exception ex)
            {
                Logger<DownloadService>.Error($"The download header request [URL: {absoluteUrl.ToString()}] originated an exception", ex);
                return new DownloadErrorPayload(DownloadError.ResourceReturnedError, System.Net.HttpStatusCode.ServiceUnavailable);
            }
        }

        public async Task<Result<T, DownloadErrorPayload>> DownloadJsonAsync<T>(HttpRelativeUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            return await DownloadJsonAsync<T>(ToAbsoluteUrl(url), options, cancellationToken).ConfigureAwait(false);
        }

        public async Task<Result<T, DownloadErrorPayload>> DownloadJsonAsync<T>(HttpAbsoluteUrl url, DownloadOptions options, CancellationToken cancellationToken)
        {
            // The whole body is held in memory before parsing.
            using (var stream = new MemoryStream())
            {
                var downloadResult = await DownloadAsync(url, stream, options, cancellationToken).ConfigureAwait(false);

                if (downloadResult.IsError)
                {
                    return downloadResult.Error;
                }

                // DownloadAsync leaves the stream positioned at its end; without rewinding, the
                // deserializer would read nothing.
                stream.Seek(0, SeekOrigin.Begin);

                var deserialized = _serializationService.Deserialize<T>(stream);
                // A null result becomes MalformedPayload with UnprocessableEntity; exceptions
                // thrown by Deserialize are not caught here.
                if (deserialized == null)
                {
                    Logger<DownloadService>.Warning($"The payload received from [{url.ToString()}] cannot be deserialized as JSON");
                    return new DownloadErrorPayload(DownloadError.MalformedPayload, System.Net.HttpStatusCode.UnprocessableEntity);
                }

                return deserialized;
            }
        }

        /// <summary>
        /// Any status below 400 counts as valid, so 1xx and 3xx responses pass, e.g. a 302 goes on
        /// to the size check and body read.
        /// </summary>
        private bool IsResponseValid(HttpResponse response)
        {
            return ((int) response.StatusCode < 400);
        }
    }
}
