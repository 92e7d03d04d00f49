using System.Net;

namespace CalviTor.Patch.Core.IO.Http;

/// <summary>
/// Represents a wrapper over a <see cref="HttpWebResponse"/> that provides
/// all the necessary features to the resource manager to operate on
/// HTTP responses.
/// </summary>
public class HttpResponse : IDisposable
{
    /// <summary>
    /// Nullable so Dispose can use null-conditional calls; the accessors below still assume the
    /// constructor supplied a response.
    /// </summary>
    private HttpWebResponse? _response;
    /// <summary>
    /// Opened lazily on the first read or copy and then reused, so ReadAsync and CopyToAsync
    /// continue from the same position.
    /// </summary>
    private Stream? _responseStream;

    /// <summary>
    /// Returns the underlying <see cref="HttpWebResponse"/> that is managining the HTTP response.
    /// </summary>
    public HttpWebResponse UnderlyingResponse => _response!;

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpResponse"/> class.
    /// </summary>
    /// <param name="response">The underlying <see cref="HttpWebResponse"/>.</param>
    public HttpResponse(HttpWebResponse response)
    {
        _response = response;
    }

    /// <summary>
    /// Disposes the object.
    /// </summary>
    public void Dispose()
    {
        // The stream is disposed before the response that produced it. Either may still be null if
        // nothing was ever read.
        _responseStream?.Dispose();
        _response?.Dispose();
    }

    /// <summary>
    /// Returns the status code of the response.
    /// </summary>
    public HttpStatusCode StatusCode => _response!.StatusCode;

    /// <summary>
    /// Returns the content size of the response.
    /// </summary>
    public long ResponseSize => _response!.ContentLength;

    /// <summary>
    /// Returns the read of some bytes from the response.
    /// </summary>
    /// <param name="buffer">The buffer to write on.</param>
    /// <param name="offset">The offset to iterate.</param>
    /// <param name="count">The number of bytes to read.</param>
    /// <param name="token">The cancellation token to use.</param>
    /// <returns>The number of bytes read.</returns>
    public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token)
    {
        if (_responseStream == null)
        {
            _responseStream = _response!.GetResponseStream();
            
            // A missing stream is treated as an empty body and reported as zero bytes read, the
            // same as end of stream.
            if (_responseStream == null)
                return 0;
        }

        return await _responseStream.ReadAsync(buffer, offset, count, token);
    }

    /// <summary>
    /// Returns the read of a number of bytes from the response and copies these bytes
    /// at the beginning of the current position of given <see cref="Stream"/>.
    /// Bytes read and copied are determined by local buffer size.
    /// </summary>
    /// <param name="target">The stream on which copy the bytes.</param>
    /// <param name="token">The cancellation token to use.</param>
    public async Task CopyToAsync(Stream target, CancellationToken token)
    {
        if (_responseStream == null)
        {
            _responseStream = _response!.GetResponseStream();
                
            // With no stream the copy silently writes nothing to the target.
            if (_responseStream == null)
                return;
        }

        // Copies from the stream's current position to its end, so bytes already taken by
        // ReadAsync are not copied again.
        await _responseStream.CopyToAsync(target, token);
    }
}
