using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Ixtelin.Daltevia.Settings;

namespace DalteviaHost
{
    /// <summary>
    /// Example host: signs in at start, offers the update notification, and lets the user change
    /// the password or the user from the main window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            Window mainWindow = new Window { Title = "Daltevia", Width = 300, SizeToContent = SizeToContent.Height };
            Dialogs.RegisterDalteviaMsgHandle(new WindowInteropHelper(mainWindow).EnsureHandle());

            if (!Dialogs.IxtelinLogin())
            {
                return;
            }
            if (Dialogs.CheckForPendingUpdates() || Dialogs.CheckForPendingInstall())
            {
                Dialogs.ShowNotificationDialog(0);
            }

            Button btnChangePassword = new Button { Content = "CHANGE PASSWORD", Margin = new Thickness(10) };
            btnChangePassword.Click += (sender, e) => Dialogs.ChangePassword(0);
            Button btnChangeUser = new Button { Content = "CHANGE USER", Margin = new Thickness(10) };
            btnChangeUser.Click += (sender, e) => ChangeUser(mainWindow);

            StackPanel panel = new StackPanel();
            panel.Children.Add(btnChangePassword);
            panel.Children.Add(btnChangeUser);
            mainWindow.Content = panel;
            app.Run(mainWindow);
        }

        /// <summary>
        /// The prompt shows the loading dialog and purges the saved credentials; the host signs
        /// out, hides the loading dialog and asks for a new sign-in. Without one the host closes.
        /// </summary>
        private static void ChangeUser(Window mainWindow)
        {
            if (!Dialogs.ConfirmLogOut(0))
            {
                return;
            }
            Dialogs.Logout();
            Dialogs.HideLoadingDialog();
            if (!Dialogs.IxtelinLogin(true))
            {
                mainWindow.Close();
            }
        }
    }
}
