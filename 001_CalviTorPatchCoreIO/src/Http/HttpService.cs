using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using CalviTor.Patch.Core.Asserts;
using CalviTor.Patch.Core.Hooks;
using CalviTor.Patch.Core.IO.Http.Hooks;
using CalviTor.Patch.Core.Loggers;
using CalviTor.Patch.Core.Runtimes;
using CalviTor.Patch.Core.Services;

namespace CalviTor.Patch.Core.IO.Http;

/// <summary>
/// Represents the implementation of a <see cref="IService"/> used
/// to manage the HTTP communications over the network.
/// </summary>
public class HttpService : BaseService<HttpService>, IHttpService
{
    private IHookService _hookService = null!;
    
    /// <summary>
    /// Returns or sets the credentials to use for the requests.
    /// </summary>
    public ICredentials? Credentials { get; set; }
    
    /// <summary>
    /// Returns or sets the proxy to use for the requests.
    /// </summary>
    public IWebProxy? Proxy { get; set; }
    
    /// <summary>
    /// Returns or sets the decompression methods to use for the requests.
    /// </summary>
    public DecompressionMethods DecompressionFlags { get; set; } = DecompressionMethods.Deflate | DecompressionMethods.GZip;
    
    /// <summary>
    /// Returns or sets whether or not to keep the connection alive for the requests.
    /// </summary>
    public bool KeepAlive { get; set; } = true;
    
    /// <summary>
    /// Returns or sets the <c>Accept</c> header to use for the requests.
    /// </summary>
    public string AcceptHeader { get; set; } = "*/*";
    
    /// <summary>
    /// Returns or sets whether or not pre-authenticate before sending
    /// the first request for the requests.
    /// </summary>
    public bool PreAuthenticate { get; set; } = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpService"/> class.
    /// </summary>
    /// <param name="context">The context.</param>
    public HttpService(IRuntimeContext context) : base(context)
    {
        // This is a process-wide static, so constructing any HttpService replaces the certificate
        // callback for every HttpWebRequest in the process.
        ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;
    }
    
    /// <inheritdoc />
    public override void Initialize()
    {
        base.Initialize();
        
        _hookService = GetService<IHookService>();
    }

    private static bool RemoteCertificateValidationCallback(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors) {
        // Certificates with no policy errors are accepted without further checks.
        if (sslPolicyErrors == SslPolicyErrors.None) 
            return true;

        // Name mismatches or a missing certificate are rejected outright; only chain errors go on
        // to the rebuild below.
        if ((sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            return false;

        // Each chain status other than an unknown revocation state triggers a full rebuild with
        // online revocation checks over the entire chain, which ignores no chain error. If every
        // status is RevocationStatusUnknown, the certificate is accepted as it stands.
        foreach (var chainStatus in chain!.ChainStatus) {
            if (chainStatus.Status == X509ChainStatusFlags.RevocationStatusUnknown) continue;
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            // One minute is the limit for fetching revocation data during the rebuild.
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

            // The cast assumes the callback receives an X509Certificate2, which is what the
            // framework passes for server certificates.
            var chainIsValid = chain.Build((X509Certificate2)certificate!);
            if (!chainIsValid) {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Creates a new request managed by the service, to communicate with the remote
    /// resource manager.
    /// </summary>
    /// <param name="url">The url used to build the request.</param>
    /// <param name="range">If set, the range used for the request. The request will not contains any Range header.</param>
    /// <returns>The newly create <see cref="HttpRequest"/>.</returns>
    public HttpRequest CreateRequest(HttpAbsoluteUrl url, Optional<Range> range)
    {
        var actualUrl = url.ToString();
        var request = new HttpRequest(CreateRequest(actualUrl));
        
        if (range.HasValue)
        {
            // Optional<Range> converts implicitly to Range here, and this branch runs only when a
            // value is present.
            request.AddRange(range);
            SynchronizedLogger<HttpService>.Trace($"HTTP request created for address [{actualUrl}] with range [{range}]");
        }
        else
        {
            SynchronizedLogger<HttpService>.Trace($"HTTP request created for address [{actualUrl}]");
        }

        // The hook runs after the range and all default settings are applied, so handlers can
        // inspect or override any of them.
        _hookService.TriggerHook(new CreateHttpRequestHookPayload(request));
        
        return request;
    }

    private HttpWebRequest CreateRequest(string url)
    {
        var webRequest = WebRequest.CreateHttp(url);
        webRequest.Credentials = Credentials;
        webRequest.Proxy = Proxy;
        webRequest.KeepAlive = KeepAlive;
        webRequest.Accept = AcceptHeader;
        webRequest.AutomaticDecompression = DecompressionFlags;
        webRequest.PreAuthenticate = PreAuthenticate;
        
        // WebRequest.CreateHttp throws on a malformed URL rather than returning null, so this
        // assert only guards the value already configured above.
        Assert.NotNull(webRequest, $"Cannot create the request: the RemoteUrl ({url}) is an invalid address.");
        
        return webRequest;
    }
}
