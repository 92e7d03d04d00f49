namespace CalviTor.Patch.Core.IO.Files;

/// <summary>
/// Represents a handle on a file; disposing it closes the file.
/// </summary>
public interface IFileHandle : IDisposable, IAsyncDisposable
{
    long GetSize();

    void SetSize(long size);

    void Seek(long offset);
}
