/*
 * Represents a full file-system path, held either as one raw string or as a base folder plus a
 * relative path that are joined only when the text is needed. BasePath ends with '/' and
 * RelativePath drops a leading '/', so joining them gives one separator. Combine and Append keep
 * whichever form the path already has, adding to the relative part when one exists.
 */
using System.Diagnostics;

namespace CalviTor.Patch.Core.IO.Paths
{
    [DebuggerDisplay("Path={ToString()}")]
    public readonly struct AbsolutePath : IPath
    {
        private readonly BasePath _basePath;
        private readonly RelativePath _relativePath;
        private readonly string _absolutePath;

        public AbsolutePath(BasePath basePath, RelativePath relativePath)
        {
            _basePath = basePath;
            _relativePath = relativePath;
            _absolutePath = null;
        }

        /// <summary>
        /// The relative parts are joined with '/', e.g. "a" and "b.json" become "a/b.json".
        /// </summary>
        public AbsolutePath(BasePath basePath, RelativePath relativePath1, RelativePath relativePath2)
        {
            _basePath = basePath;
            _relativePath = relativePath1.Combine(relativePath2);
            _absolutePath = null;
        }

        public AbsolutePath(BasePath basePath, RelativePath relativePath1, RelativePath relativePath2, RelativePath relativePath3)
        {
            _basePath = basePath;
            _relativePath = relativePath1.Combine(relativePath2).Combine(relativePath3);
            _absolutePath = null;
        }

        public AbsolutePath(string absolutePath)
        {
            _basePath = default;
            _relativePath = default;
            // The raw string is stored without sanitizing, so backslashes stay as given.
            _absolutePath = absolutePath;
        }

        public static AbsolutePath From(BasePath basePath, RelativePath relativePath)
        {
            return new AbsolutePath(basePath, relativePath);
        }

        public static AbsolutePath From(string absolutePath)
        {
            return new AbsolutePath(absolutePath);
        }

        public override string ToString()
        {
            if (_absolutePath != null)
            {
                return _absolutePath;
            }

            // E.g. base "C:/game/" and relative "app/x" give "C:/game/app/x".
            return _basePath + _relativePath;
        }

        public static implicit operator string(AbsolutePath path)
        {
            return path.ToString();
        }

        public static implicit operator BasePath(AbsolutePath path)
        {
            // Converting to BasePath sanitizes the text and adds a trailing '/'.
            return path.ToString();
        }

        public AbsolutePath Combine(RelativePath path)
        {
            if (_absolutePath != null)
            {
                // The raw form goes through System.IO.Path.Combine and then has backslashes turned
                // into '/'.
                return From(PathsUtility.Combine(_absolutePath, path));
            }

            return new AbsolutePath(_basePath, _relativePath.Combine(path));
        }

        /// <summary>
        /// Adds the piece with no separator, so it extends the last name rather than adding a
        /// folder.
        /// </summary>
        public AbsolutePath Append(string piece)
        {
            if (_absolutePath != null)
            {
                return From(_absolutePath + piece);
            }

            return new AbsolutePath(_basePath, _relativePath.Append(piece));
        }

        public AbsolutePath AppendExtension(string extension)
        {
            // E.g. "file" with extension "data" becomes "file.data".
            return Append("." + extension);
        }
    }
}
