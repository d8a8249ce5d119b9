/*
 * Paints a custom window frame over a form and moves that form when it is dragged with the left
 * button. Each background paint builds a clipping region from the client area when none exists,
 * with the contents rectangle cut out; DrawBorder then stacks the inner border, header gradient,
 * logo, caption, highlights, outer border and divider in that order. Size changes drop the region
 * and the cached contents rectangle so both are rebuilt for the new size. The logo and its
 * transparency key are static and shared by every instance. Each colour setter draws its layer at
 * once and then forces a full repaint.
 */
namespace ZALLETIA.Products.Platform.Forms
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// FormBorderControlDesigner hands design-time mouse events to the control only inside a small
	/// square near the top-left corner.
	/// </summary>
	[Designer(typeof(FormBorderControlDesigner))]
	internal class FormBorderControl : Control
	{
		/// <summary>
		/// CreateControlRegion uses this as the inset of the stepped top-right corner, 5 pixels in
		/// from the right edge and down from the top.
		/// </summary>
		internal const int MinimumRoundedRectangleSize = 5;
		/// <summary>
		/// Size of the arc box for the region's top-left corner. CreateControlRegion also uses it
		/// as the threshold below which it returns a plain rectangle. With 4 added, it is the arc
		/// size of the outer border.
		/// </summary>
		internal const int RoundedCornerSize = 10;
		/// <summary>
		/// Height of the header strip and the top edge of the contents rectangle; the divider lines
		/// sit on its last two rows.
		/// </summary>
		private const int HeaderHeight = 46;
		/// <summary>
		/// Thickness of the side and bottom frame around the contents, and the pen width of the
		/// inner border.
		/// </summary>
		private const int BorderWidth = 3;
		private const int BorderWidthDouble = BorderWidth * 2;
		/// <summary>
		/// Static, so setting the key through any instance changes it for all; it is applied when
		/// the logo bitmap is made transparent.
		/// </summary>
		static private Color m_HeaderLogoTransparencyKey = Color.Magenta;

		#region Fields
		/// <summary>
		/// Shared caption font, used both to measure and to draw the header text.
		/// </summary>
		internal static readonly Font HeaderFont = new Font("Arial", 14, FontStyle.Bold);
		/// <summary>
		/// Logo shared by all instances, loaded on first use, with the transparency key already
		/// applied.
		/// </summary>
		static private Image headerImage = null;
		/// <summary>
		/// Clone of the logo taken before MakeTransparent, so a new key can be applied to the
		/// original pixels.
		/// </summary>
		static private Image headerImageCopy = null;
		#endregion

		#region Constructor
		public FormBorderControl()
		{
			InitializeComponent();
			// Double buffering composites the layered drawing off-screen before it is shown.
			DoubleBuffered = true;
		}
		#endregion

		#region CalculatedProperties

		public Size ContentsSize
		{
			get 
			{ 
				return ContentsRectangle.Size;	
			}
		}

 
		/// <summary>
		/// Computed on the first read after the cache is cleared; OnSizeChanged clears it, so a
		/// read after a resize returns a rectangle for the new size.
		/// </summary>
		public Rectangle ContentsRectangle
		{
			get 
			{ 
				if (m_ContentsRectangle == Rectangle.Empty)
				{
					m_ContentsRectangle = CalculateContentsRectangle();
				}
				return m_ContentsRectangle;
			}
		}

		/// <summary>
		/// The rectangle is inset by BorderWidth on the left, right and bottom and starts below the
		/// header. For a 100 by 100 control this gives X 3, Y 46, width 94 and height 100 - 49 =
		/// 51, so its bottom edge is at 97, leaving a 3-pixel bottom frame.
		/// </summary>
		protected virtual Rectangle CalculateContentsRectangle()
		{
			Rectangle contentsRectangle = new Rectangle(BorderWidth, HeaderHeight, Width - BorderWidthDouble,Height - (BorderWidthDouble - BorderWidth + HeaderHeight));
			return contentsRectangle;
		}
		#endregion

		#region  Virtual methods

		/// <summary>
		/// Layers are drawn back to front, so later calls paint over earlier ones: the header
		/// gradient covers the top of the inner border, and the outer border and divider end up on
		/// top. Each call recomputes its rectangle from the current ClientSize.
		/// </summary>
		protected virtual void DrawBorder(Graphics graphics)
		{
			FormBorderControl.DrawInnerBorder(graphics, CalculateBorderRectangle(), InnerBorderLightColor, InnerBorderDarkColor);
			FormBorderControl.DrawHeaderGradient(graphics, CalculateHeaderRectangle(), HeaderGradientLightColor, HeaderGradientDarkColor);
			FormBorderControl.DrawHeaderImage(graphics, CalculateHeaderRectangle());
			FormBorderControl.DrawHeaderText(graphics, CalculateHeaderRectangle(), Text, HeaderTextForeColor, HeaderTextShadowColor);
			FormBorderControl.DrawHeaderHighlights(graphics, CalculateHeaderRectangle(), HeaderHighlightsLightColor, HeaderHighlightsDarkColor);
			FormBorderControl.DrawOuterBorder(graphics, CalculateBorderRectangle(), OuterBorderLightColor, OuterBorderDarkColor);
			FormBorderControl.DrawHeaderFormDivider(graphics, CalculateDividerRectangle());
		}

		/// <summary>
		/// OnMouseUp calls this once a drag ends; the base does nothing, so subclasses can react to
		/// the form's new position here.
		/// </summary>
		protected virtual void OnFormDragFinished()
		{
		}

		#endregion

		#region Private variables
		private IContainer components;
		/// <summary>
		/// Empty means not yet computed; ContentsRectangle fills it on demand.
		/// </summary>
		private Rectangle m_ContentsRectangle = Rectangle.Empty;
		/// <summary>
		/// Grab point in client coordinates while the left button is held, Point.Empty otherwise.
		/// </summary>
		private Point m_DragPosition = Point.Empty;
		private Color m_HeaderGradientDarkColor = Color.FromArgb(193, 226, 235);
		private Color m_HeaderGradientLightColor = Color.FromArgb(193, 226, 235);
		private Color m_HeaderHighlightsDarkColor = Color.FromArgb(0, 102, 203);
		private Color m_HeaderHighlightsLightColor = Color.FromArgb(193, 226, 235);
		private Color m_HeaderTextForeColor = Color.FromArgb(46, 164, 68);
		private Color m_HeaderTextShadowColor = Color.White;
		private Color m_InnerBorderDarkColor = Color.FromArgb(0, 102, 203);
		private Color m_InnerBorderLightColor = Color.FromArgb(193, 226, 235);
		private Color m_OuterBorderDarkColor = Color.FromArgb(0, 102, 203);
		private Color m_OuterBorderLightColor = Color.FromArgb(193, 226, 235);
		#endregion

		#region Public methods
		/// <summary>
		/// Builds the outline of the control as a region. A rectangle smaller than
		/// RoundedCornerSize in either dimension gets a plain rectangular region; larger ones get a
		/// path with a rounded top-left corner and a stepped top-right corner. An empty rectangle
		/// throws ArgumentException.
		/// </summary>
		public virtual Region CreateControlRegion(Rectangle boundingRectangle)
		{
			Region controlRegion = null;
			if (boundingRectangle.IsEmpty)
			{
				throw new System.ArgumentException("Bounding Rectangle must be supplied", "boundingRectangle");
			}

			if (boundingRectangle.Height < RoundedCornerSize || boundingRectangle.Width < RoundedCornerSize)
			{
				controlRegion = new Region(boundingRectangle);
			}
			else
			{
				// For a 100 by 100 rectangle at the origin the path runs as follows: a quarter arc
				// in the 10 by 10 top-left box, the top edge to x 95, steps through (97, 1) and
				// (99, 3) to (99, 5), then down the right edge from (100, 5) to the bottom and
				// along the bottom to the left. CloseFigure then joins the left edge back to the
				// start of the arc.
				GraphicsPath controlPath = new GraphicsPath();

				controlPath.AddArc(new Rectangle(boundingRectangle.Location,new Size(FormBorderControl.RoundedCornerSize, FormBorderControl.RoundedCornerSize)), 180, 90);
				controlPath.AddLine(FormBorderControl.RoundedCornerSize, boundingRectangle.Top, boundingRectangle.Right  - (FormBorderControl.MinimumRoundedRectangleSize), boundingRectangle.Top);
				controlPath.AddLine(boundingRectangle.Right - (FormBorderControl.MinimumRoundedRectangleSize), boundingRectangle.Top + 1, boundingRectangle.Right -BorderWidth, boundingRectangle.Top  + BorderWidth - 2);
				controlPath.AddLine(boundingRectangle.Right - BorderWidth, boundingRectangle.Top + BorderWidth - 2, boundingRectangle.Right - 1, boundingRectangle.Top + BorderWidth); 
				controlPath.AddLine(boundingRectangle.Right - 1, boundingRectangle.Top + BorderWidth, boundingRectangle.Right - 1, boundingRectangle.Top + FormBorderControl.MinimumRoundedRectangleSize);
				controlPath.AddLine(boundingRectangle.Right , boundingRectangle.Top + FormBorderControl.MinimumRoundedRectangleSize, boundingRectangle.Right , boundingRectangle.Bottom );
				controlPath.AddLine(boundingRectangle.Right , boundingRectangle.Bottom, boundingRectangle.Left, boundingRectangle.Bottom );
				controlPath.CloseFigure();

				controlRegion = new Region(controlPath);
			}
			return controlRegion;
		}

		/// <summary>
		/// When excludeContentArea is true, the returned region is the outline minus the contents
		/// rectangle, leaving only the frame; otherwise it is the full outline.
		/// </summary>
		protected virtual Region CreateControlRegion(Rectangle boundingRectangle, bool excludeContentArea)
		{
			Region controlRegion;

			if (excludeContentArea)
			{
				// Calculate the contents rectangle, the parents direction is inside the contents rectangle
				// to this needs to be offset to match the specified bounds 
				Rectangle contentsRectangle = ContentsRectangle;
				contentsRectangle.Offset(boundingRectangle.Location);
				controlRegion = CreateControlRegion(boundingRectangle,contentsRectangle);
			}
			else
			{
				controlRegion = this.CreateControlRegion(boundingRectangle);
			}

			return controlRegion;
		}

		/// <summary>
		/// Subtracts contentRectangle from the outline. The null check covers overrides of the
		/// single-argument overload that may return null.
		/// </summary>
		protected virtual Region CreateControlRegion(Rectangle boundingRectangle, Rectangle contentRectangle)
		{
			Region controlRegion = CreateControlRegion(boundingRectangle);
			if (controlRegion != null)
			{
				controlRegion.Exclude(contentRectangle);
			}
			return controlRegion;
		}
		#endregion

		#region Protected properties
		/// <summary>
		/// True from a left-button press until the next mouse-up.
		/// </summary>
		protected bool IsFormBeingDragged
		{
			get
			{
				return !m_DragPosition.IsEmpty;
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// One pixel smaller than the client area, so 1-pixel strokes along Right and Bottom land
		/// on the last visible column and row; for a 100 by 100 control Right and Bottom are 99.
		/// </summary>
		private Rectangle CalculateBorderRectangle()
		{
			Rectangle borderRectangle = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			return borderRectangle;
		}

		private Rectangle CalculateHeaderRectangle()
		{
			Rectangle headerRectangle = new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
			return headerRectangle;
		}

		/// <summary>
		/// DrawHeaderFormDivider uses only X, Width and Height of this rectangle. It draws on rows
		/// Height - 1 and Height, here 44 and 45, directly above the contents at row 46; for a
		/// 100-wide control the lines run from x 3 to x 96.
		/// </summary>
		private Rectangle CalculateDividerRectangle()
		{
			Rectangle headerRectangle = new Rectangle(BorderWidth, HeaderHeight - 1, ClientSize.Width - BorderWidth - 1, HeaderHeight - 1);
			return headerRectangle;
		}

		private void ClearContentsRectangle()
		{
			m_ContentsRectangle = Rectangle.Empty;
		}
		#endregion

		#region Overriden methods

		/// <summary>
		/// Region and the cached contents rectangle are dropped before the base raises SizeChanged.
		/// Handlers that read ContentsRectangle therefore get the new size, and the next background
		/// paint rebuilds the clipping region.
		/// </summary>
		protected override void OnSizeChanged(System.EventArgs e)
		{
			Region = null;
			ClearContentsRectangle();
			base.OnSizeChanged(e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
		}

		/// <summary>
		/// The region is built here from the current ClientRectangle with the contents area
		/// excluded, so painting and clicks in the contents area reach whatever lies beneath. The
		/// base background is painted first so the frame is drawn on top of it.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (Region == null)
			{
				Region = CreateControlRegion(ClientRectangle, true);
			}
			base.OnPaintBackground(pevent);

			DrawBorder(pevent.Graphics);
		}

		/// <summary>
		/// Also clears Region so the next paint rebuilds it; OnSizeChanged additionally clears the
		/// cached contents rectangle.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			Region = null;

			base.OnResize(e);
		}

		/// <summary>
		/// Invalidates only this control, not its children, so the next paint redraws the caption
		/// with the new Text.
		/// </summary>
		protected override void OnTextChanged(System.EventArgs e)
		{
			Invalidate(false);
		}

		/// <summary>
		/// In design mode a click activates the form and starts no drag. At run time a left press
		/// records the grab point and shows the move cursor.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if (this.DesignMode)
			{
				FindForm().Activate();
				return;
			}
			if (e.Button == MouseButtons.Left)
			{
				m_DragPosition = new Point(e.X, e.Y);
				Cursor = Cursors.SizeAll;
			}
		}

		/// <summary>
		/// Ends a drag only if one is in progress, restoring the cursor before calling the
		/// OnFormDragFinished hook.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (m_DragPosition != Point.Empty)
			{
				m_DragPosition = Point.Empty;
				Cursor = Cursors.Default;
				OnFormDragFinished();
			}
		}

		/// <summary>
		/// Moves the parent form by the distance the mouse has travelled from the grab point.
		/// Because the control moves with the form, the mouse ends up back at the same client
		/// point, so each move event applies only the new delta. For example, a grab at (20, 10)
		/// with the mouse now at (25, 12) moves the form 5 pixels right and 2 down.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if (m_DragPosition != Point.Empty)
			{
				Form parentForm = FindForm();

				int xOffset = e.X - m_DragPosition.X;
				int yOffset = e.Y - m_DragPosition.Y;

				if (parentForm != null)
				{
					// Skips zero moves, so the form's Location is not reassigned when the mouse is
					// still at the grab point.
					if (! ( xOffset == 0 && yOffset == 0))
					{
						Point newLocation = parentForm.Location;
						newLocation = new Point(parentForm.Location.X + xOffset, parentForm.Location.Y + yOffset);
						parentForm.Location = newLocation;
					}
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Loads the logo from the embedded resource on first use. Any failure leaves it null, so
		/// the load is tried again on the next access and the drawing methods draw no logo.
		/// </summary>
		static internal Image HeaderImage
		{
			get
			{
				if (headerImage == null)
				{
					// get the bitmap from the embedded resource.
					try
					{
						headerImage = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("ZALLETIA.Products.UKPS.Platform.Forms.HeaderImage.bmp"));
						// The clone is taken before MakeTransparent, so headerImageCopy keeps the
						// original pixels for HeaderLogoTransparencyKey to reapply.
						headerImageCopy = headerImage.Clone() as Image;
						(headerImage as Bitmap).MakeTransparent(m_HeaderLogoTransparencyKey);
					}
					catch
					{
					}
				}
				return headerImage;
			}
		}
		#endregion

		#region Public Static members
		/// <summary>
		/// Vertical gradient from lightColor at the top to darkColor at the bottom. Each blend
		/// factor is the share of darkColor at that fraction of the height: it jumps to 0.65 at 8.5
		/// percent, eases down to 0.35 at 92 percent, and reaches full darkColor on the last row.
		/// </summary>
		static internal void DrawHeaderGradient(Graphics graphics, Rectangle headerRectangle, Color lightColor ,Color darkColor)
		{
			Blend blendHolder = new Blend(6);
			blendHolder.Positions = new float[6] { 0.0f, 0.085f, 0.3f, 0.7f, 0.92f, 1.0f };
			blendHolder.Factors = new float[6] { 0.0f, .65f, .5f, .4f, .35f, 1.0f };
			LinearGradientBrush headerBrush = new LinearGradientBrush(headerRectangle, lightColor, darkColor, 90.0F, true);
			headerBrush.Blend = blendHolder; 
			graphics.FillRectangle(headerBrush, headerRectangle);
		}

		/// <summary>
		/// Centres the caption vertically at x 1 and shifts it right by the logo's pixel height
		/// when a logo exists. For a 46-pixel header and a 22-pixel measured text height, the top
		/// is (46 - 22) / 2 = 12.
		/// </summary>
		static internal void DrawHeaderText(Graphics graphics, Rectangle headerRectangle, string text, Color foreColor, Color shadowColor)
		{
			SizeF textSize = graphics.MeasureString(text, FormBorderControl.HeaderFont);
			PointF textLocation = new PointF(1.0F, (headerRectangle.Height - textSize.Height) / 2.0F);
			RectangleF headerTextRectangle = new RectangleF(textLocation, textSize);
			if (HeaderImage != null)
			{
				headerTextRectangle.Offset((float)HeaderImage.Height, 0);
			}
			// Draw the header text shaddow 
			graphics.DrawString(text, FormBorderControl.HeaderFont, new SolidBrush(shadowColor), headerTextRectangle);
			
			// Move the rectangle up and left and draw the other text again
			headerTextRectangle.Offset(-1.0F, -1.0F);
			graphics.DrawString(text, FormBorderControl.HeaderFont, new SolidBrush(foreColor), headerTextRectangle);
		}

		/// <summary>
		/// Scales the logo to the header height and keeps its aspect ratio. A 92 by 23 image in a
		/// 46-pixel header gives a ratio of 0.5 and a drawn width of 184, placed 3 pixels from the
		/// left.
		/// </summary>
		static internal void DrawHeaderImage(Graphics graphics, Rectangle headerRectangle)
		{
			if (HeaderImage != null)
			{
				double imageAspect = Convert.ToDouble(HeaderImage.Height) / Convert.ToDouble(headerRectangle.Height); //header height != image height
				float widthImage = (float)(Convert.ToDouble(HeaderImage.Width) / imageAspect);
				graphics.DrawImage(HeaderImage, 3, 0, widthImage, (float)headerRectangle.Height);
			}
		}

		/// <summary>
		/// Paints 4-pixel strips at both ends of the header. The left strip fades from opaque
		/// lightColor to a fully transparent copy of it; the right strip goes from a transparent
		/// copy of darkColor to opaque darkColor.
		/// </summary>
		static internal void DrawHeaderHighlights(Graphics graphics, Rectangle headerRectangle, Color lightColor ,Color darkColor)
		{
			Color fadedLight = Color.FromArgb(0, lightColor.R, lightColor.G, lightColor.B);
			Color fadedDark = Color.FromArgb(0, darkColor.R, darkColor.G, darkColor.B);
			
			Rectangle leftPanelRectangle = new Rectangle(headerRectangle.Left, headerRectangle.Top, 4, headerRectangle.Height);
			LinearGradientBrush leftPanelBrush = new LinearGradientBrush(leftPanelRectangle, lightColor, fadedLight, 20.0F, true);
			graphics.FillRectangle(leftPanelBrush, leftPanelRectangle);
		
			Rectangle rightPanelRectangle = new Rectangle(headerRectangle.Right - 3, headerRectangle.Top, 4, headerRectangle.Height);
			LinearGradientBrush rightPanelBrush = new LinearGradientBrush(rightPanelRectangle, fadedDark, darkColor, 20.0F, true);
			graphics.FillRectangle(rightPanelBrush, rightPanelRectangle);
		}

		/// <summary>
		/// Strokes a 3-pixel gradient pen around the rectangle inset by 2 on each side. For the
		/// border rectangle (0, 0, 99, 99) of a 100 by 100 control, the inset rectangle is (2, 2,
		/// 95, 95). The centred pen then covers columns 1 to 3 and 96 to 98, just inside the
		/// 1-pixel outer border at 0 and 99.
		/// </summary>
		static internal void DrawInnerBorder(Graphics graphics, Rectangle boundingRectangle, Color lightColor, Color darkColor)
		{
			Color midColor = Color.FromArgb((lightColor.R + darkColor.R) / 2, (lightColor.G + darkColor.G) / 2,(lightColor.B + darkColor.B) / 2 );
			LinearGradientBrush borderBrush = new LinearGradientBrush(boundingRectangle, lightColor, darkColor, 60, true);
			Rectangle innerRectangle = new Rectangle(boundingRectangle.Left + (BorderWidth - 1), boundingRectangle.Top + (BorderWidth - 1),  boundingRectangle.Width - (BorderWidthDouble - 2), boundingRectangle.Height - (BorderWidthDouble - 2));
			graphics.DrawRectangle(new Pen(borderBrush, BorderWidth), innerRectangle);
		}

		/// <summary>
		/// Draws the 1-pixel outline in darkColor: up the left edge, a 14-pixel arc at each top
		/// corner, and along the bottom. The path joins the end of the top-right arc to the
		/// bottom-right corner, and that joining segment forms the right edge.
		/// </summary>
		static internal void DrawOuterBorder(Graphics graphics, Rectangle boundingRectangle, Color lightColor, Color darkColor)
		{
			Color midColor = Color.FromArgb((lightColor.R + darkColor.R) / 2, (lightColor.G + darkColor.G) / 2,(lightColor.B + darkColor.B) / 2 );
			GraphicsPath drawPath = new GraphicsPath();
			drawPath.AddLine(boundingRectangle.Left, boundingRectangle.Bottom, boundingRectangle.Left, boundingRectangle.Top + 14);
			drawPath.AddArc(new Rectangle(boundingRectangle.Location, new Size(RoundedCornerSize + 4, RoundedCornerSize + 4)), 180, 90);
			drawPath.AddArc(new Rectangle(boundingRectangle.Right - RoundedCornerSize - 4, boundingRectangle.Top, RoundedCornerSize + 4, RoundedCornerSize + 4), 270, 90);
			drawPath.AddLine(boundingRectangle.Right, boundingRectangle.Bottom, boundingRectangle.Left, boundingRectangle.Bottom); 

			graphics.DrawPath(new Pen(darkColor, 1), drawPath);
		}

		/// <summary>
		/// Draws two one-pixel lines in the system button colours, a shadow row over a highlight
		/// row; CalculateDividerRectangle determines where they land.
		/// </summary>
		static internal void DrawHeaderFormDivider(Graphics graphics, Rectangle boundingRectangle)
		{
			Pen shadowPen = new Pen(SystemColors.ButtonShadow);
			graphics.DrawLine(shadowPen, new Point(boundingRectangle.X, boundingRectangle.Height - 1), new Point(boundingRectangle.Width, boundingRectangle.Height - 1));
			shadowPen.Color = SystemColors.ButtonHighlight;
			graphics.DrawLine(shadowPen, new Point(boundingRectangle.X, boundingRectangle.Height), new Point(boundingRectangle.Width, boundingRectangle.Height));
		}
		#endregion

		#region Internal properties sets
		/// <summary>
		/// Each colour setter first stores the value, because the draw calls below read it back
		/// through the getters. It then paints the affected layers at once on a new Graphics from
		/// CreateGraphics, and finally calls Refresh, which repaints the whole control through
		/// OnPaintBackground.
		/// </summary>
		internal Color HeaderGradientDarkColor
		{
			get { return m_HeaderGradientDarkColor; }
			set 
			{
				m_HeaderGradientDarkColor = value;
				FormBorderControl.DrawHeaderGradient(CreateGraphics(), CalculateHeaderRectangle(), HeaderGradientLightColor, HeaderGradientDarkColor);
				FormBorderControl.DrawHeaderImage(CreateGraphics(), CalculateHeaderRectangle());
				FormBorderControl.DrawHeaderText(CreateGraphics(), CalculateHeaderRectangle(), Text, HeaderTextForeColor, HeaderTextShadowColor);
				DrawHeaderFormDivider(CreateGraphics(), CalculateDividerRectangle());
				Refresh();
			}
		}

		internal Color HeaderGradientLightColor
		{
			get { return m_HeaderGradientLightColor; }
			set
			{
				m_HeaderGradientLightColor = value;
				FormBorderControl.DrawHeaderGradient(CreateGraphics(), CalculateHeaderRectangle(), HeaderGradientLightColor, HeaderGradientDarkColor);
				FormBorderControl.DrawHeaderImage(CreateGraphics(), CalculateHeaderRectangle());
				FormBorderControl.DrawHeaderText(CreateGraphics(), CalculateHeaderRectangle(), Text, HeaderTextForeColor, HeaderTextShadowColor);
				DrawHeaderFormDivider(CreateGraphics(), CalculateDividerRectangle());
				Refresh();
			}
		}

		/// <summary>
		/// Only the highlight strips are drawn before the full repaint.
		/// </summary>
		internal Color HeaderHighlightsDarkColor
		{
			get { return m_HeaderHighlightsDarkColor; }
			set 
			{
				m_HeaderHighlightsDarkColor = value;
				FormBorderControl.DrawHeaderHighlights(CreateGraphics(), CalculateHeaderRectangle(), HeaderHighlightsLightColor, HeaderHighlightsDarkColor);
				Refresh();
			}
		}

		internal Color HeaderHighlightsLightColor
		{
			get { return m_HeaderHighlightsLightColor; }
			set
			{
				m_HeaderHighlightsLightColor = value;
				FormBorderControl.DrawHeaderHighlights(CreateGraphics(), CalculateHeaderRectangle(), HeaderHighlightsLightColor, HeaderHighlightsDarkColor);
				Refresh();
			}
		}

		/// <summary>
		/// The getter returns the static field directly, so it is null until HeaderImage has loaded
		/// the logo or one has been set.
		/// </summary>
		internal Image HeaderLogo
		{
			get
			{
				return headerImage;
			}
			// Because the field is static, this sets the logo for every instance. An unkeyed clone
			// is kept before the current key makes matching pixels transparent.
			set
			{
				headerImage = value;
				//and make a copy for the inidivual file clone
				headerImageCopy = headerImage.Clone() as Image;
				//and make sure it's got a transparency hey
				(headerImage as Bitmap).MakeTransparent(HeaderLogoTransparencyKey);
				FormBorderControl.DrawHeaderImage(CreateGraphics(), CalculateHeaderRectangle());
				FormBorderControl.DrawHeaderText(CreateGraphics(), CalculateHeaderRectangle(), Text, HeaderTextForeColor, HeaderTextShadowColor);
				DrawHeaderFormDivider(CreateGraphics(), CalculateDividerRectangle());
				Refresh();
			}
		}

		/// <summary>
		/// Setting the key reapplies it to the unkeyed copy through HeaderLogo. When no copy exists
		/// yet, the key is only stored, and HeaderImage uses it when it first loads the logo.
		/// </summary>
		internal Color HeaderLogoTransparencyKey
		{
			get
			{
				return m_HeaderLogoTransparencyKey;
			}
			set
			{
				m_HeaderLogoTransparencyKey = value;
				if (headerImageCopy != null)
				{
					HeaderLogo = headerImageCopy;
				}
			}
		}

		internal Color HeaderTextForeColor
		{
			get { return m_HeaderTextForeColor; }
			set
			{
				m_HeaderTextForeColor = value;
				FormBorderControl.DrawHeaderText(CreateGraphics(), CalculateHeaderRectangle(), Text, HeaderTextForeColor, HeaderTextShadowColor);
				Refresh();
			}
		}

		internal Color HeaderTextShadowColor
		{
			get { return m_HeaderTextShadowColor; }
			set
			{
				m_HeaderTextShadowColor = value;
				FormBorderControl.DrawHeaderText(CreateGraphics(), CalculateHeaderRectangle(), Text, HeaderTextForeColor, HeaderTextShadowColor);
				Refresh();
			}
		}

		internal Color InnerBorderDarkColor
		{
			get { return m_InnerBorderDarkColor; }
			set
			{
				m_InnerBorderDarkColor = value;
				FormBorderControl.DrawInnerBorder(CreateGraphics(), CalculateBorderRectangle(), InnerBorderLightColor, InnerBorderDarkColor);
				Refresh();
			}
		}

		internal Color InnerBorderLightColor
		{
			get { return m_InnerBorderLightColor; }
			set
			{
				m_InnerBorderLightColor = value;
				FormBorderControl.DrawInnerBorder(CreateGraphics(), CalculateBorderRectangle(), InnerBorderLightColor, InnerBorderDarkColor);
				Refresh();
			}
		}

		internal Color OuterBorderDarkColor
		{
			get
			{
				return m_OuterBorderDarkColor;
			}
			set
			{
				m_OuterBorderDarkColor = value;
				FormBorderControl.DrawOuterBorder(CreateGraphics(), CalculateBorderRectangle(), OuterBorderLightColor, OuterBorderDarkColor);
				Refresh();
			}
		}

		internal Color OuterBorderLightColor
		{
			get { return m_OuterBorderLightColor; }
			set 
			{
				m_OuterBorderLightColor = value;
				FormBorderControl.DrawOuterBorder(CreateGraphics(), CalculateBorderRectangle(), OuterBorderLightColor, OuterBorderDarkColor);
				Refresh();
			}
		}
		#endregion

		#region Windows form designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The 100 by 100 minimum keeps the region above the RoundedCornerSize threshold and the
		/// contents height positive: 100 - 49 = 51.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormBorderControl
			//
			this.MinimumSize = new Size(100, 100);
			this.Size = new Size(100, 100);
		
			this.ResumeLayout(false);

		}
		#endregion
	}

	#region FormBorderControlDesigner class
	/// <summary>
	/// Design-time behaviour for FormBorderControl.
	/// </summary>
	internal class FormBorderControlDesigner: ControlDesigner
	{
		#region Overridden methods

		/// <summary>
		/// Returns true, so the control itself gets the mouse event, only for points inside the 10
		/// by 10 square at (5, 5) in client coordinates; everywhere else the designer handles the
		/// click as usual.
		/// </summary>
		protected override bool GetHitTest(Point point)
		{
			// only hit test the top area of the form in design mode
			Rectangle dragRectangle = new Rectangle(5, 5, 10, 10);

			// The point arrives in screen coordinates and is converted to the control's client
			// coordinates before the test.
			bool hitResult = dragRectangle.Contains(Control.PointToClient(point));

			return hitResult;
		}
		#endregion
	}
	#endregion
}
