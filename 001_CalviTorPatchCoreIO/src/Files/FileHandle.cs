namespace CalviTor.Patch.Core.IO.Files;

/// <summary>
/// Represents a handle on a file. Used for file operations.
/// </summary>
public readonly struct FileHandle : IFileHandle
{
    /// <summary>
    /// Upper bound for the buffer; smaller files get a buffer no larger than their length.
    /// </summary>
    private const long BufferSize = 1024 * 1024; // 1MB as default

    /// <summary>
    /// The underlying <see cref="Stream"/> that represents the file.
    /// </summary>
    public readonly BufferedStream Stream;

    private readonly Stream _stream;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileHandle"/> class.
    /// </summary>
    /// <param name="stream"></param>
    public FileHandle(Stream stream)
    {
        _stream = stream;
        
        // The value is clamped to the 1 MB limit before the int cast, so the cast cannot overflow.
        // A 4 KB file gets a 4 KB buffer.
        var adjustedBufferSize = Math.Min(stream.Length, BufferSize);
        // A zero-length stream, such as a newly created file, would otherwise ask BufferedStream
        // for a zero-size buffer, which it rejects.
        if (adjustedBufferSize == 0)
        {
            adjustedBufferSize = BufferSize;
        }

        Stream = new BufferedStream(_stream, (int) adjustedBufferSize);
    }

    /// <summary>
    /// Disposing the buffered stream flushes pending writes and also disposes the wrapped file
    /// stream.
    /// </summary>
    public void Dispose()
    {
        Stream.Dispose();
    }

    /// <summary>
    /// Disposes the file handle asynchronously.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await Stream.DisposeAsync();
    }

    /// <summary>
    /// Gets the size value of the file.
    /// </summary>
    /// <returns></returns>
    public long GetSize()
    {
        return Stream.Length;
    }

    /// <summary>
    /// Sets the size value of the file.
    /// </summary>
    /// <param name="size">The size to set.</param>
    public void SetSize(long size)
    {
        // SetLength on the buffered stream flushes its buffer before resizing the file underneath.
        Stream.SetLength(size);
    }

    /// <summary>
    /// Sets the write offset for the file.
    /// </summary>
    /// <param name="offset">The offset to set.</param>
    public void Seek(long offset)
    {
        // Offsets are always absolute from the start of the file.
        Stream.Seek(offset, SeekOrigin.Begin);
    }
}
