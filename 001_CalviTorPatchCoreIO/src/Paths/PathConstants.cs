/*
 * Fixed folder and file names that make up local and remote layouts, plus a helper that names blob
 * files. The manifest names are all the same, so a manifest is told apart only by the folder it
 * sits in.
 */
namespace CalviTor.Patch.Core.IO.Paths
{
    public static class PathConstants
    {
        /// <summary>
        /// The extension is read when the method is called, e.g. "abc" becomes "abc.data" with the
        /// current value.
        /// </summary>
        public static string GetBlobFileName(string fileName)
        {
            return fileName + "." + BlobFileExtension;
        }

        public static string AppFolderName = "app";
        public static string BuildsFolderName = "builds";
        public static string PatchesFolderName = "patches";
        public static string UpdaterFolderName = "updater";
        public static string ArtifactsFolderName = "artifacts";
        public static string DeployFolderName = "deploy";
        public static string LogsFolderName = "logs";

        public static string IndexManifestFileName = "index.json";
        public static string BuildManifestFileName = "manifest.json";
        public static string PatchManifestFileName = "manifest.json";
        public static string UpdaterManifestFileName = "manifest.json";
        public static string WorkspacesFileName = "workspaces.json";
        public static string ConfigurationFileName = "configuration.json";
        public static string UserPreferencesFileName = "preferences.json";

        public static string BlobFileExtension = "data";
        public static string BufferFileExtension = "buffer";
    }
}
