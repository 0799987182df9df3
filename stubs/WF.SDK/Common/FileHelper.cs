// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WF.SDK.Common
{
    public static class FileHelper
    {
        /// <summary>
        /// Deletes the files in directory whose extension is in extensions (".tif" form, any case)
        /// and whose last write is before olderThan. With recursive, subfolders are searched too,
        /// down to maxDepth levels below directory (0: no limit); with deleteEmptyFolders, the
        /// subfolders left empty are removed (never directory itself). A file or folder that
        /// cannot be deleted (in use, no right) is skipped. Returns the number of files deleted.
        /// </summary>
        public static int DeleteOldFiles_Fast(string directory, List<string> extensions, DateTime olderThan, bool recursive = false, bool deleteEmptyFolders = false, int maxDepth = 0)
        {
            if (!Directory.Exists(directory))
                return 0;

            var wanted = new HashSet<string>((extensions ?? new List<string>()).Select(e => e.StartsWith(".") ? e : "." + e), StringComparer.OrdinalIgnoreCase);
            return DeleteIn(new DirectoryInfo(directory), wanted, olderThan, recursive, deleteEmptyFolders, maxDepth, 1);
        }

        private static int DeleteIn(DirectoryInfo dir, HashSet<string> extensions, DateTime olderThan, bool recursive, bool deleteEmptyFolders, int maxDepth, int depth)
        {
            int deleted = 0;
            foreach (var file in SafeList(() => dir.GetFiles()))
            {
                if (!extensions.Contains(file.Extension) || file.LastWriteTime >= olderThan)
                    continue;
                try
                {
                    file.Delete();
                    deleted++;
                }
                catch { }
            }

            if (!recursive || (maxDepth > 0 && depth > maxDepth))
                return deleted;

            foreach (var sub in SafeList(() => dir.GetDirectories()))
            {
                deleted += DeleteIn(sub, extensions, olderThan, recursive, deleteEmptyFolders, maxDepth, depth + 1);
                if (deleteEmptyFolders)
                {
                    try
                    {
                        if (!sub.EnumerateFileSystemInfos().Any())
                            sub.Delete();
                    }
                    catch { }
                }
            }
            return deleted;
        }

        private static T[] SafeList<T>(Func<T[]> list)
        {
            try
            {
                return list();
            }
            catch
            {
                return new T[0];
            }
        }
    }
}
