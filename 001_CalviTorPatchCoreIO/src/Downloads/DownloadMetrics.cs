namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents the implementation of <see cref="IDownloadMetrics"/>.
/// </summary>
public class DownloadMetrics : IDownloadMetrics
{
    /// <summary>
    /// These are uint counters, so they wrap silently after about 4 GB.
    /// </summary>
    private uint _totalBytesTransferred;
    /// <summary>
    /// This is only ever increased here and nothing in this class resets it, so it is a running
    /// total, not a rate.
    /// </summary>
    private uint _bytesTransferredPerSecond;
    
    private readonly object _sync = new object();

    /// <inheritdoc />
    public uint TotalBytesTransferred => _totalBytesTransferred;
    
    /// <inheritdoc />
    public uint BytesTransferredPerSecond => _bytesTransferredPerSecond;

    public void AddTransferredBytes(uint bytes)
    {
        // The lock keeps the two counters consistent with each other when several downloads report
        // at once.
        lock (_sync)
        {
            _totalBytesTransferred += bytes;
            _bytesTransferredPerSecond += bytes;
        }
    }
}
