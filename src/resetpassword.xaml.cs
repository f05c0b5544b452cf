/*
 * WPF code-behind for a window whose two button handlers each end by closing the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Interaction logic for ResetPassword.xaml
    /// </summary>
    public partial class ResetPassword : Window
    {
        public ResetPassword()
        {
            // Loads the window's XAML markup, which must happen before any element declared there
            // is used.
            InitializeComponent();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Not yet implemented.");
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
