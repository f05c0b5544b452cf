// Stand-in for the Ixtelin.Storage account and updater layer, which can't be had here:
// the remembered sign-in, kept as the row "user|password|rememberMe" of credentials.txt.
namespace Ixtelin.Storage
{
    public class SavedCredentials
    {
        private const string CredentialsFile = "credentials.txt";

        public SavedCredentials(string userName, string password, bool rememberMe)
        {
            UserName = userName;
            Password = password;
            RememberMe = rememberMe;
        }

        public string UserName { get; private set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }

        public string GetPassword()
        {
            return Password;
        }

        /// <summary>
        /// Null when none is saved.
        /// </summary>
        public static SavedCredentials LoadCredentials()
        {
            var rows = StorageFolder.ReadRows(CredentialsFile);
            if (rows == null || rows.Count == 0)
            {
                return null;
            }
            string[] row = rows[0];
            return new SavedCredentials(row[0], row[1], bool.Parse(row[2]));
        }

        public void SaveCredentials()
        {
            StorageFolder.WriteRows(CredentialsFile, new[] { new string[] { UserName, Password, RememberMe.ToString() } });
        }

        public static void PurgeCredentials()
        {
            StorageFolder.Delete(CredentialsFile);
        }
    }
}
