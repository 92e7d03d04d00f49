using System;
using CalviTor.Patch.Core.Versioning;

namespace CalviTor.Patch.Core.IO.Paths
{
    public static class PathsUtility
    {
        public static String Sanitize(string path)
        {
            // Only turns backslashes into "/"; nothing else is normalised.
            return path.Replace('\\', '/');
        }

        public static string Combine(string path1, string path2)
        {
            return Sanitize(System.IO.Path.Combine(path1, path2));
        }

        public static BasePath GetCurrentDirectory()
        {
            return System.IO.Directory.GetCurrentDirectory();
        }

        public static string GetPatchName(IVersion from, IVersion to)
        {
            // Versions "1.0" and "1.1" give the patch folder name "1.0_1.1".
            return from.ToString() + "_" + to.ToString();
        }
    }
}
