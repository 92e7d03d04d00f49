namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents the information about the header of a download.
/// </summary>
public readonly struct DownloadedHeader
{
    /// <summary>
    /// The content size of the download.
    /// </summary>
    public readonly long ContentSize;

    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadedHeader"/> class.
    /// </summary>
    /// <param name="contentSize">The content size of the download.</param>
    public DownloadedHeader(long contentSize)
    {
        // This is taken from the response size, which is -1 when the server sends no
        // Content-Length.
        ContentSize = contentSize;
    }
}
