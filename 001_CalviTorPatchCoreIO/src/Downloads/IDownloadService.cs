/*
 * Declares HTTP downloads, each in a relative-URL and an absolute-URL form. A call can write a
 * body into the caller's stream, fetch headers only, or parse a JSON body into a type. Each
 * returns a result holding either the outcome or an error payload.
 */
using CalviTor.Patch.Core.IO.Http;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents a <see cref="IService"/> that downloads resources, by URLs relative to its base URL
/// or absolute, and reports failures as a <see cref="DownloadErrorPayload"/>.
/// </summary>
public interface IDownloadService : IService
{
    /// <summary>
    /// Relative URLs given to the other methods are resolved against this base.
    /// </summary>
    void SetBaseUrl(HttpBaseUrl url);

    HttpAbsoluteUrl ToAbsoluteUrl(HttpRelativeUrl url);

    Task<Result<DownloadResult, DownloadErrorPayload>> DownloadAsync(HttpRelativeUrl url, Stream target, DownloadOptions options, CancellationToken cancellationToken);

    Task<Result<DownloadResult, DownloadErrorPayload>> DownloadAsync(HttpAbsoluteUrl absoluteUrl, Stream target, DownloadOptions options, CancellationToken cancellationToken);

    Task<Result<DownloadedHeader, DownloadErrorPayload>> DownloadHeaderAsync(HttpRelativeUrl url, DownloadOptions options, CancellationToken cancellationToken);

    Task<Result<DownloadedHeader, DownloadErrorPayload>> DownloadHeaderAsync(HttpAbsoluteUrl absoluteUrl, DownloadOptions options, CancellationToken cancellationToken);

    /// <summary>
    /// A body that isn't valid JSON comes back as a MalformedPayload error instead of an exception.
    /// </summary>
    Task<Result<T, DownloadErrorPayload>> DownloadJsonAsync<T>(HttpRelativeUrl url, DownloadOptions options = default, CancellationToken cancellationToken = default);

    Task<Result<T, DownloadErrorPayload>> DownloadJsonAsync<T>(HttpAbsoluteUrl url, DownloadOptions options = default, CancellationToken cancellationToken = default);
}
