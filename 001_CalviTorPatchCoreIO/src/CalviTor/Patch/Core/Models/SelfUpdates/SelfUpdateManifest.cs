using System.Collections.Generic;
using FileInfo = CalviTor.Patch.Core.IO.Files.FileInfo;

namespace CalviTor.Patch.Core.Models.SelfUpdates
{
    /// <summary>
    /// The files of the patcher itself, read from updater/manifest.json.
    /// </summary>
    public class SelfUpdateManifest
    {
        public string Version { get; set; } = string.Empty;

        public List<FileInfo> Files { get; set; } = new List<FileInfo>();
    }
}
