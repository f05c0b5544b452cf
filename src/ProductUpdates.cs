/*
 * Holds one product's update state for data binding. Only ProductName, HasUpdates and DoUpdate
 * raise PropertyChanged, and only when their value actually changes. Every other property is a
 * plain field or auto-property, so a binding will not refresh when those change.
 */
using System;
using Ixtelin.Storage;
using System.ComponentModel;

namespace Ixtelin.Daltevia.Settings
{
    public class ProductUpdates : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private String productName;
        private bool installed; 
        private bool doUpdate;

        public int Dependencies;

        public ProductUpdates()
        {
            ProductName = "";
            CurrentVersion = "";
            LatestVersion = "";
            ReleaseLog = "Not yet implemented";

            Installed = false;
            DoUpdate = false;
            Priority = 0;
            Dependencies = 0;
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave it null.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string ProductName
        {
            get { return productName; }
            set
            {
                // The guard skips the event when the value is unchanged; for example, DoUpdate =
                // false in the constructor raises nothing because the field is already false.
                if (value != productName)
                {
                    productName = value;
                    OnPropertyChanged("ProductName");
                }
            }
        }

        public string CurrentVersion { get; set; }
        public string LatestVersion { get; set; }
        public string ReleaseLog { get; set; }

        public bool Installed
        {
            get { return installed; }
            set { installed = value; }
        }

        /// <summary>
        /// Starts at 1 even though the constructor never sets it, and it is an int rather than a
        /// bool.
        /// </summary>
        private int hasUpdates = 1;
        public int HasUpdates
        {
            get
            {
                return hasUpdates;
            }
            set
            {
                if (value != hasUpdates)
                {
                    hasUpdates = value;
                    OnPropertyChanged("HasUpdates");
                }
            }
        }

        public bool DoUpdate
        {
            get { return doUpdate; }
            set
            {
                if (value != doUpdate)
                {
                    doUpdate = value;
                    OnPropertyChanged("DoUpdate");
                }
            }
        }
        public ulong Priority { get; set; }
        public UpdateStatus Status { get; set; }
    }
}
