/*
 * Represents a path below some root, sanitized to '/' separators and with one leading '/' removed,
 * so it can follow a base that already ends with '/'. Combine and Append return new values through
 * the same constructor, so every result is normalized the same way.
 */
using System.Diagnostics;

namespace CalviTor.Patch.Core.IO.Paths
{
    [DebuggerDisplay("Path={ToString()}")]
    public readonly struct RelativePath : IPath
    {
        /// <summary>
        /// The leading "./" is kept as given, since only a leading '/' is stripped.
        /// </summary>
        public static readonly RelativePath CurrentFolder = new RelativePath("./");

        private readonly string _path;

        public int Length => _path.Length;

        public RelativePath(string path)
        {
            path = PathsUtility.Sanitize(path);
            // Only a single leading '/' is stripped, e.g. "/app/x" becomes "app/x".
            if (path.StartsWith('/'))
            {
                path = path.Substring(1);
            }

            _path = path;
        }

        public override string ToString()
        {
            return _path;
        }

        public static implicit operator RelativePath(string path)
        {
            return new RelativePath(path);
        }

        public static implicit operator string(RelativePath path)
        {
            return path._path;
        }

        public RelativePath Combine(RelativePath path)
        {
            // The join converts back through the constructor, so an empty left side gives "/b",
            // which is then stripped to "b".
            return _path + "/" + path._path;
        }

        public RelativePath Append(string piece)
        {
            // Adds the piece with no separator, e.g. "manifest" and ".json" give "manifest.json".
            return _path + piece;
        }

        public RelativePath AppendExtension(string extension)
        {
            return Append("." + extension);
        }
    }
}
