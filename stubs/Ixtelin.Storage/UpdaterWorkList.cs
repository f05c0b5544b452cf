// Stand-in for the Ixtelin.Storage account and updater layer, which can't be had here:
// the product lists, kept as rows "DisplayName|Version|InstallationPriority|USBProductID".
using System.Collections.Generic;

namespace Ixtelin.Storage
{
    /// <summary>
    /// Read turns each row of a list file into one UpdaterWorkItem whose UpdateAction keeps the
    /// default, Ignore, and both the installed list and the catalogue are built this way.
    /// </summary>
    public enum UpdaterWorkAction
    {
        Ignore,
        Install,
        Update
    }

    public enum UpdateStatus
    {
        Installed,
        HasUpdates
    }

    public enum ProductID
    {
        DALTEVIA = 0,
        RAMBLER_ORANGE = 42,
        RAMBLER_BLACK = 43,
        RAMBLER_WHITE = 44,
        RAMBLER_WOW = 49
    }

    public class UpdateItem
    {
        public string DisplayName { get; set; }
        public string Version { get; set; }
        public ulong InstallationPriority { get; set; }
        public ushort USBProductID { get; set; }
    }

    public class UpdaterWorkItem
    {
        public UpdateItem UpdateItem { get; set; }
        public UpdaterWorkAction UpdateAction { get; set; }
    }

    public class UpdaterWorkList
    {
        private const string InstalledFile = "installed.txt";

        public List<UpdaterWorkItem> WorkList { get; } = new List<UpdaterWorkItem>();
        public int UpdatesRequired { get; internal set; }
        public int UpdatesCompleted { get; }

        /// <summary>
        /// The catalogue of the last MainStorage.CheckForUpdates.
        /// </summary>
        public static UpdaterWorkList Current { get; internal set; }

        /// <summary>
        /// The installed products, read from installed.txt on each call; null without that file.
        /// </summary>
        public static UpdaterWorkList Previous
        {
            get { return Read(InstalledFile); }
        }

        internal static UpdaterWorkList Read(string fileName)
        {
            List<string[]> rows = StorageFolder.ReadRows(fileName);
            if (rows == null)
            {
                return null;
            }
            UpdaterWorkList list = new UpdaterWorkList();
            foreach (string[] row in rows)
            {
                UpdateItem item = new UpdateItem();
                item.DisplayName = row[0];
                item.Version = row[1];
                item.InstallationPriority = ulong.Parse(row[2]);
                item.USBProductID = ushort.Parse(row[3]);
                list.WorkList.Add(new UpdaterWorkItem { UpdateItem = item });
            }
            return list;
        }
    }
}
