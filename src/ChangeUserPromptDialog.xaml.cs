/*
 * A confirmation window for switching user. OK sets IsContinue to true, purges the saved
 * credentials, shows the settings-sync loading dialog and then closes. Cancel and the close button
 * set IsContinue to false and close. Callers read IsContinue after the window has closed. The
 * constructor that takes a product id swaps in the Swtor styles for the RAMBLER products.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Storage;
using Microsoft.Win32;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Interaction logic for ChangeUserPromptDialog.xaml
    /// </summary>
    public partial class ChangeUserPromptDialog : Window
    {
        /// <summary>
        /// Stays false unless OK is clicked.
        /// </summary>
        public bool IsContinue = false;

        public ChangeUserPromptDialog()
        {
            InitializeComponent();
        }

        public ChangeUserPromptDialog(int Pid)
        {
            InitializeComponent();

            // Upper-cases whatever header text the XAML supplies.
            lblHeader.Content = lblHeader.Content.ToString().ToUpper();

            // DALTEVIA, and any product not listed in ChangeTheme, keep the default look.
            if (Pid != (int)ProductID.DALTEVIA )
                ChangeTheme(Pid);
        }

        private void ChangeTheme(int Pid)
        {
            // Only the four RAMBLER ids are restyled. FindResource throws if any of the Swtor keys
            // is missing from the reachable resources.
            switch (Pid)
            {
                case (int)ProductID.RAMBLER_ORANGE:
                case (int)ProductID.RAMBLER_BLACK:
                case (int)ProductID.RAMBLER_WHITE:
                case (int)ProductID.RAMBLER_WOW:
                    this.Style = (Style)this.FindResource("SwtorWindow");
                    lblHeader.Style = (Style)this.FindResource("SwtorHeader");
                    txtInfo.Style = (Style)this.FindResource("SwtorTextBlock");
                    btnCancel.Style = (Style)this.FindResource("SwtorButton");
                    btnOk.Style = (Style)this.FindResource("SwtorButton");
                    btnClose.Style = (Style)this.FindResource("SwtorButtonClose");
                    break;

                default:
                    break;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.IsContinue = false;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.IsContinue = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {        
            this.IsContinue = true;

            // Credentials are purged before the sync loading dialog opens, and this window closes
            // only after that call returns.
            SavedCredentials.PurgeCredentials();
            Dialogs.ShowLoadingDialog(LoadingState.SYNC_SETTINGS);
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left mouse button is down, which this handler's event
            // guarantees.
            DragMove();
        }
    }
}
