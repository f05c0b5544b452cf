/*
 * Dialog listing product updates. InitListView fills m_ProductInfo from DalteviaSettings, sorts it
 * by ascending Priority and copies the not-installed entries into a second list, and the data grid
 * shows one of the two lists depending on the show-updated toggle. Checking or unchecking a row's
 * box keeps the marked updates ordered by priority, Select All marks every not-installed product,
 * and Update hands the marked items of the shown list to DalteviaSettings.UpdateWorklist. An
 * optional product id switches the window, header, button and checkbox styles to a themed set, and
 * the file also holds the product id constants that the theme switches match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Product id constants matched by the ChangeTheme switches here and in ChangePasswordDlg.
    /// </summary>
    internal class Pids
    {
        public const int PID_SWTOR_MOUSE   = 42;
        public const int PID_SWTOR_WMOUSE  = 49;
        public const Int32 PID_SWTOR_KB    = 43;
        public const Int32 PID_SWTOR_HS    = 44;
        public const Int32 PID_NAGA        = 21;
    };

    /// <summary>
    /// Interaction logic for NotificationDialog.xaml
    /// </summary>
    public partial class NotificationDialog : Window
    {
        /// <summary>
        /// All update entries, sorted by ascending Priority once loaded.
        /// </summary>
        private List<ProductUpdates> m_ProductInfo = new List<ProductUpdates>();
        /// <summary>
        /// Entries of m_ProductInfo with Installed false, in the same order; the grid shows this
        /// list while the toggle is off.
        /// </summary>
        private List<ProductUpdates> m_ProductInfoNotInstalled = new List<ProductUpdates>();

        /// <summary>
        /// False by default, so the grid starts with only not-installed products.
        /// </summary>
        private bool ShowUpdatedDevices
        {
            get
            {
                return m_bShowUpdatedDevices;
            }
            set
            {
                if (value != m_bShowUpdatedDevices)
                {
                    m_bShowUpdatedDevices = value;
                }
            }
        }
        /// <summary>
        /// The list the grid binds to: every entry when the toggle is on, otherwise only
        /// not-installed ones.
        /// </summary>
        public List<ProductUpdates> ProductInfo
        {
            get
            {
                if (ShowUpdatedDevices)
                {
                    return m_ProductInfo;
                }
                else
                {
                    return m_ProductInfoNotInstalled;
                }
            }
        }
        private bool m_bShowUpdatedDevices = false;
        /// <summary>
        /// Styles drawn on the custom toggle for its on and off states; ChangeTheme may replace
        /// them.
        /// </summary>
        private Style m_stChecked;
        private Style m_stUnChecked;

        public NotificationDialog()
        {
            InitializeComponent();

            m_stChecked = (Style)FindResource("RzSelectedCheckbox");
            m_stUnChecked = (Style)FindResource("RzUnselectedCheckbox");
            chkShowUpdatedDevices.Style = m_stUnChecked;
            InitListView();

        }

        public NotificationDialog(int Pid = 0)
        {
            InitializeComponent();

            m_stChecked = (Style)FindResource("RzSelectedCheckbox");
            m_stUnChecked = (Style)FindResource("RzUnselectedCheckbox");

            // ChangeTheme runs before the toggle is styled below, so a themed unchecked style is
            // the one applied; a Pid of 0 keeps the defaults.
            if (Pid != 0)
            {
                ChangeTheme(Pid);
            }

            chkShowUpdatedDevices.Style = m_stUnChecked;

            InitListView();
        }

        #region UI Events Handling /////////////////////////////////////////////

        private void ChangeTheme(int Pid)
        {
            switch (Pid)
            {
                case Pids.PID_SWTOR_MOUSE:
                case Pids.PID_SWTOR_KB:
                case Pids.PID_SWTOR_HS:
                case Pids.PID_SWTOR_WMOUSE:
                    this.lblHeader.Style = (Style)this.FindResource("SwtorHeader");
                    this.Style = (Style)this.FindResource("SwtorNotificationWindow");
                    this.m_stChecked = (Style)this.FindResource("SwtorSelectedCheckbox");
                    this.m_stUnChecked = (Style)this.FindResource("SwtorUnselectedCheckbox");
                    this.lblShowUpdated.Style = (Style)this.FindResource("SwtorLabelLink");
                    this.btnSelectAll.Style = (Style)this.FindResource("SwtorButton");
                    this.btnUpdate.Style = (Style)this.FindResource("SwtorButton");
                    this.btnClose.Style = (Style)this.FindResource("SwtorButtonClose");
                    break;
                default:
                    // Any other id keeps the default checkbox styles, the same ones the
                    // constructor loaded.
                    this.m_stChecked = (Style)FindResource("RzSelectedCheckbox");
                    this.m_stUnChecked = (Style)FindResource("RzUnselectedCheckbox");
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #endregion /////////////////////////////////////////////////////////////
        #region Show Updated Devices Control Event Handling ////////////////////

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void chkShowUpdatedDevices_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The toggle's look and the flag flip together, then the grid is rebound to the
            // matching list.
            if(!ShowUpdatedDevices)
            {
                chkShowUpdatedDevices.Style = m_stChecked;
                ShowUpdatedDevices = true;
            }
            else
            {
                chkShowUpdatedDevices.Style = m_stUnChecked;
                ShowUpdatedDevices = false;
            }
            RefreshListView();
        }

        private void lblShowUpdated_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the label beside the toggle acts the same as clicking the toggle.
            chkShowUpdatedDevices_MouseLeftButtonDown(sender, e);
        }


        private void RefreshListView()
        {
            // Assigning the other list rebinds the grid; the toggle handler relies on this to
            // switch views.
            dgProductInfo.ItemsSource = ProductInfo;
        }

        private void InitListView()
        {
            // GetUpdateInfo fills the list through ref; sorting before the copy keeps both lists
            // in ascending Priority order, though List.Sort is not stable, so entries with equal
            // priority may come out in any order.
            DalteviaSettings.GetUpdateInfo(ref m_ProductInfo);
            m_ProductInfo.Sort(ComparePriority);
            m_ProductInfo.ForEach(info => {
                if (!info.Installed)
                {
                    m_ProductInfoNotInstalled.Add(info);
                }
            });

            RefreshListView();
        }

        #endregion Show Updated Devices Handling

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        private void DataGridTextColumn_Opened(object sender, RoutedEventArgs e)
        {

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            bool checkAll = true;

            // Marks every not-installed entry for update and leaves installed ones as they are.
            m_ProductInfo.ForEach(info =>
            {
                if(!info.Installed)
                {
                    info.DoUpdate = checkAll;

                }
            });
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Only entries of the list currently shown are collected; if none are marked, the
            // worklist is untouched and the dialog closes without a true result.
            List<ProductUpdates> updateItems = ProductInfo.FindAll(info => info.DoUpdate == true);
            if (updateItems != null && updateItems.Count > 0)
            {
                DalteviaSettings.UpdateWorklist(updateItems);
                DialogResult = true;
            }

            this.Close();
        }


        /// <summary>
        /// Walks up the visual tree from the clicked element to its DataGridRow and returns the
        /// row's bound item as ProductUpdates, or null when the item is null or of another type.
        /// </summary>
        private ProductUpdates GetCheckedItem(System.Windows.DependencyObject dep)
        {
            ProductUpdates retVal = null;
            while ((dep != null) && !(dep is System.Windows.Controls.DataGridRow))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            System.Windows.Controls.DataGridRow item = dep as System.Windows.Controls.DataGridRow;
            if (item.Item != null)
            {
                retVal = item.Item as ProductUpdates;
            }
            return retVal;
        }

        /// <summary>
        /// Keeps marked updates ordered by priority: checking an item marks every not-installed
        /// product with a lower Priority value, and unchecking one clears every product with a
        /// higher value. Example: with priorities 1, 2 and 3, checking 3 marks 1 and 2, and later
        /// unchecking 1 clears 2 and 3.
        /// </summary>
        private void HandleCheckedEvents(System.Windows.RoutedEventArgs e, bool isChecked)
        {
            List<ProductUpdates> tempList = new List<ProductUpdates>(m_ProductInfoNotInstalled);
            ProductUpdates currItem = GetCheckedItem((System.Windows.DependencyObject)e.OriginalSource);

            // Rows with no bound item or an empty product name are ignored.
            if (currItem == null || currItem.ProductName.Equals(string.Empty))
            {
                return;
            }

            //Get the actual item, since data is binded to m_ProductInfoNotInstalled
            if (m_ProductInfoNotInstalled.Count(info => currItem.ProductName.Equals(info.ProductName)) == 0)
            {
                return;
            }

            if (isChecked)
            {
                var lowerPriorityProducts =
                        from p in tempList
                        where p.Priority < currItem.Priority
                        where !p.DoUpdate
                        select p;

                foreach (ProductUpdates product in lowerPriorityProducts)
                {
                    product.DoUpdate = true;
                }
            }
            else
            {
                var higherPriorityProducts =
                        from p in tempList
                        where p.Priority > currItem.Priority
                        where p.DoUpdate
                        select p;

                foreach (ProductUpdates product in higherPriorityProducts)
                {
                    product.DoUpdate = false;
                }
            }
            // The event is marked handled only when the item was processed; the early returns
            // leave it unhandled.
            e.Handled = true;
        }

        private void chkUpdate_Checked(object sender, RoutedEventArgs e)
        {
            HandleCheckedEvents(e, true);
        }

        private void chkUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            HandleCheckedEvents(e, false);
        }

        /// <summary>
        /// Orders by Priority ascending, the order Sort uses in InitListView.
        /// </summary>
        private int ComparePriority(ProductUpdates first, ProductUpdates second)
        {
            return first.Priority.CompareTo(second.Priority);
        }

        private void chkUpdate_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Marks the binding's target-updated event handled so it goes no further up the tree.
            if (!e.Handled)
            {
                e.Handled = true;
            }
        }
    }
}
