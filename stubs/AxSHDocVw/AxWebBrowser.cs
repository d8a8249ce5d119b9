// Stand-in for the AxSHDocVw.AxWebBrowser ActiveX wrapper (the web browser of the forms' help
// pane): a plain control that takes Navigate and shows the address it was sent to.
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALLETIA.AxSHDocVw
{
    public class AxWebBrowser : Control, ISupportInitialize
    {
        readonly TextBox address = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, WordWrap = true, BorderStyle = BorderStyle.None };

        public AxWebBrowser()
        {
            Controls.Add(address);
        }

        /// <summary>The saved ActiveX state from the form's resources; kept, nothing reads it.</summary>
        public AxHost.State OcxState { get; set; }

        /// <summary>The address of the last Navigate call.</summary>
        public string LocationURL { get; private set; } = "";

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            LocationURL = URL ?? "";
            address.Text = LocationURL;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
