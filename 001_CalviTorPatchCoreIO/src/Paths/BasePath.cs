/*
 * Represents a root folder, sanitized so separators are '/' and always ending with '/'. Relative
 * paths can therefore be appended to it by plain string joining.
 */
using System.Diagnostics;

namespace CalviTor.Patch.Core.IO.Paths
{
    [DebuggerDisplay("Path={ToString()}")]
    public readonly struct BasePath : IPath
    {
        private readonly string _path;

        public BasePath(string path)
        {
            // A null path fails here, because Sanitize calls Replace on it.
            path = PathsUtility.Sanitize(path);
        
            if (!path.EndsWith('/'))
            {
                path += "/";
            }

            _path = path;
        }

        public override string ToString()
        {
            return _path;
        }

        public static implicit operator BasePath(string path)
        {
            return new BasePath(path);
        }

        public static implicit operator string(BasePath path)
        {
            return path._path;
        }

        public static implicit operator AbsolutePath(BasePath path)
        {
            return AbsolutePath.From(path._path);
        }

        /// <summary>
        /// The result passes back through the implicit conversion, so it stays a folder: "C:/game/"
        /// and "logs" give "C:/game/logs/".
        /// </summary>
        public BasePath Combine(RelativePath path)
        {
            return _path + path.ToString() + "/";
        }
    }
}
