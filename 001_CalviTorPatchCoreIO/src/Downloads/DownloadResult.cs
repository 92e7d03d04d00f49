namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents the result of a download.
/// </summary>
public readonly struct DownloadResult
{
    /// <summary>
    /// The size that has been downloaded.
    /// </summary>
    public readonly long DownloadedBytes;

    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadResult"/> class.
    /// </summary>
    /// <param name="downloadedBytes">The size that has been downloaded.</param>
    public DownloadResult(long downloadedBytes)
    {
        // The count is a long, so single downloads larger than 4 GB are represented.
        DownloadedBytes = downloadedBytes;
    }
}
