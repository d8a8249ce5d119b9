using System;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI.QueryManager
{
    /// <summary>
    /// Wraps a window handle (the ArcMap main window) so that it can own a dialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr m_hwnd;

        public WindowWrapper(IntPtr handle)
        {
            m_hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return m_hwnd; }
        }
    }
}
