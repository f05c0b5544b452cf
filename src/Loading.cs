using System;
using System.Windows;

using Ixtelin.Storage;
using Ixtelin.Daltevia.Common;
using System.Timers;
using System.Windows.Threading;

namespace Ixtelin.Daltevia.Settings
{
    public class Loading
    {
        static public LoadingDialog dlg;
        static public void Create()
        {
            dlg = new LoadingDialog();
        }

        /// <summary>
        /// Blocks the caller until the dialog closes. It does nothing unless Create has run first.
        /// </summary>
        static public void ShowMe()
        {
            if(dlg != null)
                dlg.ShowDialog();
        }

        /// <summary>
        /// The dialog is closed on its own thread, so this may be called from any thread.
        /// </summary>
        static public void HideMe()
        {
            if (dlg != null)
                dlg.Dispatcher.Invoke(new Action(dlg.Close));
            // Forces a collection after closing, even when dlg is null.
            System.GC.Collect();
        }
    }
}
