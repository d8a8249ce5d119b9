/*
 * Draws a wizard's pages as a vertical list of rows, 20 pixels apart, and lets the user click a
 * row to make that page current. OnPaint reads the page collection from the buddy Wizard and
 * paints each row with DrawItem. The font, brush and icon for each row come from the page's
 * current, completed and available flags. Mouse handlers turn pointer positions into row indexes
 * with the same spacing arithmetic, so painting and hit-testing stay in step. Hovering sets
 * MouseOverIndex, which repaints the list and switches the cursor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Lists the pages of a wizard and lets the user move between them.
	/// </summary>
	
	[Designer(typeof(WizardPageListDesigner))]
	public class WizardPageList : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Layout constants in pixels: text starts at XOffset, and each row takes ItemHeight plus
		/// ItemGap (20 pixels), counted from YOffset.
		/// </summary>
		private const int XOffset = 20;
		private const int YOffset = 20;
		private const int ItemHeight = 12;
		private const int ItemGap = 8;

		/// <summary>
		/// Indexes into imageList for the icon drawn beside the current page and beside a completed
		/// page.
		/// </summary>
		private const int ItemImageIndexCurrent = 0;
		private const int ItemImageIndexComplete = 1;

		/// <summary>
		/// Wizard whose pages are listed and whose CurrentPage is set on click; while null, no rows
		/// are drawn and hit-tests return -1.
		/// </summary>
		private Wizard buddy;

		/// <summary>
		/// Row under the pointer, or -1 when none; it drives the underline font and the hand
		/// cursor.
		/// </summary>
		private int mouseOverIndex = -1;
		private Color redirectionColor = Color.CadetBlue;

		private Color dividerColor=SystemColors.ControlDark;

		private bool divider=true;

		private System.Windows.Forms.ImageList imageList;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;


		public WizardPageList()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Every hover change calls Refresh, so full user painting with double buffering keeps
			// repeated repaints from flickering.
			SetStyle (ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			SetStyle(ControlStyles.DoubleBuffer, true);
			UpdateStyles();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// components owns imageList, so disposing it also releases the images.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WizardPageList));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList.ImageSize = new System.Drawing.Size(13, 13);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// WizardPageList
			// 
			this.Name = "WizardPageList";
			this.Size = new System.Drawing.Size(160, 272);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WizardPageList_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.WizardPageList_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WizardPageList_MouseMove);
			this.MouseLeave += new System.EventHandler(this.WizardPageList_MouseLeave);

		}
		#endregion


		// EVENT HANDLERS -------------------------------------------------------------

		protected override void OnPaint(PaintEventArgs e)
		{
			//copied from GrpanBox.  like it :)
			Rectangle rc = new Rectangle(5, 5, this.Width-5, this.Height-10);
			// Skips the gradient when the control is too small for a positive rectangle; a
			// LinearGradientBrush cannot be built on an empty one.
			if (rc.Width > 0 && rc.Height > 0)
			{
				LinearGradientBrush lgBrush = new LinearGradientBrush(rc,
					SystemColors.ControlLightLight, 
					SystemColors.ControlLight, //from grpanbox for now
					LinearGradientMode.Horizontal);
				e.Graphics.FillRectangle(lgBrush, rc);
			}
			e.Graphics.DrawLine(new Pen(Color.FromArgb(64,System.Drawing.SystemColors.ControlDark),3),
				9,
				this.Height-4,
				this.Width,this.Height-4);
			e.Graphics.DrawLine(new Pen(Color.FromArgb(64,System.Drawing.SystemColors.ControlDark),1),
				7,
				this.Height-4,
				this.Width,this.Height-4);

			//more copied stuff from GrpanBox
			GraphicsPath gp=new GraphicsPath();
			// Outlines the frame from the bottom right, up the left side and along the top.
			gp.AddLine(this.Width,this.Height-5,6,this.Height-5);
			gp.AddLine(4,this.Height-7,4,6);
			gp.AddLine(6,4,this.Width,4);
			gp.CloseFigure();

			e.Graphics.DrawPath(Pens.DarkKhaki, gp);

			e.Graphics.DrawLine(Pens.DarkOliveGreen, this.Width-1,4,this.Width-1,this.Height-5);


			int yOffset = YOffset;			
			if (buddy != null && buddy.WizardPages != null)
			{

				WizardPageCollection wizardPages = buddy.WizardPages;
				//Draw a line after each item to show that they are items

				Pen divPen=new Pen(Color.FromArgb(64, System.Drawing.SystemColors.ControlDark),1);
				// Runs Count+1 times so a line lies both above the first row and below the last
				// one, each dark line with a white line under it.
				for(int cnt=0;cnt<=wizardPages.Count;cnt++)
				{
					int ypos=YOffset-4+cnt*(ItemHeight+ItemGap);
					e.Graphics.DrawLine(divPen,ItemHeight,ypos,this.Width-8,ypos);
					ypos++;
					e.Graphics.DrawLine(Pens.White,ItemHeight,ypos,this.Width-8,ypos);

				}



				//Paint any pages
				for (int i = 0; i < wizardPages.Count; i++)
				{
					// The current page gets a 23-pixel highlight box starting 2 pixels above its
					// divider, with a shadow under it and a double-coloured edge on the left.
					if(wizardPages[i].IsCurrent)
					{
						int ypos=YOffset-4+i*(ItemHeight+ItemGap);
						rc = new Rectangle(5, ypos-2, this.Width-5, 23);
						e.Graphics.FillRectangle(SystemBrushes.ControlLightLight,rc);
	
						//////box border

						e.Graphics.DrawLine(new Pen(Color.FromArgb(48,System.Drawing.SystemColors.ControlDark),3),
							8,
							rc.Bottom+1,
							this.Width-1,rc.Bottom+1);
						e.Graphics.DrawLine(new Pen(Color.FromArgb(48,System.Drawing.SystemColors.ControlDark),1),
							6,
							rc.Bottom+1,
							this.Width-2,rc.Bottom+1);
						e.Graphics.DrawLine(Pens.Khaki,
							this.Width-1,
							rc.Top+1,
							this.Width-1,rc.Bottom-1);//right vertical
						e.Graphics.DrawLine(Pens.DarkOliveGreen,
							6,
							rc.Top,
							this.Width,rc.Top);//up horizontal
						e.Graphics.DrawLine(Pens.DarkOliveGreen,
							6,
							rc.Bottom,
							this.Width,rc.Bottom);//bottom horizontal
				
					///Left border
						e.Graphics.DrawLine(Pens.Chocolate,
							3,
							rc.Top+2,
							3,rc.Bottom-2);//left vertical
						e.Graphics.DrawLine(Pens.Chocolate,
							4,
							rc.Top+1,
							4,rc.Bottom-1);//left vertical
						e.Graphics.DrawLine(Pens.Chocolate,
							5,
							rc.Top,
							5,rc.Bottom);//left vertical

						e.Graphics.DrawLine(Pens.Gold,
							4,
							rc.Top+2,
							4,rc.Bottom-2);//left vertical
						e.Graphics.DrawLine(Pens.Gold,
							5,
							rc.Top+1,
							5,rc.Bottom-1);//left vertical


					}
                    DrawItem(e.Graphics, wizardPages[i], i);

				}
				// Leaves yOffset just below the last row; it is passed to the designer drawing.
				yOffset+=wizardPages.Count*(ItemHeight+ItemGap);
			
			}

            if (DesignMode)
                DrawDesignerBits(e.Graphics, yOffset);

            base.OnPaint(e);




		}

		private void WizardPageList_MouseLeave(Object sender, EventArgs e)
		{
			// Clears the hover state so no row stays underlined and the cursor returns to default.
			MouseOverIndex = -1;

		}

		private void WizardPageList_MouseMove(Object sender, MouseEventArgs e)
		{
			MouseOverIndex = GetItemIndex(e.X, e.Y);

		}

		private void WizardPageList_MouseUp(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// GetItem returns null when there is no buddy, so buddy can be used safely below.
				WizardPage item = GetItem(e.X, e.Y);
				if (item == null)
					return;
				if (!item.IsCurrent)
				{
					// Outside the designer, only available pages can be chosen; clicking the
					// current page does nothing.
					if(DesignMode || item.IsAvailable)
						buddy.CurrentPage = item;
				}
			}
		}

		private void WizardPageList_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}
		
		// PROPERTIES -----------------------------------------------------------------

		public bool Divider
		{
			get{return divider;}
			// Each appearance setter calls Refresh so the change shows right away.
			set{divider=value;Refresh();}
		}

		public Color DividerColor
		{
			get{ return dividerColor;}
			set{dividerColor=value;Refresh();}
		}


		public Color RedirectionColor
		{
			get{ return redirectionColor; }
			set{redirectionColor = value; Refresh();}
		}


		internal Wizard Buddy
		{
			get{ return buddy; }
			set{ buddy = value; Refresh();}
		}

		private int MouseOverIndex
		{
			get{return mouseOverIndex; }
			set
			{
				// Repaints and resets the cursor only when the row actually changes, not on every
				// mouse move.
				if (value != mouseOverIndex)
				{
					mouseOverIndex = value;
					Refresh();
					if (mouseOverIndex > -1)
						Cursor = Cursors.Hand;
					else
						Cursor = Cursors.Default;
				}
			}
		}

		private WizardPage GetItem(int x, int y)
		{
			if (buddy == null || buddy.WizardPages == null)
				return null;
			int index = GetItemIndex(x, y);
			if (index < 0)
				return null;
			WizardPage wizardPage = buddy.WizardPages[index];
			return wizardPage;
		}

		private int GetItemIndex(int x, int y)
		{
			return GetItemIndex(new Point(x, y));
		}

		private int GetItemIndex(Point point)
		{
			if (buddy == null ||	buddy.WizardPages == null)
				return -1;
			// Pointers within XOffset of either side edge hit no row.
			if (point.X < XOffset || point.X > this.Width - XOffset)
				return -1;
			// Half the gap is added so a click in the space between rows counts toward the nearer
			// row. For example, y=45 gives (45-20+4)/20 = 1. Integer division truncates toward
			// zero, so y values from -3 up to 35 all give 0.
			int index = ((point.Y - YOffset + ItemGap/2) / (ItemHeight + ItemGap));
			if (index >= buddy.WizardPages.Count)
				return -1;
			else
				return index;
		}



		// DRAWING HELPERS --------------------------------------------------------------

		private void DrawItem(System.Drawing.Graphics graphics, WizardPage wizardPage, int index)
		{
			Font font = GetItemFont(wizardPage, index);
			Brush brush = GetItemBrush(wizardPage);
			int imageIndex = GetItemImageIndex(wizardPage);
			DrawItem(graphics, wizardPage.Text, index, font, brush, imageIndex);
			// GetItemFont returns a new Font only for bold or underline; the control's own Font is
			// shared and must not be disposed.
			if (font != this.Font)
				font.Dispose();
			// Only the current page shows the arrow to the page that follows it, since GetNextPage
			// may skip pages.
			if (wizardPage.IsCurrent)
				DrawNextRedirection(graphics, index, wizardPage.GetNextPage(Buddy.WizardPages));
		}

		private void DrawItem(Graphics graphics, string text, int index, Font font, Brush brush, int imageIndex)
		{
			int tmpYOffset = YOffset + index* (ItemHeight + ItemGap);
			graphics.DrawString(text, font, brush, XOffset, (float)tmpYOffset);
			if (imageIndex > -1)
				imageList.Draw(graphics, 8, tmpYOffset+1, imageIndex);
		}

		private void DrawNextRedirection(Graphics graphics, int index, WizardPage nextWizardPage)
		{
			if (nextWizardPage == null)
				return;
			// The next page must be in the buddy's collection; otherwise no arrow is drawn.
			int nextIndex = Buddy.WizardPages.GetItemIndex(nextWizardPage);
			if (nextIndex < 0)
				return;
			DrawNextRedirection(graphics, index, nextIndex);
		}

		private void DrawNextRedirection(Graphics graphics, int index, int nextIndex)
		{
			// A next page in the adjoining row needs no arrow. The arrow is drawn for jumps of two
			// or more rows, and also for backward jumps.
			if (nextIndex - index == 1)		// don't bother if just skipping one!
				return;
			
			// Draws a bracket at the right edge, made of two stubs and a vertical joining line, at
			// y = 27 + row*20 (row 2 gives 67). The triangle below points left at the target row.
			graphics.DrawLine(new Pen(redirectionColor), this.Width-8, 27 + (index * (ItemHeight + ItemGap)), this.Width-18,	27 + (index * (ItemHeight + ItemGap)));
			graphics.DrawLine(new Pen(redirectionColor), this.Width-8, 27 + (nextIndex * (ItemHeight + ItemGap)), this.Width-18, 27 + (nextIndex * (ItemHeight + ItemGap)));
			graphics.DrawLine(new Pen(redirectionColor), this.Width-8, 27 + (index * (ItemHeight + ItemGap)), this.Width-8, 27 + (nextIndex * (ItemHeight + ItemGap)));
			Point[] arrow = new Point[] 
				{
					new Point(this.Width-22, 27 + (nextIndex * (ItemHeight + ItemGap))),
					new Point(this.Width-16, 24 + (nextIndex * (ItemHeight + ItemGap))),
					new Point(this.Width-16, 30 + (nextIndex * (ItemHeight + ItemGap)))
				};
			graphics.FillPolygon(new SolidBrush(redirectionColor), arrow);
		}

		private void DrawDesignerBits(Graphics graphics, int yOffset)
		{
			Pen p = new Pen(SystemColors.ControlDark);
			p.DashStyle = DashStyle.Dash;
			// Dashed inset frame and a full outer border show the control's bounds in the
			// designer. The sample arrow from row 10 to row 8 previews the redirection colour.
			graphics.DrawRectangle(p, XOffset/4, XOffset/4, this.Width - XOffset/2, this.Height - XOffset/2);
			graphics.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
			DrawNextRedirection(graphics, 10, 8);
		}

		private void DrawDivider(Graphics graphics)
		{
			graphics.DrawLine(new Pen(dividerColor), this.Width-1, 0, this.Width-1, this.Height);
		}

		private Brush GetItemBrush(WizardPage wizardPage)
		{
			// Checked in order: current is dark blue, then completed is black, then available is
			// blue, and anything else is grey.
			Brush brush = SystemBrushes.ControlDark;
			if (wizardPage.IsCurrent)
				brush = Brushes.DarkBlue;
			else if (wizardPage.IsCompleted)
				brush = Brushes.Black;
			else if (wizardPage.IsAvailable)
				brush = Brushes.Blue;
			return brush;
		}

		private Font GetItemFont(WizardPage wizardPage, int index)
		{
			Font font = this.Font;
			// Bold wins over hover. A hovered row is underlined only when it could be clicked,
			// which matches the rule in the MouseUp handler.
			if (wizardPage.IsCurrent)
				font = new Font(font, FontStyle.Bold);
			else if (index == MouseOverIndex)
				if (DesignMode || wizardPage.IsAvailable)
					font = new Font(font, FontStyle.Underline);
			return font;
		}

		private int GetItemImageIndex(WizardPage wizardPage)
		{
			int imageIndex = -1;
			// Completed is checked first, so a page that is both completed and current shows the
			// completed icon. Pages that are neither get no icon (-1).
			if (wizardPage.IsCompleted)
				imageIndex = ItemImageIndexComplete;
			else if (wizardPage.IsCurrent)
				imageIndex = ItemImageIndexCurrent;
			return imageIndex;
		}



	}
}
