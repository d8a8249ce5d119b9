using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;

namespace ZALLETIA.Products.Platform.Forms
{
    public class WizardPageListDesigner : System.Windows.Forms.Design.ControlDesigner
    {
        public WizardPageListDesigner()
        { }

        // HitTest to hide the locks in the corners
        protected override bool GetHitTest(Point point)
        {
            //handle clicks in the contained control as tests
            Rectangle r = new Rectangle(5, 5, this.Control.Width - 10, this.Control.Height - 10);
            // The point arrives in screen coordinates. Only the inner area, inset by 5 pixels,
            // counts as a hit. A 100x50 control hits from x 5 to 94 and y 5 to 44.
            return r.Contains(this.Control.PointToClient(point));
        }
    }
}
