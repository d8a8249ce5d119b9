/*
 * A modal list picker built in code. The private constructor lays out a label, a list and OK and
 * Cancel buttons on a fixed 320 by 240 dialog, and the static Show runs the dialog and turns its
 * result into an index. The first item starts selected, double-clicking accepts, and Enter and
 * Escape map to OK and Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Tools.Excel
{
	/// <summary>
	/// A message box that asks the user to choose one item from a list.
	/// </summary>
	public class MessageBoxSelect : Form
	{
		private Label lblText;
		private ListBox lstItems;
		private Button btnOK;
		private Button btnCancel;

		private MessageBoxSelect(string text, string caption, Icon icon, string[] items)
		{
			this.Text = caption;
			if (icon != null)
			{
				this.Icon = icon;
			}
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.ClientSize = new Size(320, 240);

			lblText = new Label();
			lblText.Text = text;
			lblText.SetBounds(12, 9, 296, 32);

			lstItems = new ListBox();
			lstItems.SetBounds(12, 44, 296, 150);
			lstItems.Items.AddRange(items);
			if (items.Length > 0)
			{
				lstItems.SelectedIndex = 0;
			}
			// A double-click with nothing selected leaves the dialog open.
			lstItems.DoubleClick += delegate { if (lstItems.SelectedIndex != -1) this.DialogResult = DialogResult.OK; };

			btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(152, 204, 75, 25);

			btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(233, 204, 75, 25);

			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.Controls.AddRange(new Control[] { lblText, lstItems, btnOK, btnCancel });
		}

		/// <summary>
		/// Shows the list and returns the index of the chosen item, or -1 when the user cancels.
		/// </summary>
		public static int Show(string text, string caption, Icon icon, string[] items)
		{
			using (MessageBoxSelect box = new MessageBoxSelect(text, caption, icon, items))
			{
				if (box.ShowDialog() == DialogResult.OK)
				{
					// OK on an empty list returns -1, because no item can be selected.
					return box.lstItems.SelectedIndex;
				}
				return -1;
			}
		}
	}
}
