namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents the options for a download.
/// </summary>
public struct DownloadOptions
{
    /// <summary>
    /// Returns the default options for a download.
    /// </summary>
    public static readonly DownloadOptions Default =
        new(Optional<Range>.None(), 0);
    
    /// <summary>
    /// If set, the range used for the download.
    /// </summary>
    public Optional<Range> Range;

    /// <summary>
    /// The size of the download block.
    /// </summary>
    public int DownloadBlockSize;

    /// <summary>
    /// A range here becomes the request's Range header through HttpService.CreateRequest.
    /// </summary>
    public DownloadOptions(Optional<Range> range, int downloadBlockSize)
    {
        Range = range;
        DownloadBlockSize = downloadBlockSize;
    }
}
