/*
 * Drives the login window: it checks the typed e-mail and password, then calls
 * DalteviaSettings.LogMeIn while a loading dialog is shown. On success it saves the credentials,
 * sets DialogResult and closes. On failure it purges saved credentials and maps each returned
 * error code to a resource message. The validators, SetError and ClearError share m_ErrorMessage
 * and the four style fields, so a field's error look and the one error label always change
 * together. The remember-me flag lives in m_IsRememberInfo, and the checkbox only shows it by
 * switching styles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Text.RegularExpressions;
using Ixtelin.Storage;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Interaction logic for DalteviaLoginDialog.xaml
    /// </summary>
    public partial class DalteviaLoginDialog : System.Windows.Window
    {
        public DalteviaLoginDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prefills the fields from saved values; remember-me starts on only when both username and
        /// password are non-empty, and the normal and error styles later swapped by SetError and
        /// ClearError are looked up here.
        /// </summary>
        public DalteviaLoginDialog(string username, string password)
        {
            InitializeComponent();
            txtUserName.Text = username;
            txtPassword.Password = password;
            m_IsRememberInfo = !String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password);
            if (m_IsRememberInfo)
            {
                chkRememberMe.Style = (Style)FindResource("RzSelectedCheckbox");
            }
            else
            {
                chkRememberMe.Style = (Style)FindResource("RzUnselectedCheckbox");
            }
            m_TextStyleNormal = (Style)FindResource(typeof(TextBox));
            m_TextStyleError = (Style)FindResource("RzTextError");
            m_PBoxStyleNormal = (Style)FindResource(typeof(PasswordBox));
            m_PBoxStyleError = (Style)FindResource("RzPBoxError");
        }

        /// <summary>
        /// Styles swapped in by SetError and ClearError: TextBox styles for the username field,
        /// PasswordBox styles for the password field.
        /// </summary>
        private Style m_TextStyleNormal;
        private Style m_TextStyleError;
        private Style m_PBoxStyleNormal;
        private Style m_PBoxStyleError;
        /// <summary>
        /// Message shown by the two-argument SetError; IsValidEmail and IsValidPassword set it just
        /// before calling that overload.
        /// </summary>
        private String m_ErrorMessage = String.Empty;
        private bool m_IsRememberInfo;

        // Login button
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string username = txtUserName.Text;
            string password = txtPassword.Password;
            // Moves keyboard focus to the button before validating; a failing validator then moves
            // focus back to the field at fault.
            btnOK.Focus();
            if (!ValidateAll())
            {
                return;
            }

            string strErrCode = String.Empty;
            // LogMeIn runs synchronously on this thread, so the wait cursor and loading dialog
            // stay up until it returns.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            Dialogs.ShowLoadingDialog(LoadingState.VERIFY_ACCOUNT);
            bool bLoginStatus = Ixtelin.Daltevia.Settings.DalteviaSettings.LogMeIn(username, password, ref strErrCode);
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            Dialogs.HideLoadingDialog();
            if (bLoginStatus)
            {
                // Saved credentials of the same user name and password only take the new
                // RememberMe flag; otherwise the typed values are saved.
                SavedCredentials Credentials = SavedCredentials.LoadCredentials(); 
                if (Credentials == null || Credentials.UserName != username || Credentials.GetPassword() != password)
                {
                    Credentials = new SavedCredentials(username, password, m_IsRememberInfo);
                }                
                else
                {
                    Credentials.RememberMe = m_IsRememberInfo;
                }
                Credentials.SaveCredentials();
                // Setting DialogResult throws when the window was not opened with ShowDialog; the
                // empty catch lets Close still run in that case.
                try
                {
                    DialogResult = true;
                }
                catch { }
                Close();
            }
            else
            {
                // strErrCode holds the comma-joined error codes, or the plain response message
                // when there were none, so each piece is looked up as "COPError_" plus the piece,
                // falling back to the formatted "COPErrorNotRecognized" text.
                SavedCredentials.PurgeCredentials();
                string[] aErrCodes = strErrCode.Split(',');
                foreach (string strError in aErrCodes)
                {
                    string RsKey = string.Format("COPError_{0}", strError);
                    String strErrMsg = global::Ixtelin.Daltevia.Settings.Properties.Resources.ResourceManager.GetString(RsKey);
                    if (string.IsNullOrEmpty(strErrMsg))
                    {
                        String strErrMsgNF = global::Ixtelin.Daltevia.Settings.Properties.Resources.ResourceManager.GetString("COPErrorNotRecognized");
                        strErrMsg = String.Format(strErrMsgNF, strError);
                    }

                    strErrMsg = strErrMsg.ToUpper();

                    // Each pass overwrites the label, so the last code's message is what stays;
                    // error styles are never cleared in the loop. For "3801,5000" both fields turn
                    // red from 3801 and the label ends with the 5000 message.
                    switch (strError)
                    {
                        case "3801":
                        case "4004":
                        case "4401":
                            SetError(new List<Control> { txtUserName, txtPassword }, lblError, strErrMsg);
                            txtUserName.Focus();
                            break;

                        default:
                            SetError(new List<Control> { txtUserName }, lblError, strErrMsg);
                            txtUserName.Focus();
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Both checks always run; IsValidPassword runs last, so its message replaces the e-mail
        /// message on the label when both fail. Focus goes to the username field when the e-mail
        /// fails, and to the password only when the e-mail passes.
        /// </summary>
        private bool ValidateAll()
        {
            bool bValidEmail = false;
            bool bValidPassword = false;

            bValidEmail = IsValidEmail();
            if (!bValidEmail)
            {
                txtUserName.Focus();
            }

            bValidPassword = IsValidPassword();
            if (bValidEmail && !bValidPassword)
            {
                txtPassword.Focus();
            }

            if (bValidEmail)
            {
                return bValidPassword;
            }
            else
            {
                return false;
            }
        }

        // Create account button
        private void btnCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            // Bring up create account dialog
            Hide();
            DalteviaCreateAccountDialog eCreateAct = new DalteviaCreateAccountDialog();
            eCreateAct.ShowDialog();            
            switch (eCreateAct.Status)
            {                 
                case AccountCreationStatus.SUCCESS:
                    {
                        txtInfo.Visibility = System.Windows.Visibility.Visible;
                        txtUserName.Text = eCreateAct.CreatedAccount.UserName;
                        txtPassword.Password = eCreateAct.CreatedAccount.Password;
                        m_IsRememberInfo = eCreateAct.CreatedAccount.SavePassword;
                        if (m_IsRememberInfo)
                        {
                            chkRememberMe.Style = (Style)FindResource("RzSelectedCheckbox");
                        }
                        else
                        {
                            chkRememberMe.Style = (Style)FindResource("RzUnselectedCheckbox");
                        }
                        ClearError(new List<Control> { txtUserName, txtPassword }, lblError);
                        ShowDialog();
                        Activate();
                    }
                     break;                 
                case AccountCreationStatus.CANCELLED:
                {
                    ClearError(new List<Control> { txtUserName, txtPassword }, lblError);
                    ShowDialog();
                    Activate();
                }
                    break;                 
                case AccountCreationStatus.FAIL:
                case AccountCreationStatus.CLOSED:
                default:
                    Close();
                    break;
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // Hyperlink reset password
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the reset-password URL taken from the resource URL_RESETPASSWORD; marking the
            // event handled stops the hyperlink's own navigation.
            Process.Start(new ProcessStartInfo((String)FindResource("URL_RESETPASSWORD")));
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			txtUserName.Focus();
		}

        private bool IsValidEmail()
        {
            String szEmail = txtUserName.Text;
            // The message is set before either check so that both failure paths show it through
            // the two-argument SetError.
            m_ErrorMessage = (String)FindResource("ERROR_INVALID_EMAIL");
            if (szEmail.Length == 0)
            {
                SetError(new List<Control> { txtUserName}, lblError);
                return false;
            }

            // The local part takes letters, digits, underscore, hyphen and dot. It is followed by
            // either a bracketed three-number prefix or one or more dot-ended labels, then two or
            // more letters or one to three digits, and an optional closing bracket.
            String patternEmail = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";
            Regex rgx = new Regex(patternEmail);
            if (!rgx.IsMatch(szEmail))
            {
                SetError(new List<Control> { txtUserName }, lblError);
                return false;

            }
            ClearError(new List<Control> { txtUserName }, lblError);
            return true;            
        }

        /// <summary>
        /// Empty or shorter than 8 characters fails. At 8 or more the e-mail is checked again
        /// before clearing, so a valid password does not hide an e-mail error still shown on the
        /// shared label; bValid is true either way.
        /// </summary>
        private bool IsValidPassword()
        {
            bool bValid = false;
            m_ErrorMessage = (String)FindResource("ERROR_INVALID_PASSWORD");

            if (txtPassword.Password.Length == 0)
            {
                SetError(new List<Control> { txtPassword }, lblError);
            }
            else if (txtPassword.Password.Length < 8)
            {
                SetError(new List<Control> { txtPassword }, lblError);
            }

            else
            {
                if (IsValidEmail())
                {
                    ClearError(new List<Control> { txtPassword }, lblError);
                }
                bValid = true;
            }
            return bValid;
        }

        /// <summary>
        /// Shows the given message and gives each control its error style; only an exact TextBox
        /// gets the text style, and every other control gets the PasswordBox style.
        /// </summary>
        bool SetError(List<Control> currentControl, Label labelError, String errorMessage)
        {
            labelError.Content = errorMessage;
            labelError.Visibility = System.Windows.Visibility.Visible;
            foreach (Control ctrl in currentControl)
            {
                if (ctrl.GetType() == typeof(TextBox))
                {
                    ctrl.Style = m_TextStyleError;
                }
                else
                {
                    ctrl.Style = m_PBoxStyleError;
                }
            }
            return true;
        }

        /// <summary>
        /// Same as the overload above, but shows m_ErrorMessage as set by the last validator.
        /// </summary>
        bool SetError(List<Control> currentControl, Label labelError)
        {            
            labelError.Content = m_ErrorMessage;
            labelError.Visibility = System.Windows.Visibility.Visible;
            foreach (Control ctrl in currentControl)
            {
                if (ctrl.GetType() == typeof(TextBox))
                {
                    ctrl.Style = m_TextStyleError;
                }
                else
                {
                    ctrl.Style = m_PBoxStyleError;
                }
            }
            return true;
        }

        /// <summary>
        /// Also empties m_ErrorMessage. Hidden keeps the label's layout space, so the form does not
        /// shift when errors come and go.
        /// </summary>
        bool ClearError(List<Control> currentControl, Label labelError)
        {
            m_ErrorMessage = "";
            labelError.Content = m_ErrorMessage;
            labelError.Visibility = System.Windows.Visibility.Hidden;
            foreach (Control ctrl in currentControl)
            {
                if (ctrl.GetType() == typeof(TextBox))
                {
                    ctrl.Style = m_TextStyleNormal;
                }
                else
                {
                    ctrl.Style = m_PBoxStyleNormal;
                }
            }
            return true;            
        }

		private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Lets the window be dragged by any left-button press that reaches it.
		/// </summary>
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

        /// <summary>
        /// Toggles the remember-me flag; the checkbox state is shown only by swapping between the
        /// selected and unselected styles.
        /// </summary>
        private void chkRememberMe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_IsRememberInfo)
            {
                chkRememberMe.Style = (Style)FindResource("RzSelectedCheckbox");
                m_IsRememberInfo = true;
            }
            else
            {
                chkRememberMe.Style = (Style)FindResource("RzUnselectedCheckbox");
                m_IsRememberInfo = false;
            }
        }
        /// <summary>
        /// Clicking the label beside the checkbox toggles it the same way.
        /// </summary>
        private void lblSaveInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chkRememberMe_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Runs on every activation, including when the window is shown again after the
        /// create-account dialog.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            txtUserName.Focus();
        }
    }
}
