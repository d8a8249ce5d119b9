namespace ZALLETIA.Products.Platform.Forms
{
    using System.Windows.Forms;

    /// <summary>
    /// A Panel that paints double buffered, so a canvas redrawn often does not flicker.
    /// </summary>
    public class DoubleBufferedCanvasPanel : Panel
    {
        public DoubleBufferedCanvasPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }
    }
}
