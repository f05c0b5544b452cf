/*
 * Collects an e-mail address, a password typed twice and a terms agreement, checks them locally,
 * then registers the account through DalteviaSettings.RegisterUser while a loading dialog runs on
 * another thread. The validators share m_ErrorMessage. Each writes its text before calling the
 * two-argument SetError, which shows that text in an error label and gives the affected boxes
 * their error styles. ClearError empties the text and restores the normal styles saved in the
 * constructor. After the window closes, the caller reads Status and, on success, CreatedAccount.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

using Ixtelin.Daltevia.Settings.Properties;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Navigation;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Interaction logic for DalteviaCreateAccountDialog.xaml
    /// </summary>
    public partial class DalteviaCreateAccountDialog : Window
    {
        /// <summary>
        /// Normal and error styles for text and password boxes, loaded once in the constructor so
        /// SetError and ClearError can swap between them.
        /// </summary>
        private Style m_TextStyleNormal;
        private Style m_TextStyleError;
        private Style m_PBoxStyleNormal;
        private Style m_PBoxStyleError;

        /// <summary>
        /// Text shown by the next two-argument SetError; each validator sets it first, and
        /// ClearError resets it to empty.
        /// </summary>
        private string m_ErrorMessage = string.Empty;

        /// <summary>
        /// Account creation result
        /// </summary>
        public AccountCreationStatus Status = AccountCreationStatus.FAIL;
        /// <summary>
        /// Filled only after a successful registration; otherwise it stays a blank AccountInfo
        /// unless a caller assigns CreatedAccount.
        /// </summary>
        private AccountInfo m_account = new AccountInfo();

        public AccountInfo CreatedAccount
        {
            set { m_account = value; }
            get { return m_account; }
        }

        public DalteviaCreateAccountDialog()
        {
            InitializeComponent();
            // FindResource keyed by a type returns that control's implicit default style, which
            // ClearError puts back; FindResource throws when a key is missing, so all four
            // resources must exist.
            m_TextStyleNormal = (Style)FindResource(typeof(TextBox));
            m_TextStyleError = (Style)FindResource("RzTextError");
            m_PBoxStyleNormal = (Style)FindResource(typeof(PasswordBox));
            m_PBoxStyleError = (Style)FindResource("RzPBoxError");

            // The agreement starts unticked, so the create button stays disabled until
            // chkAgreeTerms_MouseLeftButtonDown turns it on.
            chkAgreeTerms.Style = (Style)FindResource("RzUnselectedCheckbox");
            btnCreateAccount.IsEnabled = false;
        }

        #region Form Events

        private void btnCreateAccount_Click(object sender, RoutedEventArgs e)
        {
            string message;

            m_ErrorMessage = "";
            btnCreateAccount.Focus();

            // ValidateAll has already marked the bad fields and set focus, so a failure just
            // returns; m_Agree is read again from m_IsAgree on the next attempt.
            if (!ValidateAll())
            {
                // Shall not proceed due to errors in the form
                m_Agree = false;
                return;
            }

            // Save the Data
            Cursor = Cursors.Wait;
            // The loading dialog runs on its own thread, so this thread goes straight on to the
            // blocking RegisterUser call while it is shown.
            Dialogs.ShowLoadingDialog(LoadingState.VERIFY_ACCOUNT);
            message = "Success";
            string EmailID = txtUserName.Text;
            string passwd = txtPassword.Password;
            int status = 0;
            // RegisterUser fills status and message by reference; on failure, message is what
            // ProcessError splits into error codes.
            var result = DalteviaSettings.RegisterUser(EmailID, passwd, ref status, ref message);
            Cursor = Cursors.Arrow;
            Dialogs.HideLoadingDialog();
            // Brings this window forward again once the loading dialog is gone; activation also
            // raises Window_Activated, which focuses the user name box.
            Activate(); 
            if (result)
            {
                Status = AccountCreationStatus.SUCCESS;
                // The typed credentials are kept in CreatedAccount with SavePassword set, for the
                // caller to read after Close.
                m_account.UserName = EmailID;
                m_account.Password = passwd;
                m_account.SavePassword = true;
                Close();
                return;
            }
            else
            {
                ProcessError(message);
            }
        }

        /// <summary>
        /// Example: the message "4110,5000" gives the keys COPError_4110 and COPError_5000. Each
        /// code's text is written to lblError in turn, so only the last code's text stays visible,
        /// and txtUserName is marked and focused for every code. A code with a missing or empty
        /// resource entry uses the COPErrorNotRecognized format with the code filled in.
        /// </summary>
        private void ProcessError(string message)
        {
            string strErrorListItem;
            string strErrorListMsg;
            string strErrorListText;

            // The message may contain multiple error codes separated by comma  
            string[] strErrorMsg = message.Split(',');

            foreach (string s in strErrorMsg)
            {
                strErrorListItem = string.Format("COPError_{0}", s);

                // Get error message
                strErrorListMsg = Properties.Resources.ResourceManager.GetString(strErrorListItem);
                if (string.IsNullOrEmpty(strErrorListMsg))
                {
                    // Unrecognized error code
                    strErrorListText = Properties.Resources.ResourceManager.GetString("COPErrorNotRecognized");
                    strErrorListMsg = string.Format(strErrorListText, s);
                }
                // Upper-cased, like the agreement message in ValidateAll.
                strErrorListMsg = strErrorListMsg.ToUpper();

                // Display error list
                switch (s)
                {
                    case ("4110"): // Email already exist
                        SetError(new List<Control> { txtUserName }, lblError, strErrorListMsg);
                        txtUserName.Focus();
                        break;
                    default:
                        SetError(new List<Control> { txtUserName }, lblError, strErrorListMsg);
                        txtUserName.Focus();
                        break;
                }
            }

        }

        #endregion
 
        #region Form Validation

        private bool m_Agree = false;
        /// <summary>
        /// Runs every check even after one fails, so each bad field gets its error style, but moves
        /// focus only to the first failing field, in the order e-mail, password, confirmation.
        /// Returns true only when the e-mail, both passwords and the agreement all pass. Both
        /// labels are cleared first, so marks from an earlier attempt do not linger.
        /// </summary>
        private bool ValidateAll()
        {
            bool isSuccess = true;
            bool isValidPWD = true;
            bool isValidConfirmPWD = true;

            m_Agree = m_IsAgree;

            ClearError(new List<Control> { txtPassword, txtConfirmPassword }, lblPasswordError);

            ClearError(new List<Control> { txtUserName }, lblError);
            isSuccess = IsValidEmail();
            if (!isSuccess)
            {
                txtUserName.Focus();
            }

            // On success this check clears the marks on both password boxes, so it must run before
            // the confirmation check, which may set them again.
            isValidPWD = IsValidNewPassword(txtPassword, "PASSWORD", false);
            if (isSuccess && !isValidPWD)
            {
                txtPassword.Focus();
            }

            // With checkMatch the confirmation passes only if both passwords have at least 8
            // characters and are equal; if only the first password is too short, it returns false
            // without marking anything itself.
            isValidConfirmPWD = IsValidNewPassword(txtConfirmPassword, "CONFIRM PASSWORD", true);
            if (isSuccess)
            {
                if (isValidPWD && !isValidConfirmPWD)
                {
                    txtConfirmPassword.Focus();
                }
            }

            if (isSuccess)
            {
                if (isValidPWD)
                {
                    // The agreement is checked only after every field passes; its text is left in
                    // m_ErrorMessage and the result becomes false.
                    if (isValidConfirmPWD && !m_Agree)
                    {
                        // Message should display to agree to Terms
                        m_ErrorMessage = "Your agreement is required to create an account.".ToUpper();
                        isSuccess = false;
                    }
                }
            }

            if (isSuccess)
            {
                if (isValidPWD)
                {
                    return isValidConfirmPWD;
                }
            }
            return false;
        }

        private bool IsValidEmail()
        {
            String sEmail = txtUserName.Text;

            // Check for null length
            m_ErrorMessage = (string)FindResource("ERROR_INVALID_EMAIL_CREATE");
            // The same message, set just above, serves both the length failure and the format
            // failure, because the two-argument SetError reads it.
            if ((txtUserName.Text.Length == 0) || (txtUserName.Text.Length > 60))
            {
                SetError(new List<Control> { txtUserName }, lblError);
                return false;
            }

            // Check for email format
            String emailAccountRegularExpression = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                                @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                                @".)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";

            Regex reValidEmailAccount = new Regex(emailAccountRegularExpression);
            if (!reValidEmailAccount.IsMatch(sEmail))
            {
                SetError(new List<Control> { txtUserName }, lblError);
                return false;
            }
            m_ErrorMessage = string.Empty; // Do not display error on lbl Error. Error validation for server account
            ClearError(new List<Control> { txtUserName }, lblError);
            return true;
        }

        /// <summary>
        /// Boxes of 0 to 7 characters fail with ERROR_INVALID_PASSWORD_CREATE: "abc1234" (7) fails
        /// and "abc12345" (8) passes. Without checkMatch, a password that is long enough clears
        /// both boxes and succeeds. With checkMatch, it compares txtPassword with
        /// txtConfirmPassword whichever box was passed in, and on a mismatch marks both boxes with
        /// ERROR_INVALID_PASSWORD_NOTMATCH.
        /// </summary>
        private bool IsValidNewPassword(PasswordBox currentPBox, string message, bool checkMatch = false)
        {
            bool isSuccess = false;

            m_ErrorMessage = (string)FindResource("ERROR_INVALID_PASSWORD_CREATE");
            if (currentPBox.Password.Length == 0)
            {
                SetError(new List<Control> { currentPBox }, lblPasswordError);
            }
            else if (currentPBox.Password.Length < 8)
            {
                SetError(new List<Control> { currentPBox }, lblPasswordError);
            }
            else
            {
                if (checkMatch)
                {
                    // Both lengths are checked again because the box passed in may pass while the
                    // first password is still too short.
                    if (txtPassword.Password.Length >= 8 && txtConfirmPassword.Password.Length >= 8)
                    {
                        // An ordinal comparison, so the two must hold the very same characters.
                        if (txtConfirmPassword.Password != txtPassword.Password)
                        {
                            m_ErrorMessage = (string)FindResource("ERROR_INVALID_PASSWORD_NOTMATCH");
                            SetError(new List<Control> { txtConfirmPassword, txtPassword }, lblPasswordError);
                        }
                        else
                        {
                            ClearError(new List<Control> { txtConfirmPassword, txtPassword }, lblPasswordError);
                            isSuccess = true;
                        }
                    }
                }
                else
                {
                    ClearError(new List<Control> { txtConfirmPassword, txtPassword }, lblPasswordError);
                    isSuccess = true;
                }
            }
            return isSuccess;
        }
        #endregion

        /// <summary>
        /// Close, Cancel and a successful create each set their own Status before closing, so the
        /// caller can tell them apart.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Status = AccountCreationStatus.CLOSED;
            Close();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtUserName.Focus();
        }

        /// <summary>
        /// Agreement state, toggled only by chkAgreeTerms_MouseLeftButtonDown; ValidateAll copies
        /// it into m_Agree.
        /// </summary>
        private bool m_IsAgree = false;
        private void chkAgreeTerms_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Opens the address with the system's default handler; marking the event handled stops WPF
        /// from routing it further.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Open the hyperlink address
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Status = AccountCreationStatus.CANCELLED;
            Close();
        }
 
        #region Error Indication
        /// <summary>
        /// Shows the given text rather than m_ErrorMessage. Controls whose exact runtime type is
        /// TextBox get the text error style; any other control, including a TextBox subclass, gets
        /// the password box error style.
        /// </summary>
        bool SetError(List<Control> currentControl, TextBlock labelError, string errorText)
        {
            labelError.Text = errorText;
            labelError.Visibility = Visibility.Visible;
            foreach (Control control in currentControl)
            {
                if (control.GetType() == typeof(TextBox))
                {
                    control.Style = m_TextStyleError;
                }
                else
                {
                    control.Style = m_PBoxStyleError;
                }
            }
            return true;
        }
        /// <summary>
        /// Like the three-argument form but shows m_ErrorMessage, so callers must set it first.
        /// </summary>
        bool SetError(List<Control> currentControl, TextBlock labelError)
        {
            labelError.Text = m_ErrorMessage;
            labelError.Visibility = Visibility.Visible;
            foreach (Control control in currentControl)
            {
                if (control.GetType() == typeof(TextBox))
                {
                    control.Style = m_TextStyleError;
                }
                else
                {
                    control.Style = m_PBoxStyleError;
                }
            }
            return true;
        }        
        /// <summary>
        /// Also empties m_ErrorMessage, so anything marked after a clear needs its message set
        /// again; Hidden keeps the label's layout space.
        /// </summary>
        bool ClearError(List<Control> currentControl, TextBlock labelError)
        {
            m_ErrorMessage = string.Empty;
            labelError.Text = m_ErrorMessage;
            labelError.Visibility = Visibility.Hidden;
            foreach (Control control in currentControl)
            {
                if (control.GetType() == typeof(TextBox))
                {
                    control.Style = m_TextStyleNormal;
                }
                else
                {
                    control.Style = m_PBoxStyleNormal;
                }
            }
            return true;
        }
        #endregion

        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtConfirmPassword_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        #region Override Functions
        /// <summary>
        /// DragMove is valid only while the left button is down, which this handler guarantees.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion

        /// <summary>
        /// Each left press toggles the agreement, swaps the checkbox style and enables the create
        /// button only while the terms are agreed.
        /// </summary>
        private void chkAgreeTerms_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_IsAgree)
            {
                chkAgreeTerms.Style = (Style)FindResource("RzSelectedCheckbox");
                m_IsAgree = true;
            }
            else
            {
                chkAgreeTerms.Style = (Style)FindResource("RzUnselectedCheckbox");
                m_IsAgree = false;
            }
            btnCreateAccount.IsEnabled = m_IsAgree;
        }

        /// <summary>
        /// Runs on every activation, including the Activate call after registration, so focus
        /// returns to the user name box each time the window comes forward.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            txtUserName.Focus();
        }
    }
}
