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
    /// The bytes of the second that started at <see cref="_secondStart"/>; it starts again at zero
    /// each second.
    /// </summary>
    private uint _bytesTransferredPerSecond;
    private long _secondStart = Environment.TickCount64;
    
    private readonly object _sync = new object();

    /// <inheritdoc />
    public uint TotalBytesTransferred => _totalBytesTransferred;
    
    /// <inheritdoc />
    public uint BytesTransferredPerSecond => SecondHasPassed ? 0 : _bytesTransferredPerSecond;

    private bool SecondHasPassed => Environment.TickCount64 - _secondStart >= 1000;

    public void AddTransferredBytes(uint bytes)
    {
        // The lock keeps the two counters consistent with each other when several downloads report
        // at once.
        lock (_sync)
        {
            _totalBytesTransferred += bytes;
            if (SecondHasPassed)
            {
                _secondStart = Environment.TickCount64;
                _bytesTransferredPerSecond = 0;
            }
            _bytesTransferredPerSecond += bytes;
        }
    }
}
