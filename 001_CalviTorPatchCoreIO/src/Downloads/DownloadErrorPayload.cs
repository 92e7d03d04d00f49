using System.Net;

namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents the payload of a <see cref="DefaultHooks.OnDownloadError"/> occurence.
/// </summary>
public struct DownloadErrorPayload
{
    /// <summary>
    /// The error that occured.
    /// </summary>
    public DownloadError Error;

    /// <summary>
    /// Returns the status code of the response that triggered the error.
    /// </summary>
    public HttpStatusCode StatusCode;
    
    /// <summary>
    /// StatusCode is stored alongside the error so hooks can tell HTTP failures apart by code.
    /// </summary>
    public DownloadErrorPayload(DownloadError error, HttpStatusCode statusCode)
    {
        Error = error;
        StatusCode = statusCode;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        return $"Status: [{StatusCode}] - Error: {Error}";
    }
}
