using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Daltevia.Common
{
    /// <summary>
    /// One instance per T, made on first use.
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        private static readonly Lazy<T> m_Instance = new Lazy<T>(() => new T());

        public static T Instance
        {
            get { return m_Instance.Value; }
        }
    }

    public static class Interop
    {
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
    }

    /// <summary>
    /// Messages posted to the main window; WM_APP (0x8000) and up is free for the application.
    /// </summary>
    public enum ReadMessages
    {
        EMS_UPDATE_USERCOLOR = 0x8001
    }
}
