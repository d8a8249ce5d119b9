// Stand-in for DevExpress.XtraEditors.SimpleButton: a standard WinForms button.
namespace DevExpress.XtraEditors
{
    public class SimpleButton : System.Windows.Forms.Button
    {
    }
}
