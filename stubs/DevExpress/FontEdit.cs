// Stand-in for DevExpress.XtraEditors.FontEdit: an editable combo box listing the installed font
// families; EditValue is the font name.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class FontEdit : ComboBox
    {
        public FontEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDown;
            foreach (FontFamily family in FontFamily.Families)
                Items.Add(family.Name);
        }

        public RepositoryItemFontEdit Properties { get; } = new RepositoryItemFontEdit();

        /// <summary>The font name; setting it selects the matching family, listing a name this machine
        /// lacks (e.g. "Arial" without Windows fonts) as a family first, so the selection changes as on
        /// a machine that has it.</summary>
        public object EditValue
        {
            get { return Text; }
            set
            {
                string name = value == null ? "" : value.ToString();
                int index = FindStringExact(name);
                if (index < 0 && name != "") index = Items.Add(name);
                if (index >= 0) SelectedIndex = index;
                else Text = name;
            }
        }
    }
}
