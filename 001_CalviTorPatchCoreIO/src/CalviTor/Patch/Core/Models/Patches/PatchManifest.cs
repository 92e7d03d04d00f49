using System.Collections.Generic;
using FileInfo = CalviTor.Patch.Core.IO.Files.FileInfo;

namespace CalviTor.Patch.Core.Models.Patches
{
    /// <summary>
    /// The files that take a build from one version to another, read from
    /// patches/&lt;from&gt;_&lt;to&gt;/manifest.json.
    /// </summary>
    public class PatchManifest
    {
        public string From { get; set; } = string.Empty;

        public string To { get; set; } = string.Empty;

        public List<FileInfo> Files { get; set; } = new List<FileInfo>();
    }
}
