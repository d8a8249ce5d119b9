using System;
using System.IO;

namespace ZALLETIA.Products.Platform.IO
{
    /// <summary>
    /// Helpers for file system paths.
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// Resolves a relative path (which may use "..\" steps) against a base directory. A rooted
        /// or empty path, or an empty base directory, returns the path unchanged.
        /// </summary>
        public static string GetAbsolutePath(string path, string baseDirectory)
        {
            if (String.IsNullOrEmpty(path) || String.IsNullOrEmpty(baseDirectory))
            {
                return path;
            }

            string localPath = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (Path.IsPathRooted(localPath))
            {
                return path;
            }
            return Path.GetFullPath(Path.Combine(baseDirectory, localPath));
        }
    }
}
