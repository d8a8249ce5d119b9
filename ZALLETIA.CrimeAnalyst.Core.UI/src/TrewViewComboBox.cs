/*
 * A combo box whose drop-down list is replaced by a TreeView shown in a ToolStripDropDown. WndProc
 * catches the reflected CBN_DROPDOWN notification before the native list opens. ShowDropDown then
 * sizes the tree and shows it below the box. Selecting a node by mouse or keyboard writes the
 * node's full path into Text and closes the popup.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{    
    public class TrewViewComboBox : ComboBox
    {
        private const int WM_USER = 0x0400;
        /// <summary>
        /// 0x0400 + 0x1C00 = 0x2000. WinForms sends WM_COMMAND notifications back to the child
        /// control at this offset, so the reflected message is 0x2111.
        /// </summary>
        private const int WM_REFLECT = WM_USER + 0x1C00;
        private const int WM_COMMAND = 0x0111;
        private const int CBN_DROPDOWN = 7;
        public TrewViewComboBox()
        {
            TreeView treeView = new TreeView();
            treeView.BorderStyle = BorderStyle.None;
            treeViewHost = new ToolStripControlHost(treeView);
            dropDown = new ToolStripDropDown();
            dropDown.Items.Add(treeViewHost);
            ((TreeView)treeViewHost.Control).HotTracking = true;
            ((TreeView)treeViewHost.Control).AfterSelect += new TreeViewEventHandler(MyTreeViewCombo_AfterSelect);
            ((TreeView)treeViewHost.Control).NodeMouseClick +=new TreeNodeMouseClickEventHandler(TrewViewComboBox_NodeMouseClick);
        }

        private void TrewViewComboBox_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clicking the node that is already selected raises no AfterSelect, so the popup is closed
        /// here instead.
        /// </summary>
        private void TrewViewComboBox_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.IsSelected)
            dropDown.Hide();
        }
        
        protected void MyTreeViewCombo_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            // Unknown is the action reported for a selection made in code, so only a user
            // selection changes Text and closes the popup.
            if (e.Action != TreeViewAction.Unknown)
            {
                this.Text = e.Node.FullPath;
                dropDown.Hide();
            }
        }
        
        public TreeView TreeView
        {
            get { return treeViewHost.Control as TreeView; }
        }
        
        ToolStripControlHost treeViewHost;
        ToolStripDropDown dropDown;

        private void ShowDropDown()
        {
            if (dropDown != null)
            {
                // The tree takes the combo box's DropDownWidth and DropDownHeight, so those
                // properties size the popup.
                treeViewHost.Control.Width = this.DropDownWidth;
                treeViewHost.Control.Height = this.DropDownHeight;
                dropDown.Show(this, 0, this.Height);
                ((TreeView)treeViewHost.Control).Focus();
            }
        }

        /// <summary>
        /// Returns the high 16 bits. For example, 0x00070003 gives 7, which is how the notification
        /// code is read out of WParam.
        /// </summary>
        public static int HIWORD(int n)
        {
            return (n >> 16) & 0xffff;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_REFLECT + WM_COMMAND && HIWORD((int)m.WParam) == CBN_DROPDOWN)
            {
                ShowDropDown();
                // Returning without calling base.WndProc keeps the native drop-down list from
                // opening.
                return;
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dropDown != null)
                {
                    dropDown.Dispose();
                    // Nulling the field makes any later ShowDropDown call do nothing.
                    dropDown = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
}   
