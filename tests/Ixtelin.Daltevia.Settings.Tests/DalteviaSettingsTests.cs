/*
 * Exercises DalteviaSettings against the file-backed storage stubs by seeding accounts.txt,
 * installed.txt and Daltevia.updates.txt in a temporary folder made for each test. The constructor
 * points IXTELIN_STORAGE_DIR at that folder, signs the shared MainStorage singleton out and
 * reloads the catalogue, which finds no file and leaves UpdaterWorkList.Current null; Dispose
 * deletes the folder. The environment variable, the singleton and UpdaterWorkList.Current are
 * process-wide, so the assembly attribute turns off parallel runs to keep tests from seeing each
 * other's state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtelin.Daltevia.Common;
using Ixtelin.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixtelin.Daltevia.Settings.Tests
{
    /// <summary>
    /// Each test gets a fresh storage folder, no signed-in user and no current update list.
    /// </summary>
    public class DalteviaSettingsTests : IDisposable
    {
        private const string Email = "user@example.com";
        private const string Password = "password1";
        private readonly string m_Folder;

        public DalteviaSettingsTests()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "daltevia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Folder);
            Environment.SetEnvironmentVariable("IXTELIN_STORAGE_DIR", m_Folder);
            Singleton<MainStorage>.Instance.Logout();
            Singleton<MainStorage>.Instance.CheckForUpdates("Daltevia");
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Writes straight into the test folder, so each line is read back by StorageFolder as one
        /// '|'-separated row.
        /// </summary>
        private void WriteFile(string fileName, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(m_Folder, fileName), lines);
        }

        /// <summary>
        /// For tests that only need the result and the message; the status output is thrown away.
        /// </summary>
        private static bool Register(string email, string password, ref string message)
        {
            int status = 0;
            return DalteviaSettings.RegisterUser(email, password, ref status, ref message);
        }

        [Fact]
        public void RegisteredUserSignsInAndOut()
        {
            string message = string.Empty;
            Assert.True(Register(Email, Password, ref message));

            Assert.True(DalteviaSettings.LogMeIn(Email, Password, ref message));
            // GetLoggedInUser is expected to echo the signed-in e-mail, and after the singleton's
            // Logout to give an empty string rather than null.
            Assert.Equal(Email, DalteviaSettings.GetLoggedInUser(Email));

            Singleton<MainStorage>.Instance.Logout();
            Assert.Equal(string.Empty, DalteviaSettings.GetLoggedInUser(Email));
        }

        [Fact]
        public void FailuresCarryTheCodesTheDialogsMap()
        {
            string message = string.Empty;
            int status = 0;
            Register(Email, Password, ref message);

            // Each call overwrites message, so each assertion reads the code of the call just
            // before it: 3801 wrong password, 4004 unknown e-mail, 4110 e-mail already registered.
            Assert.False(DalteviaSettings.AuthenticateUser(Email, "wrongpassword", ref status, ref message));
            Assert.Equal("3801", message);
            Assert.False(DalteviaSettings.AuthenticateUser("nobody@example.com", Password, ref status, ref message));
            Assert.Equal("4004", message);
            Assert.False(Register(Email, Password, ref message));
            Assert.Equal("4110", message);
        }

        [Fact]
        public void CachedLoginChecksTheSavedPassword()
        {
            string message = string.Empty;
            Register(Email, Password, ref message);

            // The cached password is expected to be checked against the row in accounts.txt, so a
            // wrong one fails although the account exists.
            Assert.True(DalteviaSettings.CachedLogin(Email, Password));
            Assert.False(DalteviaSettings.CachedLogin(Email, "wrongpassword"));
        }

        [Fact]
        public void GetUpdateInfoMergesTheCatalogueIntoTheInstalledList()
        {
            List<ProductUpdates> updateInfo = new List<ProductUpdates>();
            // Nothing is installed and Current is null from the constructor, so false is expected.
            Assert.False(DalteviaSettings.GetUpdateInfo(ref updateInfo));

            // Daltevia has the same version in both files and Mouse goes from 2.0 to 2.1; the
            // catalogue is written after the constructor's check, so GetUpdateInfo has to read it
            // itself to report 2.1.
            WriteFile("installed.txt", "Daltevia|1.0|1|0", "Mouse|2.0|2|42");
            WriteFile("Daltevia.updates.txt", "Daltevia|1.0|1|0", "Mouse|2.1|2|42");
            Assert.True(DalteviaSettings.GetUpdateInfo(ref updateInfo));

            ProductUpdates daltevia = updateInfo.Single(p => p.ProductName == "Daltevia");
            ProductUpdates mouse = updateInfo.Single(p => p.ProductName == "Mouse");
            Assert.True(daltevia.Installed);
            Assert.Equal(UpdateStatus.Installed, daltevia.Status);
            Assert.False(mouse.Installed);
            Assert.Equal("2.0", mouse.CurrentVersion);
            Assert.Equal("2.1", mouse.LatestVersion);
            Assert.Equal(UpdateStatus.HasUpdates, mouse.Status);
        }

        [Fact]
        public void GetUpdateInfoWithNoCurrentListListsAllInstalled()
        {
            // Current stays null here, so the installed list alone is expected back, every entry
            // marked Installed.
            WriteFile("installed.txt", "Daltevia|1.0|1|0", "Mouse|2.0|2|42");
            List<ProductUpdates> updateInfo = new List<ProductUpdates>();

            Assert.True(DalteviaSettings.GetUpdateInfo(ref updateInfo));
            Assert.Equal(2, updateInfo.Count);
            Assert.All(updateInfo, p => Assert.True(p.Installed));
        }

        [Fact]
        public void UpdateWorklistSetsTheActionOfTheMatchingItems()
        {
            // Keyboard has an empty installed version; once flagged it is expected to become
            // Install, while Mouse, installed at 2.0, becomes Update and the unflagged Daltevia
            // keeps the default Ignore.
            WriteFile("installed.txt", "Daltevia|1.0|1|0", "Mouse|2.0|2|42", "Keyboard||3|43");
            WriteFile("Daltevia.updates.txt", "Daltevia|1.1|1|0", "Mouse|2.1|2|42", "Keyboard|1.0|3|43");
            List<ProductUpdates> updateInfo = new List<ProductUpdates>();
            DalteviaSettings.GetUpdateInfo(ref updateInfo);
            updateInfo.Single(p => p.ProductName == "Mouse").DoUpdate = true;
            updateInfo.Single(p => p.ProductName == "Keyboard").DoUpdate = true;

            Assert.False(DalteviaSettings.UpdateWorklist(new List<ProductUpdates>()));
            Assert.True(DalteviaSettings.UpdateWorklist(updateInfo));

            // The actions are read back from UpdaterWorkList.Current, so UpdateWorklist has to
            // change the items of that list.
            Dictionary<string, UpdaterWorkAction> actions = UpdaterWorkList.Current.WorkList
                .ToDictionary(w => w.UpdateItem.DisplayName, w => w.UpdateAction);
            Assert.Equal(UpdaterWorkAction.Ignore, actions["Daltevia"]);
            Assert.Equal(UpdaterWorkAction.Update, actions["Mouse"]);
            Assert.Equal(UpdaterWorkAction.Install, actions["Keyboard"]);
        }

        [Fact]
        public void PendingUpdatesOnlyWhenAVersionDiffers()
        {
            WriteFile("installed.txt", "Daltevia|1.0|1|0", "Mouse|2.0|2|42");
            WriteFile("Daltevia.updates.txt", "Daltevia|1.0|1|0", "Mouse|2.0|2|42", "Keyboard|1.0|3|43");
            // Keyboard is new but not installed, and the installed Daltevia and Mouse match their
            // catalogue versions, so nothing is pending.
            Assert.False(DalteviaSettings.CheckforPendingUpdates());

            WriteFile("Daltevia.updates.txt", "Daltevia|1.0|1|0", "Mouse|2.1|2|42");
            // Reloads Current from the rewritten catalogue, where Mouse is now 2.1.
            Singleton<MainStorage>.Instance.CheckForUpdates("Daltevia");
            Assert.True(DalteviaSettings.CheckforPendingUpdates());

            // A first run: nothing installed yet, so no installed product has another version.
            File.Delete(Path.Combine(m_Folder, "installed.txt"));
            // Previous rereads installed.txt on each access, so the deletion takes effect at once
            // while Current still lists Mouse 2.1.
            Assert.False(DalteviaSettings.CheckforPendingUpdates());
        }

        [Fact]
        public void PendingInstallGivesTheProductIdsOfNewDevices()
        {
            WriteFile("installed.txt", "Daltevia|1.0|1|0", "Mouse|2.0|2|42");
            // Tool carries USB product id 0 and is expected to be left out; Mouse (42) is
            // installed and Keyboard (43) is not, so only 43 is new.
            WriteFile("Daltevia.updates.txt", "Daltevia|1.0|1|0", "Mouse|2.1|2|42", "Keyboard|1.0|3|43", "Tool|1.0|4|0");
            int[] pids = null;

            Assert.True(DalteviaSettings.CheckforPendingInstall(ref pids));
            Assert.Equal(new int[] { 43 }, pids);

            // A first run: nothing installed yet, so every device of the catalogue is new.
            File.Delete(Path.Combine(m_Folder, "installed.txt"));
            Assert.True(DalteviaSettings.CheckforPendingInstall(ref pids));
            // Id 0 is still left out, and both device ids come back in catalogue order.
            Assert.Equal(new int[] { 42, 43 }, pids);
        }
    }
}
