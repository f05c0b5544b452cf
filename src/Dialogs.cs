/*
 * Static entry points for login, account and loading dialogs. A login first tries saved
 * credentials and opens the login dialog only if those fail. The loading dialog runs modally on
 * its own STA thread, so the caller keeps working until HideLoadingDialog ends that thread. The
 * notification dialog reports a colour change by posting a message to the handle stored by
 * RegisterDalteviaMsgHandle, which must be called first.
 */
using System;
using System.Windows;
using System.Text;
using System.Threading;

using Ixtelin.Storage;
using Ixtelin.Daltevia.Common;

namespace Ixtelin.Daltevia.Settings
{
    public class Dialogs
    {
        /// <summary>
        /// Resource keys for validation messages; the create dialog looks up the same strings with
        /// FindResource.
        /// </summary>
        public const string ERROR_INVALID_EMAIL = "ERROR_INVALID_EMAIL";
        public const string ERROR_INVALID_EMAIL_CREATE = "ERROR_INVALID_EMAIL_CREATE";
        public const string ERROR_INVALID_PASSWORD = "ERROR_INVALID_PASSWORD";
        public const string ERROR_INVALID_PASSWORD_CREATE = "ERROR_INVALID_PASSWORD_CREATE";
        public const string ERROR_INVALID_PASSWORD_NOTMATCH = "ERROR_INVALID_PASSWORD_NOTMATCH";
        public const string ERROR_INVALID_PASSWORD_ONLY = "ERROR_INVALID_PASSWORD_ONLY";

        public delegate bool DalteviaDialogDelegate();
        public delegate bool DalteviaLoginDelegate(string userName, string password, bool saveUsername, bool savePassword);
        public delegate bool DalteviaRegisterDelegate(string email, string password, string nickname);

        private static IntPtr _dalteviaMsgHandle;
        /// <summary>
        /// Non-null only while the login dialog is open; a nested call then just activates it and
        /// returns false.
        /// </summary>
        static private DalteviaLoginDialog dlg;
        static private Thread loadingThread;

        #region Settings Calls
        public static bool ShowSettingsModal(ref bool manualUpdateInstall)
        {
            return true;
        }
        #endregion
        static public void RegisterDalteviaMsgHandle(IntPtr dalteviaMsgHandle)
        {
            _dalteviaMsgHandle = dalteviaMsgHandle;
        }

        public bool ShowLoginModal(string username, string password, bool saveUsername, bool savePassword, DalteviaDialogDelegate onRegisterClicked, DalteviaLoginDelegate onOkClicked)
        {
            return true;
        }

        public bool ShowCreateAccountModal(StringBuilder email, StringBuilder password, StringBuilder nickname, DalteviaRegisterDelegate onOkClicked)
        {
            return true;
        }

        /// <summary>
        /// With changeUser true, saved credentials are skipped and the login dialog is always
        /// shown.
        /// </summary>
        static public bool IxtelinLogin(bool changeUser = false)
        { 
            bool retVal = false;

            if (changeUser == false)
            {
                retVal = autoLogin();
            }

            if (retVal == false)
            {
                retVal = requestLogin();
            }

            return retVal;
        }

        /// <summary>
        /// Four guards must pass, in order: credentials were loaded, RememberMe is set, and the
        /// user name and stored Password are non-empty. The value sent on is what GetPassword
        /// returns. Example: RememberMe false gives false, so IxtelinLogin falls back to the
        /// dialog.
        /// </summary>
        static private bool autoLogin()
        {
            Ixtelin.Storage.SavedCredentials cred = Ixtelin.Storage.SavedCredentials.LoadCredentials();

            if (cred == null)
                return false;

            if (!cred.RememberMe)
                return false;

            if (string.IsNullOrEmpty(cred.UserName))
                return false;

            if (string.IsNullOrEmpty(cred.Password))
                return false;

            return DalteviaSettings.CachedLogin(cred.UserName, cred.GetPassword());
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes; only a true DialogResult counts as a login,
        /// while false or null give false.
        /// </summary>
        static private bool requestLogin()
        {
            bool? dialogResult = null;

            if (dlg == null)
            {
                dlg = new DalteviaLoginDialog(string.Empty, string.Empty);
                dlg.Activate();
                dialogResult = dlg.ShowDialog();
                dlg = null;
            }
            else
            {
                dlg.Activate();
            }

            if (dialogResult != null)
            {
                if (dialogResult == true)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns true whatever the dialog's outcome.
        /// </summary>
        static public bool ChangePassword(int Pid)
        {
            ChangePasswordDlg dlg = new ChangePasswordDlg(Pid);

            dlg.ShowDialog();

            return true;
        }

        static public void Logout()
        {
            Singleton<MainStorage>.Instance.Logout();
        }

        static public bool ConfirmLogOut(int Pid)
        {
            ChangeUserPromptDialog dlg = new ChangeUserPromptDialog(Pid);

            dlg.ShowDialog();

            if (dlg.IsContinue == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// WPF windows need an STA thread, and ShowDialog runs that thread's message loop until the
        /// dialog closes, so the calling thread returns at once.
        /// </summary>
        static public bool ShowLoadingDialog(LoadingState state = LoadingState.SYNC_SETTINGS)
        {
            loadingThread = new Thread(new ThreadStart(()=>
                {
                    loadingDlg = null;
                    System.GC.Collect();
                    if (loadingDlg == null)
                    {
                        loadingDlg = new LoadingDialog(state);
                        loadingDlg.Activate();
                        loadingDlg.ShowDialog();
                    }
                    return;
                }));
            loadingThread.SetApartmentState(ApartmentState.STA);
            loadingThread.Start();

            return true;
        }
        static LoadingDialog loadingDlg = null;

        /// <summary>
        /// Must follow ShowLoadingDialog, because loadingThread is null before the first call; it
        /// ends only the most recently started thread.
        /// </summary>
        static public bool HideLoadingDialog()
        {
            loadingThread.Abort();
            return true;
        }

        /// <summary>
        /// Posts to the registered handle only when the dialog returns true; the method itself
        /// always returns true.
        /// </summary>
        static public bool ShowNotificationDialog(int Pid)
        {
            NotificationDialog dialog = new NotificationDialog(Pid);

            bool? dialogResult = dialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Notify the main window that the user color has changed
                Common.Interop.PostMessage(_dalteviaMsgHandle, (int)Ixtelin.Daltevia.Common.ReadMessages.EMS_UPDATE_USERCOLOR, IntPtr.Zero, IntPtr.Zero);
            }

            return true;
        }
        static public bool CheckForPendingUpdates()
        {
            return DalteviaSettings.CheckforPendingUpdates();
        }

        /// <summary>
        /// Starts with an empty id array passed by reference; whatever the callee puts there is not
        /// used here.
        /// </summary>
        static public bool CheckForPendingInstall()
        {
            int[] pids = new int[0];
            return DalteviaSettings.CheckforPendingInstall(ref pids);
        }
    }
}
