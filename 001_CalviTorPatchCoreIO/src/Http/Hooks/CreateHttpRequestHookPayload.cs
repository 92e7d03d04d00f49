using CalviTor.Patch.Core.Hooks;

namespace CalviTor.Patch.Core.IO.Http.Hooks;

/// <summary>
/// Represents the payload used for <see cref="DefaultHooks.OnCreateHttpRequest"/> Hooks.
/// </summary>
public class CreateHttpRequestHookPayload : IHookPayload
{
    /// <summary>
    /// Returns the <see cref="HttpRequest"/> created.
    /// </summary>
    public HttpRequest Request;

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateHttpRequestHookPayload"/> class.
    /// </summary>
    /// <param name="request">The <see cref="HttpRequest"/> created.</param>
    public CreateHttpRequestHookPayload(HttpRequest request)
    {
        // The request is shared by reference, so hook handlers change the same request that
        // CreateRequest returns.
        Request = request;
    }
}
