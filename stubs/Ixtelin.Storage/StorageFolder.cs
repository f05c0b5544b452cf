// Stand-in for the Ixtelin.Storage account and updater layer, which can't be had here:
// the folder of plain text files that it keeps its data in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixtelin.Storage
{
    /// <summary>
    /// Files live in the folder named by IXTELIN_STORAGE_DIR, else in ApplicationData/Ixtelin.
    /// Each non-empty line is one row of fields separated by '|'.
    /// </summary>
    internal static class StorageFolder
    {
        public static string PathOf(string fileName)
        {
            string folder = Environment.GetEnvironmentVariable("IXTELIN_STORAGE_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixtelin");
            }
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static List<string[]> ReadRows(string fileName)
        {
            string path = PathOf(fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllLines(path)
                       .Where(line => line.Trim().Length > 0)
                       .Select(line => line.Split('|'))
                       .ToList();
        }

        public static void WriteRows(string fileName, IEnumerable<string[]> rows)
        {
            string path = PathOf(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, rows.Select(row => string.Join("|", row)));
        }

        public static void Delete(string fileName)
        {
            string path = PathOf(fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
