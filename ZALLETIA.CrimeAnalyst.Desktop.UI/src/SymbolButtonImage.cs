/*
 * Paints a 40 x 22 bitmap for a symbol-picker button and sets it as the button's Image. The frame
 * is dotted when statusEnabled is true and solid grey otherwise. The symbol preview, divider and
 * arrow are drawn after it. ToColor turns an ArcObjects colour into a GDI+ colour for the preview.
 * The frmConfig and frmCAPointClusterRenderer helpers both delegate here, and the cluster renderer
 * always asks for the solid frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Display;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// Draws the face of a "select symbol" button: a 40 x 22 image laid out like the colour
    /// buttons (frame, 18 x 14 preview at (3,3), divider and down-arrow), with a preview of the
    /// symbol in its colour: a dot for a marker, a line for a line symbol, a box for a fill.
    /// </summary>
    internal static class SymbolButtonImage
    {
        public static void Update(Button button, ISymbol symbol, bool statusEnabled)
        {
            // A new bitmap is assigned on each call, so the image follows the current symbol.
            Bitmap bmp = new Bitmap(40, 22);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(button.BackColor);
                using (Brush black = new SolidBrush(Color.Black))
                {
                    if (statusEnabled)
                    {
                        // Dots are drawn on every other pixel: the top row at x = 2, 4 … 22 (11
                        // dots) and the bottom row at x = 1, 3 … 21. The opposite edges are offset
                        // by one pixel.
                        for (int x = 2; x < 24; x += 2)
                        {
                            g.FillRectangle(black, x, 1, 1, 1);
                            g.FillRectangle(black, x - 1, 18, 1, 1);
                        }
                        for (int y = 2; y < 20; y += 2)
                        {
                            g.FillRectangle(black, 1, y, 1, 1);
                            g.FillRectangle(black, 22, y - 1, 1, 1);
                        }
                    }
                    else
                    {
                        // The grey 20 x 16 block is hollowed out with the back colour, which
                        // leaves a one-pixel frame around the 18 x 14 preview.
                        g.FillRectangle(Brushes.DarkGray, 2, 2, 20, 16);
                        g.FillRectangle(new SolidBrush(button.BackColor), 3, 3, 18, 14);
                    }

                    if (symbol is IMarkerSymbol)
                    {
                        IMarkerSymbol marker = (IMarkerSymbol)symbol;
                        // The marker size is clamped to 3..12 pixels and centred on (12,10). Size
                        // 20 gives d = 12 at (6,4), and size 1 gives d = 3 at (11,9).
                        int d = Math.Max(3, Math.Min(12, (int)marker.Size));
                        using (Brush b = new SolidBrush(ToColor(marker.Color)))
                            g.FillEllipse(b, 12 - d / 2, 10 - d / 2, d, d);
                    }
                    else if (symbol is ILineSymbol)
                    {
                        ILineSymbol line = (ILineSymbol)symbol;
                        // The line width is clamped to 1..6 pixels. The line is drawn horizontally
                        // across the preview at y = 10.
                        using (Pen p = new Pen(ToColor(line.Color), (float)Math.Max(1, Math.Min(6, line.Width))))
                            g.DrawLine(p, 4, 10, 20, 10);
                    }
                    else if (symbol is IFillSymbol)
                    {
                        IFillSymbol fill = (IFillSymbol)symbol;
                        using (Brush b = new SolidBrush(ToColor(fill.Color)))
                            g.FillRectangle(b, 5, 5, 14, 10);
                        // The outline is drawn only when the fill has one, over the 14 x 10 fill
                        // box.
                        if (fill.Outline != null)
                            using (Pen p = new Pen(ToColor(fill.Outline.Color)))
                                g.DrawRectangle(p, 5, 5, 14, 10);
                    }

                    // A dark-grey column next to a white column forms the divider before the
                    // arrow.
                    g.FillRectangle(Brushes.DarkGray, 25, 2, 1, 16);
                    g.FillRectangle(Brushes.White, 26, 2, 1, 16);
                    // Rows 5, 3 and 1 pixels wide at y = 9..11 make a downward triangle centred on
                    // x = 32.
                    g.FillRectangle(black, 30, 9, 5, 1);
                    g.FillRectangle(black, 31, 10, 3, 1);
                    g.FillRectangle(black, 32, 11, 1, 1);
                }
            }
            button.Image = bmp;
        }

        private static Color ToColor(IColor colour)
        {
            // A missing or null colour becomes Transparent, so that part of the preview is not
            // visible.
            if (colour == null || colour.NullColor) return Color.Transparent;
            // RGB is read as a Win32 COLORREF, which stores red in the low byte.
            return ColorTranslator.FromWin32(colour.RGB);
        }
    }

    public partial class frmConfig
    {
        private void UpdateSelectSymbolButtonImage(Button button, ISymbol symbol, bool statusEnabled)
        {
            SymbolButtonImage.Update(button, symbol, statusEnabled);
        }
    }

    public partial class frmCAPointClusterRenderer
    {
        /// <summary>
        /// The cluster renderer always passes false, so it always gets the solid grey frame.
        /// </summary>
        private void UpdateSelectSymbolButtonImage(Button button, ISymbol symbol)
        {
            SymbolButtonImage.Update(button, symbol, false);
        }
    }
}
