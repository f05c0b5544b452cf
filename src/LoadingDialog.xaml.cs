/*
 * A status window whose label text is looked up from resources according to the LoadingState, and
 * whose closing shuts down the dispatcher it runs on.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Interaction logic for LoadingDialog.xaml
    /// </summary>
    public partial class LoadingDialog : Window
    {
        const string LABEL_VERIFY_ACCOUNT = "LABEL_VERIFY_ACCOUNT";
        const string LABEL_SYNC_SETTINGS = "LABEL_SYNC_SETTINGS";

        public LoadingDialog()
        {
            InitializeComponent();
        }

        public LoadingDialog(LoadingState state)
        {
            InitializeComponent();

            // Any other state leaves the label with the text set in XAML.
            switch (state)
            {
                case LoadingState.VERIFY_ACCOUNT:
                    lblStatus.Content = (string)FindResource(LABEL_VERIFY_ACCOUNT);
                    break;
                case LoadingState.SYNC_SETTINGS:
                    lblStatus.Content = (string)FindResource(LABEL_SYNC_SETTINGS);
                    break;
            }               
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void myWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // InvokeShutdown ends the message loop of this window's dispatcher, so closing the
            // window also stops everything else running on that dispatcher.
            this.Dispatcher.InvokeShutdown();
        }
    }
}
