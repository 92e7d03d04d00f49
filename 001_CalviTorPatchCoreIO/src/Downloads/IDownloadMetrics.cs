namespace CalviTor.Patch.Core.IO.Downloads;

/// <summary>
/// Represents the counters of the bytes the downloads transferred.
/// </summary>
public interface IDownloadMetrics
{
    uint TotalBytesTransferred { get; }

    uint BytesTransferredPerSecond { get; }

    void AddTransferredBytes(uint bytes);
}
