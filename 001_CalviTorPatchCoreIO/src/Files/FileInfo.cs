using CalviTor.Patch.Core.IO.Paths;

namespace CalviTor.Patch.Core.IO.Files;

/// <summary>
/// Represents all the information about a file in the repository.
/// </summary>
public class FileInfo
{
    /// <summary>
    /// The relative path of the file.
    /// </summary>
    public RelativePath RelativePath { get; set; }
        
    /// <summary>
    /// The file size.
    /// </summary>
    public long Size { get; set; }
        
    /// <summary>
    /// The last write date and time.
    /// </summary>
    public DateTime LastWriting { get; set; }
    
    /// <summary>
    /// The attributes of the file.
    /// </summary>
    public FileAttributes Attributes { get; set; }

    public FileInfo() { }
    /// <summary>
    /// This is a shallow copy, so RelativePath is shared with the source and not cloned.
    /// </summary>
    public FileInfo(FileInfo source)
    {
        RelativePath = source.RelativePath;
        Size = source.Size;
        LastWriting = source.LastWriting;
        Attributes = source.Attributes;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // Relies on RelativePath converting implicitly to string.
        return RelativePath;
    }
}
