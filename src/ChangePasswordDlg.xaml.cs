/*
 * Dialog that lets the current user change their password. btnOk_Click first runs ValidateAll,
 * which checks the three password boxes locally. It then passes them to the stored current user's
 * ChangePassword, and either saves the new password to the saved credentials and closes, or maps
 * each returned error code to a resource string and marks the affected boxes. Error display goes
 * through SetError and ClearError, which share m_ErrorMessage: a caller sets that field first and
 * SetError copies it into the given label. The normal and error box styles are kept in fields so
 * ChangeTheme can swap in themed ones that later error marking then uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Ixtelin.Daltevia.Settings.Properties;
using Ixtelin.Daltevia.Common;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Interaction logic for ChangePasswordDlg.xaml
    /// </summary>
    public partial class ChangePasswordDlg : Window
    {
        /// <summary>
        /// Style for password boxes that pass their checks; ClearError applies it, and ChangeTheme
        /// may replace it.
        /// </summary>
        private Style m_PBoxStyleNormal;
        /// <summary>
        /// Style SetError applies to boxes that fail a check; ChangeTheme may replace it.
        /// </summary>
        private Style m_PBoxStyleError;
        /// <summary>
        /// Message SetError shows in its label; set it before each SetError call, since ClearError
        /// resets it to empty.
        /// </summary>
        private string m_ErrorMessage = string.Empty;
        #region Constructors ///////////////////////////////////////////////////

        /// <summary>
        /// Constructor
        /// </summary>
        public ChangePasswordDlg()
        {
            // This constructor leaves both box style fields unset; only the Pid constructor below
            // fills them.
            InitializeComponent();
        }

        public ChangePasswordDlg(int Pid)
        {
            InitializeComponent();
            // The implicit PasswordBox style, keyed by its type, becomes the normal style; both
            // lookups happen before ChangeTheme so a theme can override them.
            m_PBoxStyleNormal = (Style)this.FindResource(typeof(PasswordBox));
            m_PBoxStyleError = (Style)this.FindResource("RzPBoxError");

            // A Pid of 0 keeps the default look.
            if (Pid != 0)
            {
                ChangeTheme(Pid);
            }
        }

        #endregion

        #region UI events -> Theme /////////////////////////////////////////////

        /// <summary>
        /// Any other value leaves the default styles.
        /// </summary>
        private void ChangeTheme(int Pid)
        {
            switch (Pid)
            {
                // These four product ids share one themed look; any other id falls through and
                // changes nothing.
                case Pids.PID_SWTOR_MOUSE:
                case Pids.PID_SWTOR_KB:
                case Pids.PID_SWTOR_HS:
                case Pids.PID_SWTOR_WMOUSE:
                    this.Style = (Style)this.FindResource("SwtorWindow");
                    this.lblHeader.Style = (Style)this.FindResource("SwtorHeader");
                    Style swtorSubHeader = (Style)this.FindResource("SwtorSubHeader");
                    this.lblOldPassword.Style = swtorSubHeader;
                    this.lblNewPassword.Style = swtorSubHeader;
                    this.lblConfirmPassword.Style = swtorSubHeader;
                    Style swtorError = (Style)this.FindResource("SwtorLabelError");
                    this.lblError.Style = swtorError;
                    this.lblPasswordError.Style = swtorError;
                    Style swtorButton = (Style)this.FindResource("SwtorButton");
                    this.btnCancel.Style = swtorButton;
                    this.btnOk.Style = swtorButton;
                    this.btnClose.Style = (Style)this.FindResource("SwtorButtonClose");
                    Style swtorPasswordBox = (Style)this.FindResource("SwtorPasswordBox");
                    this.txtOldPassword.Style = swtorPasswordBox;
                    this.txtNewPassword.Style = swtorPasswordBox;
                    this.txtConfirmPassword.Style = swtorPasswordBox;
                    // Replacing the two style fields makes later SetError and ClearError calls use
                    // the themed box styles instead of the defaults.
                    m_PBoxStyleNormal = swtorPasswordBox;
                    m_PBoxStyleError = (Style)this.FindResource("SwtorPBoxError");
                    break;
            }
        }

        #endregion

        #region UI events -> OK and Cancel Button //////////////////////////////

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Focus starts on the old box; ValidateAll may then move it to the first box that
            // fails.
            txtOldPassword.Focus();
            if (!ValidateAll())
            {
                return;
            }

            // Reached only once all three boxes pass the local length and match checks.
            Storage.IxtelinUser user = Singleton<Storage.MainStorage>.Instance.CurrentUser;
            Storage.ChangePasswordResponse response = user.ChangePassword(txtOldPassword.Password, txtNewPassword.Password, txtConfirmPassword.Password);

            if(response.Status == Storage.ChangePasswordStatus.Success)
            {
                // If no credentials were saved yet, new ones are built from the user's e-mail
                // address and the new password; either way the stored password is set to the new
                // one and saved before the dialog closes.
                Storage.SavedCredentials Credentials = Storage.SavedCredentials.LoadCredentials();
                if (Credentials == null)
                {
                    Credentials = new Storage.SavedCredentials(user.EMailAddress, txtNewPassword.Password, false);
                }

                Credentials.Password = txtNewPassword.Password;
                Credentials.SaveCredentials();


                Close();
            }
            else
            {
                // The codes are joined with commas and split again, so each code is handled in
                // turn; an empty code list yields one empty code. Example: codes 4111 and 12 look
                // up COPError_4111 then COPError_12, the first marking the new and confirm boxes
                // and the second the old box.
                string errors = string.Join(",", response.ErrorCodes.ToArray());

                foreach (string err in errors.Split(','))
                {
                    string errCode = string.Format("COPError_{0}", err);

                    // ResourceManager.GetString returns null for an unknown key, so a missing text
                    // falls back to COPErrorNotRecognized formatted with the raw code.
                    string errString = Properties.Resources.ResourceManager.GetString(errCode);

                    if (string.IsNullOrEmpty(errString))
                    {
                        string errCodeNotFound = Properties.Resources.ResourceManager.GetString("COPErrorNotRecognized");
                        errString = string.Format(errCodeNotFound, err);
                    }
                    errString = errString.ToUpper();

                    // Each code overwrites the message, so when several codes hit the same label
                    // only the last one's text stays visible, and focus ends on the box of the
                    // last code.
                    m_ErrorMessage = errString;

                    switch (err)
                    {
                        //Password = 4111
                        case "4111":
                            SetError(new List<Control>() { txtNewPassword, txtConfirmPassword }, lblPasswordError);
                            txtNewPassword.Focus();
                            break;
                        default:
                            // Every code other than 4111 is shown against the old password box.
                            SetError(new List<Control>() { txtOldPassword }, lblError);
                            txtOldPassword.Focus();
                            break;
                    }
                }
            }
        }

        #endregion
         
        #region Input Events Handling //////////////////////////////////////////

        /// <summary>
        /// Runs all three checks every time so each box gets its normal or error style, but moves
        /// focus only to the first failing box in the order old, new, confirm. Example: a valid old
        /// password, a 5-character new one and a mismatched confirm box put focus on the new box
        /// and return false.
        /// </summary>
        private bool ValidateAll()
        {
            bool isValidOldPassword = false;
            bool isValidNewPassword = false;
            bool isValidConfirmPassword = false;

            // Both labels and all boxes are reset first so marks from an earlier attempt or a
            // server error don't linger.
            ClearError(new List<Control>() { txtOldPassword }, lblError);
            ClearError(new List<Control>() { txtNewPassword, txtConfirmPassword }, lblPasswordError);


            isValidOldPassword = IsValidOldPassword();
            if (!isValidOldPassword)
            {
                txtOldPassword.Focus();
            }

            isValidNewPassword = IsValidNewPassword(txtNewPassword, "NEW PASSWORD");
            if ((isValidOldPassword) && (!isValidNewPassword))
            {
                txtNewPassword.Focus();
            }

            // The confirm call also compares the confirm box with the new box.
            isValidConfirmPassword = IsValidNewPassword(txtConfirmPassword, "CONFIRM PASSWORD", true);
            if ((isValidOldPassword) && (isValidNewPassword) && (!isValidConfirmPassword))
            {
                txtConfirmPassword.Focus();
            }

            return (isValidOldPassword) && (isValidNewPassword) && (isValidConfirmPassword);
        }

        /// <summary>
        /// Shows m_ErrorMessage in the label and applies the error style to each listed control;
        /// the returned value is always true.
        /// </summary>
        private bool SetError(List<Control> currentControl, Label labelError)
        {
            labelError.Content = m_ErrorMessage;
            labelError.Visibility = Visibility.Visible;
            foreach (Control ctrl in currentControl)
            {
                ctrl.Style = m_PBoxStyleError;
            }

            return true;
        }

        /// <summary>
        /// Empties m_ErrorMessage, hides the label while keeping its layout space, and restores the
        /// normal style on each listed control.
        /// </summary>
        private bool ClearError(List<Control> currentControl, Label labelError)
        {
            m_ErrorMessage = "";

            labelError.Content = m_ErrorMessage;
            labelError.Visibility = Visibility.Hidden;
            foreach (Control ctrl in currentControl)
            {
                ctrl.Style = m_PBoxStyleNormal;
            }

            return true;
        }

        private void txtOldPassword_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtNewPassword_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtConfirmPassword_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// An empty box and one shorter than 8 characters get the same error; 8 or more characters
        /// pass, and nothing else is checked here.
        /// </summary>
        private bool IsValidOldPassword()
        {
            bool isValid = false;
            // The message is set before the checks; on success ClearError empties it again.
            m_ErrorMessage = (string)this.FindResource("ERROR_INVALID_PASSWORD_ONLY");

            if (txtOldPassword.Password.Length == 0)
            {
                SetError(new List<Control>() { txtOldPassword }, lblError);
            }
            else if (txtOldPassword.Password.Length < 8)
            {
                SetError(new List<Control>() { txtOldPassword }, lblError);
            }
            else
            {
                ClearError(new List<Control>() { txtOldPassword }, lblError);
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Each box needs at least 8 characters. With checkMatch, the new and confirm boxes must
        /// also hold the same characters, compared ordinally.
        /// </summary>
        private bool IsValidNewPassword(PasswordBox currentPBox, string message, bool checkMatch = false)
        {
            bool isValid = false;

            if (currentPBox.Password.Length == 0)
            {
                m_ErrorMessage = (string)this.FindResource("ERROR_INVALID_PASSWORD_ONLY");
                SetError(new List<Control>() { currentPBox }, lblPasswordError);
            }
            else if (currentPBox.Password.Length < 8)
            {
                m_ErrorMessage = (string)this.FindResource("ERROR_INVALID_PASSWORD_ONLY");
                SetError(new List<Control>() { currentPBox }, lblPasswordError);
            }
            //Extra check. Only done when checkMatch = true
            else if (checkMatch)
            {
                // Reached for the confirm box once it has 8 or more characters; if the new box is
                // shorter, the method returns false without setting a message, leaving the error
                // from the new-box call in place.
                if ((txtNewPassword.Password.Length >= 8) && (txtConfirmPassword.Password.Length >= 8))
                {
                    if(txtConfirmPassword.Password != txtNewPassword.Password)
                    {
                        m_ErrorMessage = (string)this.FindResource("ERROR_INVALID_PASSWORD_NOTMATCH");
                        SetError(new List<Control>() { txtConfirmPassword, txtNewPassword }, lblPasswordError);
                    }
                    else
                    {
                        ClearError(new List<Control>() { txtConfirmPassword, txtNewPassword }, lblPasswordError);
                        isValid = true;
                    }
                }
            }
            else
            {
                // The new-box call without a match check clears the error style on both new and
                // confirm boxes and hides the password label; the later confirm call marks them
                // again if needed.
                ClearError(new List<Control>() { txtConfirmPassword, txtNewPassword }, lblPasswordError);
                isValid = true;
            }

            return isValid;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the old password box when the window opens.
            txtOldPassword.Focus();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the user drag the window by pressing anywhere on it; WPF allows DragMove only
            // while the left button is down, which this handler guarantees.
            this.DragMove();
        }

        #endregion //////////////////////////////////////////////////////
    }
}
