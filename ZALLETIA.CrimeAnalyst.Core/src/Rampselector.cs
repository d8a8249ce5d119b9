/*
 * A combo box that lists the colour ramps of the ArcMap style gallery by name and paints each
 * entry as a strip of 50 colour bands, plus a small struct that holds an X/Y extent. Setting
 * Application stores the ArcMap application and fills Items from the gallery's "Color Ramps"
 * class. Every time an entry is drawn, or GetColorRamp is called, the ramp is looked up again by
 * name through that stored application, so Application must be set first. The control's width is
 * held at 176 pixels and its style is forced to a non-editable drop-down list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;

namespace ZALLETIA.CrimeAnalyst.Core
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RampSelector : ComboBox
    {
        private IApplication m_app;
        private ToolTip toolTip;
        private System.ComponentModel.IContainer components;
      
        /// <summary>
        /// The handler is attached and DrawMode is set to OwnerDrawFixed, so each entry is painted
        /// by RampSelector_DrawItem instead of as plain text.
        /// </summary>
        public RampSelector()
        {
            InitializeComponent();
            DrawItem += new DrawItemEventHandler(RampSelector_DrawItem);
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownWidth = 221;
        }

        /// <summary>
        /// Write-only. Items is not cleared before filling, so setting the property a second time
        /// appends every ramp name again.
        /// </summary>
        public IApplication Application
        {
            set
            {
                m_app = value;
                PopulateColorRampCombo();
            }
        }

        /// <summary>
        /// components owns the tool tip, so disposing the container also releases it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region CODE

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // RampSelector
            // 
            this.ResumeLayout(false);

        }

        private void RampSelector_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The index is -1 when there is no item to paint, for example when the list is empty.
            if (e.Index == -1)
            {
                return; // No item to draw
            }

            Rectangle rectBounds;
            SolidBrush solidBrush;
            Brush sbrushBorder;
            IColorRamp pColorRamp = null;
            try
            {
                // The strip is inset one pixel on each side of the item bounds.
                rectBounds = new Rectangle(e.Bounds.X + 1, e.Bounds.Y + 1, e.Bounds.Width - 2, e.Bounds.Height - 2);
                // Integer division: an item 200 px wide gives a 198 px strip and bands 3 px wide,
                // so the 50 bands cover 150 px and the rest keeps the window colour. A strip under
                // 50 px gives zero-width bands.
                int _nW = rectBounds.Width/50; // Width of each entry
                Rectangle[] _drawAreas = new Rectangle[50];
                for (int _i = 0; _i < 50; _i++)
                {
                    _drawAreas[_i] = rectBounds;
                    _drawAreas[_i].Width = _nW;
                    // Each band is placed one band-width further right, starting one pixel past
                    // the strip's left edge.
                    _drawAreas[_i].X = _drawAreas[_i].X + 1 + (_i*_nW);
                }

                // Draw background
                e.DrawBackground();

                // Fill the background
                e.Graphics.FillRectangle(SystemBrushes.Window, rectBounds);
                // The ramp is not cached. It is looked up by the item's name in the document's
                // style gallery on each draw.
                pColorRamp = RampSelector.GetColorRampFromStyleGallery(Items[e.Index].ToString(), ref m_app);

                // Fifty colours match the fifty band rectangles, so colour i fills _drawAreas[i].
                pColorRamp.Size = 50;
                bool ok;
                pColorRamp.CreateRamp(out ok);

                // Draw the entries
                for (int i = 0; i < 50; i++)
                {
                    // The ArcObjects RGB integer is read as a Win32 colour value to build the .NET
                    // brush colour.
                    solidBrush = new SolidBrush(ColorTranslator.FromWin32(pColorRamp.get_Color(i).RGB));
                    e.Graphics.FillRectangle(solidBrush, _drawAreas[i]);
                    _drawAreas[i].Inflate(1, -2); // Make thinner
                    solidBrush.Dispose();
                }

                // Draw the border
                sbrushBorder = Brushes.Black;
                // Only the highlighted entry gets the dotted black outline.
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    Pen drawPen = new Pen(sbrushBorder);
                    drawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    e.Graphics.DrawRectangle(drawPen, rectBounds);
                    drawPen.Dispose();
                }
            }
            finally
            {
                // This runs in finally, so the tool tip still shows the highlighted entry's name
                // even if painting throws.
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    toolTip.SetToolTip(this, Items[e.Index].ToString());
                }
                pColorRamp = null;
            }
        }

        /// <summary>
        /// Walks the "Color Ramps" items of the document's style gallery and adds each name, in
        /// gallery order, as a combo item.
        /// </summary>
        private void PopulateColorRampCombo()
        {
            // Get the color ramp style gallery collection.
            IMxDocument pMxDoc = null;
            IStyleGallery pStyleGallery = null;
            IEnumStyleGalleryItem pEnumStyleGalleryItem = null;
            IStyleGalleryItem pStyleGalleryItem = null;
            try
            {
                pMxDoc = (IMxDocument)m_app.Document;
                pStyleGallery = pMxDoc.StyleGallery;
                IStyleGalleryStorage pSGS = (IStyleGalleryStorage)pStyleGallery; // Dummy Code For Help
                // The empty category and the empty third argument ask for every color ramp item in
                // the gallery.
                pEnumStyleGalleryItem = pStyleGallery.get_Items(@"Color Ramps", "", "");
                pEnumStyleGalleryItem.Reset();
                pStyleGalleryItem = pEnumStyleGalleryItem.Next();

                while (pStyleGalleryItem != null)
                {
                    // Ramps in the "Default Schemes" category are left out of the list.
                    if (pStyleGalleryItem.Category != @"Default Schemes")
                    {
                        Items.Add(pStyleGalleryItem.Name);
                    }
                    pStyleGalleryItem = pEnumStyleGalleryItem.Next();
                }
            }
            finally
            {
                pMxDoc = null;
                pStyleGallery = null;
                pEnumStyleGalleryItem = null;
                pStyleGalleryItem = null;
            }
        }

        /// <summary>
        /// Needs a selection: with SelectedIndex at -1 the Items indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IColorRamp GetColorRamp()
        {
            return GetColorRampFromStyleGallery(Items[this.SelectedIndex].ToString(), ref m_app);
        }

        public string GetColorRampAsString()
        {
            return Items[this.SelectedIndex].ToString();
        }

        /// <summary>
        /// With the DropDownList style, setting Text selects the item whose text matches the name.
        /// </summary>
        public void SetColorRamp(string colorRampName)
        {
            this.Text = colorRampName;
        }
        #endregion CODE

        /// <summary>
        /// Scans the document's color ramps in order and returns the first whose name matches
        /// symbolName case-insensitively (both are upper-cased), or null if none match. app is
        /// passed by ref but never reassigned.
        /// </summary>
        public static IColorRamp GetColorRampFromStyleGallery(string symbolName, ref IApplication app)
        {
            IMxDocument pMxDoc = null;
            IStyleGallery pStyleGallery = null;
            IEnumStyleGalleryItem pEnumStyleGalleryItem = null;
            IStyleGalleryItem pStyleGalleryItem = null;
            try
            {
                pMxDoc = (IMxDocument)app.Document;
                pStyleGallery = pMxDoc.StyleGallery;
                IStyleGalleryStorage pSGS = (IStyleGalleryStorage)pStyleGallery; // Dummy Code For Help

                pEnumStyleGalleryItem = pStyleGallery.get_Items(@"Color Ramps", "", "");
                pEnumStyleGalleryItem.Reset();
                pStyleGalleryItem = pEnumStyleGalleryItem.Next();

                while (pStyleGalleryItem != null)
                {
                    if (pStyleGalleryItem.Name.ToUpper() == symbolName.ToUpper())
                    {
                        return (IColorRamp)pStyleGalleryItem.Item;
                    }

                    pStyleGalleryItem = pEnumStyleGalleryItem.Next();
                }

                return null;
            }
            finally
            {
                pMxDoc = null;
                pStyleGallery = null;
                pEnumStyleGalleryItem = null;
                pStyleGalleryItem = null;
            }
        }

        /// <summary>
        /// Does the same name search as the overload above, but on a newly created
        /// StyleGalleryClass, so it needs no application or open document.
        /// </summary>
        public static IColorRamp GetColorRampFromStyleGallery(string symbolName)
        {
            IStyleGallery pStyleGallery = null;
            IEnumStyleGalleryItem pEnumStyleGalleryItem = null;
            IStyleGalleryItem pStyleGalleryItem = null;
            try
            {
                pStyleGallery = new StyleGalleryClass();
                IStyleGalleryStorage pSGS = (IStyleGalleryStorage)pStyleGallery; // Dummy Code For Help

                pEnumStyleGalleryItem = pStyleGallery.get_Items(@"Color Ramps", "", "");
                pEnumStyleGalleryItem.Reset();
                pStyleGalleryItem = pEnumStyleGalleryItem.Next();

                while (pStyleGalleryItem != null)
                {
                    if (pStyleGalleryItem.Name.ToUpper() == symbolName.ToUpper())
                    {
                        return (IColorRamp)pStyleGalleryItem.Item;
                    }

                    pStyleGalleryItem = pEnumStyleGalleryItem.Next();
                }

                return null;
            }
            finally
            {
                pStyleGallery = null;
                pEnumStyleGalleryItem = null;
                pStyleGalleryItem = null;
            }
        }

        /// <summary>
        /// Any resize snaps the width back to 176 while the height stays as set.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // 176;   <-- hard code width to maintain smaller than normal size controls for T10 task pane
            this.Width = 176;
        }

        /// <summary>
        /// Whatever style is assigned, the control ends up as DropDownList, so users can only pick
        /// a listed ramp, never type one.
        /// </summary>
        protected override void OnDropDownStyleChanged(EventArgs e)
        {
            // Call base class
            base.OnDropDownStyleChanged(e);

            // If component not created with combo box style list then force it
            DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// The default width of 176 matches the width that OnSizeChanged enforces, so a new control
        /// starts at the size it is held to.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(176, base.DefaultSize.Height);
            }
        }
    }

    /// <summary>
    /// This struct is used to hold the Application Domain for a a record layer
    /// This is the Min and Max X and Y for the interested Area.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct XYDomain
    {
        private double m_xMin;
        private double m_xMax;
        private double m_yMin;
        private double m_yMax;

        public double XMin
        {
            get
            {
                return m_xMin;
            }
            set
            {
                m_xMin = value;
            }
        }

        public double XMax
        {
            get
            {
                return m_xMax;
            }
            set
            {
                m_xMax = value;
            }
        }

        public double YMin
        {
            get
            {
                return m_yMin;
            }
            set
            {
                m_yMin = value;
            }
        }

        public double YMax
        {
            get
            {
                return m_yMax;
            }
            set
            {
                m_yMax = value;
            }
        }

        /// <summary>
        /// The arguments come in the order xMin, xMax, yMin, yMax, not as two corner points.
        /// Nothing checks that each minimum is at or below its maximum.
        /// </summary>
        public XYDomain(double xMin, double xMax, double yMin, double yMax)
        {
            m_xMin = xMin;
            m_xMax = xMax;
            m_yMin = yMin;
            m_yMax = yMax;
        }
    }
}
