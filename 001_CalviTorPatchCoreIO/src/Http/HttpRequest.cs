using System.Net;

namespace CalviTor.Patch.Core.IO.Http;

/// <summary>
/// Represents a wrapper over a <see cref="HttpWebRequest"/> that provides
/// all the necessary features to the resource manager to operate on
/// HTTP requests.
/// </summary>
public class HttpRequest
{
    private HttpWebRequest _request;

    /// <summary>
    /// Returns the underlying <see cref="HttpWebRequest"/> that is managining the HTTP request.
    /// </summary>
    public HttpWebRequest UnderlyingRequest => _request;

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpRequest"/> class.
    /// </summary>
    /// <param name="request">The underlying <see cref="HttpWebRequest"/>.</param>
    public HttpRequest(HttpWebRequest request)
    {
        _request = request;
    }

    /// <summary>
    /// Adds a new Range header to the request.
    /// </summary>
    /// <param name="range">The range header to add.</param>
    public void AddRange(Range range)
    {
        // Index.Value is the offset from whichever end the Index counts from, so a from-end start
        // would be sent as a plain start offset. An end of ^0 asks for the rest of the resource
        // ("bytes=from-"); any other end is exclusive, while HttpWebRequest.AddRange(from, to)
        // produces an inclusive "bytes=from-to" header, so Range 0..100 asks for 100 bytes.
        if (range.End.Equals(Index.End))
        {
            _request.AddRange(range.Start.Value);
        }
        else
        {
            _request.AddRange(range.Start.Value, range.End.Value - 1);
        }
    }

    /// <summary>
    /// Returns the <see cref="HttpResponse"/> from the remote server for the current request.
    /// </summary>
    /// <returns>The given <see cref="HttpResponse"/>.</returns>
    public async Task<HttpResponse> GetResponseAsync()
    {
        // The cast holds because the request came from WebRequest.CreateHttp. Non-success status
        // codes surface as a WebException thrown from this await, not as a returned response.
        return new HttpResponse((HttpWebResponse)await _request.GetResponseAsync());
    }
}
