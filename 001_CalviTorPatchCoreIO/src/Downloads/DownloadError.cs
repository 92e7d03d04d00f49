namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents why a download failed.
/// </summary>
public enum DownloadError
{
    ResourceReturnedError,
    ServerDoesNotSupportRange,
    MalformedPayload
}
