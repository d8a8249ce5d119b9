namespace ZALLETIA.Products.Platform.Forms
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Custom Form Border for the SideHelpForm.
	/// </summary>
	internal class SideHelpFormBorderControl : FormBorderControl
	{
		/// <summary>
		/// Height of the Form Header.
		/// </summary>
		private const int HeaderHeight = 36;
		/// <summary>
		/// With of the Form Border.
		/// </summary>
		private const int BorderWidth = 6;
		/// <summary>
		/// Double the width of the border width.
		/// </summary>
		private const int BorderWidthDouble = 12;

		/// <summary>
		/// The bounds of the control Titlebar, this is the area used to start to move the window.
		/// </summary>
		private RectangleF m_TitleBounds = Rectangle.Empty;
		/// <summary>
		/// The bounds of the control titlebar, this is the area the window can be dragged back into to dock it 
		/// back to it's default position.
		/// </summary>
		private Rectangle m_DragDockRectangle = Rectangle.Empty;

		/// <summary>
		/// Calculates the rectangle of the children controls contained within the FormBorderControl derived control.
		/// </summary>
		/// <returns>A Rectangle representing the area of the child controls above the border of the control.</returns>
		protected override Rectangle CalculateContentsRectangle()
		{
			// 42 is HeaderHeight plus BorderWidth (36 + 6), so the contents sit below the header
			// and above the bottom border. For a 300 by 400 control this gives (6, 36, 288, 358).
			Rectangle returnRectangle = new Rectangle(BorderWidth, HeaderHeight, Width - BorderWidthDouble, Height - 42);
			return returnRectangle;
		}

		/// <summary>
		/// Draw the border of the control.
		/// </summary>
		/// <param name="graphics">The Graphics object to draw the border onto.</param>
		protected override void DrawBorder(Graphics graphics)
		{
			// A new path is built on every paint from the current ClientRectangle, so the outline
			// follows resizes without any caching.
			graphics.DrawPath(SystemPens.ControlDarkDark, CreateBorderPath(ClientRectangle));
			if (!string.IsNullOrEmpty(Text))
			{
				// The title always uses 12 point bold in the control's font family, whatever the
				// control's Font size.
				using (Font titleFont = new Font(Font.FontFamily, 12f, FontStyle.Bold))
				{
					// The text is clipped to TitleBounds, which is cached and can be out of date after
					// a resize.
					graphics.DrawString(Text, titleFont, SystemBrushes.ControlText, TitleBounds);
				}
			}
		}

		/// <summary>
		/// Creates the Region for the Control borders clipping path.
		/// </summary>
		/// <param name="boundingRectangle">The bounding rectangle for the region.</param>
		/// <returns>The region to use as the control's clipping.</returns>
		public override Region CreateControlRegion(Rectangle boundingRectangle)
		{
			Region returnRegion = null;

			// path the control will follow for its clipping outline
			GraphicsPath path = new GraphicsPath();
			// The outline steps in a few pixels at each corner, about 5 pixels deep, to give the
			// window a rounded clip without anti-aliasing; the segments are listed clockwise from
			// the top left.
			path.AddLine(boundingRectangle.Left + 1, boundingRectangle.Top + 3, boundingRectangle.Left + 1, boundingRectangle.Top + 5);
			path.AddLine(boundingRectangle.Left + 1, boundingRectangle.Top + 1, boundingRectangle.Left + 1, boundingRectangle.Top + 3);
			path.AddLine(boundingRectangle.Left + 3, boundingRectangle.Top + 1, boundingRectangle.Left + 5, boundingRectangle.Top + 1);
			path.AddLine(boundingRectangle.Left + 5, boundingRectangle.Top, boundingRectangle.Right - 5, boundingRectangle.Top);
			path.AddLine(boundingRectangle.Right - 5, boundingRectangle.Top + 1, boundingRectangle.Right - 3, boundingRectangle.Top + 1);
			path.AddLine(boundingRectangle.Right - 3, boundingRectangle.Top + 1, boundingRectangle.Right - 1, boundingRectangle.Top + 3);
			path.AddLine(boundingRectangle.Right - 1, boundingRectangle.Top + 3, boundingRectangle.Right - 1, boundingRectangle.Top + 5);
			path.AddLine(boundingRectangle.Right, boundingRectangle.Top + 5, boundingRectangle.Right, boundingRectangle.Bottom - 5);
			path.AddLine(boundingRectangle.Right - 1, boundingRectangle.Bottom - 5, boundingRectangle.Right - 1, boundingRectangle.Bottom - 4);
			path.AddLine(boundingRectangle.Right - 1, boundingRectangle.Bottom - 4, boundingRectangle.Right - 4, boundingRectangle.Bottom - 1);
			path.AddLine(boundingRectangle.Right - 4, boundingRectangle.Bottom - 1, boundingRectangle.Right - 5, boundingRectangle.Bottom - 1);
			path.AddLine(boundingRectangle.Right - 5, boundingRectangle.Bottom, boundingRectangle.Left + 6, boundingRectangle.Bottom);
			path.AddLine(boundingRectangle.Left + 5, boundingRectangle.Bottom - 1, boundingRectangle.Left + 4, boundingRectangle.Bottom - 1);
			path.AddLine(boundingRectangle.Left + 4, boundingRectangle.Bottom - 1, boundingRectangle.Left + 1, boundingRectangle.Bottom - 4);
			path.AddLine(boundingRectangle.Left + 1, boundingRectangle.Bottom - 4, boundingRectangle.Left + 1, boundingRectangle.Bottom - 5);
			path.AddLine(boundingRectangle.Left, boundingRectangle.Bottom - 6, boundingRectangle.Left, boundingRectangle.Top + 5);
			// CloseFigure joins the last left-edge point back to the first, so the left side needs
			// no explicit closing segment.
			path.CloseFigure();

			returnRegion = new Region(path);

			return returnRegion;
		}

		/// <summary>
		/// The bounds of the control Title bar. This is the default area that can be used to drag the window around.
		/// </summary>
		protected RectangleF TitleBounds
		{
			get
			{
				// RectangleF.Empty serves as the "not computed" marker, so the bounds are computed
				// once and reused until ClearTitleBounds is called.
				if (m_TitleBounds == RectangleF.Empty)
				{
					// A 5-pixel inset with a 30-pixel height; for a width of 300 this gives (5, 5,
					// 290, 30), all inside the 36-pixel header.
					m_TitleBounds = new RectangleF(5, 5, Width - 10, 30);
				}
				return m_TitleBounds;
			}
		}

		/// <summary>
		/// Clears the TitleBarsBounds. So when TitleBounds next retrieved, they are recalculated.
		/// <remarks>Should be used if the control is resized.</remarks>
		/// </summary>
		protected void ClearTitleBounds()
		{
			m_TitleBounds = RectangleF.Empty;
		}

		/// <summary>
		/// Creates a path representing the border of the SideHelpForm.
		/// </summary>
		/// <param name="boundingRectangle">The bounding rectangle for the Form.</param>
		/// <returns>A GraphicsPath representing the border of the control.</returns>
		private static GraphicsPath CreateBorderPath(Rectangle boundingRectangle)
		{
			GraphicsPath returnPath = new GraphicsPath();
			const int CornerDepth = 14;

			// Each arc is drawn in a 14 by 14 box. The right and bottom boxes are pulled in by an
			// extra pixel so the pen stays inside ClientRectangle, whose Right and Bottom are one
			// past the last visible pixel.
			returnPath.AddArc(new Rectangle(boundingRectangle.Location, new Size(CornerDepth, CornerDepth)), 180, 90);
			returnPath.AddArc(new Rectangle(boundingRectangle.Right - CornerDepth - 1, boundingRectangle.Top, CornerDepth, CornerDepth), 270, 90);
			returnPath.AddArc(new Rectangle(boundingRectangle.Right - CornerDepth - 1, boundingRectangle.Bottom - CornerDepth - 1, CornerDepth, CornerDepth), 0, 90);
			returnPath.AddArc(new Rectangle(boundingRectangle.Left, boundingRectangle.Bottom - CornerDepth - 1, CornerDepth, CornerDepth), 90, 90);
			// CloseAllFigures adds the straight edges between the four corner arcs.
			returnPath.CloseAllFigures();

			return returnPath;
		}
	}
}
