using System.Net;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Http;

/// <summary>
/// Represents a <see cref="IService"/> that creates the HTTP requests to the remote resource
/// manager; the properties apply to every request created after they are set.
/// </summary>
public interface IHttpService : IService
{
    ICredentials? Credentials { get; set; }

    IWebProxy? Proxy { get; set; }

    DecompressionMethods DecompressionFlags { get; set; }

    bool KeepAlive { get; set; }

    string AcceptHeader { get; set; }

    bool PreAuthenticate { get; set; }

    HttpRequest CreateRequest(HttpAbsoluteUrl url, Optional<Range> range);
}
