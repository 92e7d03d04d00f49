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

        /// <summary>
        /// An absolute path stays as it is, a relative one is joined to the base and a base path
        /// is taken as its own string.
        /// </summary>
        public static AbsolutePath AsAbsolute<TPath>(TPath path, BasePath basePath) where TPath : struct, IPath
        {
            switch (path)
            {
                case AbsolutePath absolutePath:
                    return absolutePath;
                case RelativePath relativePath:
                    return new AbsolutePath(basePath, relativePath);
                default:
                    return AbsolutePath.From(path.ToString()!);
            }
        }

        /// <summary>
        /// A relative path stays as it is; the base prefix is stripped from any other, so
        /// "C:/game/a/b" under the base "C:/game/" becomes "a/b".
        /// </summary>
        public static RelativePath AsRelative<TPath>(TPath path, BasePath basePath) where TPath : struct, IPath
        {
            if (path is RelativePath relativePath)
            {
                return relativePath;
            }

            var fullPath = Sanitize(path.ToString()!);
            if (fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                fullPath = fullPath.Substring(basePath.ToString().Length);
            }

            return new RelativePath(fullPath);
        }
    }
}
