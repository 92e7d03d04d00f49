using System.Collections.Generic;
using FileInfo = CalviTor.Patch.Core.IO.Files.FileInfo;

namespace CalviTor.Patch.Core.Models.Builds
{
    /// <summary>
    /// The files of one build, read from builds/&lt;version&gt;/manifest.json.
    /// </summary>
    public class BuildManifest
    {
        public string Version { get; set; } = string.Empty;

        public List<FileInfo> Files { get; set; } = new List<FileInfo>();
    }
}
