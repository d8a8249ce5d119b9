/*
 * Draws a scrollable list of progress rows between a header strip and a footer that shows an
 * overall total. The constructor loads five bar bitmaps from embedded resources. The item
 * collection reads those bitmaps to paint rows onto the inner list canvas, and this class paints
 * the header and footer in the same bar column. A one-second timer advances a counter through 0 to
 * 14 and asks the collection to repaint rows in the tracking state. Assigning a ProgressReporter
 * adds one row per reported task and copies the reporter's overall percent into the total item,
 * whose changes repaint the footer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZALLETIA.Products.Platform.ProgressReporting;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Use <see cref="ProgressList"/> in place of .Net Frameworks ProgressBar, or to create flexible panels of Title, Messages and Progress Items.
	/// Remember to add the Total, Progress and Message Resource Strings into the Resource.resx, found in the name space of the Progress List. These are:
	/// Total => ProgressList_TotalProgressText
	/// Process => ProgressList_ProcessText
	/// Status => ProgressList_StatusText
	/// Completed => ProgressList_CompleteText
	/// </summary>
	public class ProgressList : System.Windows.Forms.Panel
	{
		#region Class Members

		private System.Windows.Forms.Panel panelHeader;
		private DoubleBufferedCanvasPanel panelFooter;
		/// <summary>
		/// Autoscrolling viewport; the canvas docked inside it grows with the rows, so scrolling
		/// happens here rather than on the canvas.
		/// </summary>
		private System.Windows.Forms.Panel panelListRegion;
		/// <summary>
		/// Its height is set by the item collection to rows × 20 + 2 on every insert and remove.
		/// </summary>
		private DoubleBufferedCanvasPanel panelListCanvas;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer trackingTimer;
		/// <summary>
		/// Read by the collection when a row's text changes while progressing or tracking, to
		/// decide whether to scroll it into view.
		/// </summary>
		private StatusChangeBehaviour m_ItemStatusChangeBehaviour = StatusChangeBehaviour.EnsureVisibleOnProgressing;
		private ProgressListItemCollection items;
		/// <summary>
		/// The width of progressImage fixes the bar column in the header, footer and every row, so
		/// all bitmaps are expected to share one size.
		/// </summary>
		private Bitmap progressImageBackground;
		private Bitmap progressImagePending;
		private Bitmap progressImage;
		private Bitmap progressImageError;
		private Bitmap progressImageCanceled;
		private ProgressListItem totalItem;
		/// <summary>
		/// When true, the footer caption carries the percent, so progress changes must repaint the
		/// whole footer rather than only the bar.
		/// </summary>
		private bool showTotalPercentValue;
		/// <summary>
		/// Incremented each tick and reset at 15, so the values passed on run 1, 2 … 14, 0, 1 …, a
		/// cycle of 15.
		/// </summary>
		private int trackCount = 0;
		private ZALLETIA.Products.Platform.ProgressReporting.ProgressReporter m_ProgressReporter = null;

		#endregion

		#region Construction and Destruction

		public ProgressList()
		{
			InitializeComponent();

			// Loaded before any item can be added, because adding an item draws it at once and
			// every drawing path reads ProgressImage's width.
			this.progressImage = new System.Drawing.Bitmap( this.GetType().Assembly.GetManifestResourceStream("ZALLETIA.Products.UKPS.Platform.Forms.ProgressBarFull.bmp"));
			this.progressImageBackground = new System.Drawing.Bitmap( this.GetType().Assembly.GetManifestResourceStream("ZALLETIA.Products.UKPS.Platform.Forms.ProgressBarEmpty.bmp"));
			this.progressImagePending = new System.Drawing.Bitmap( this.GetType().Assembly.GetManifestResourceStream("ZALLETIA.Products.UKPS.Platform.Forms.ProgressBarPending.bmp"));
			this.progressImageError = new System.Drawing.Bitmap( this.GetType().Assembly.GetManifestResourceStream("ZALLETIA.Products.UKPS.Platform.Forms.ProgressBarError.bmp"));
			this.progressImageCanceled = new System.Drawing.Bitmap( this.GetType().Assembly.GetManifestResourceStream("ZALLETIA.Products.UKPS.Platform.Forms.ProgressBarCancel.bmp"));
			// The collection keeps this list to reach the canvas, its Graphics and the bitmaps
			// when drawing.
			this.items = new ProgressListItemCollection( this );
			// The total item is not in the item collection; it is drawn only in the footer, so its
			// progress and status changes are wired here rather than through the collection.
			totalItem = new ProgressListItem( Properties.Resources.ProgressList_TotalProgressText );
			totalItem.Text = Properties.Resources.ProgressList_TotalProgressText;
			this.showTotalPercentValue = false;
			totalItem.OnProgressChanged += new OnProgressChangedHandler(totalItem_OnProgressChanged);
			// Text changes share the progress handler, so renaming the total also redraws the
			// footer.
			totalItem.OnTextChanged += new OnTextChangedHandler(totalItem_OnProgressChanged);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Detaches the items from their tasks and the list from its reporter.
				this.ProgressReporter = null;
				// Disposes whatever bitmaps the properties hold at this point, including any a
				// caller assigned through the setters.
				if( progressImage != null ) progressImage.Dispose();
				if( progressImageBackground != null ) progressImageBackground.Dispose();
				if( progressImagePending != null ) progressImagePending.Dispose();
				if( progressImageError != null ) progressImageError.Dispose();
				if( progressImageCanceled != null ) progressImageCanceled.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer Code

		/// <summary>
		/// required to initialize the component 
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.panelFooter = new ZALLETIA.Products.Platform.Forms.DoubleBufferedCanvasPanel();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.panelListCanvas = new ZALLETIA.Products.Platform.Forms.DoubleBufferedCanvasPanel();
            this.panelListRegion = new System.Windows.Forms.Panel();
            this.trackingTimer = new System.Windows.Forms.Timer(this.components);
            this.panelListRegion.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = System.Drawing.SystemColors.Control;
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(1, 1);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(302, 20);
            this.panelHeader.TabIndex = 2;
            this.panelHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.panelHeader_Paint);
            // 
            // panelFooter
            // 
            this.panelFooter.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelFooter.Location = new System.Drawing.Point(1, 195);
            this.panelFooter.Name = "panelFooter";
            this.panelFooter.Size = new System.Drawing.Size(302, 20);
            this.panelFooter.TabIndex = 1;
            this.panelFooter.Paint += new System.Windows.Forms.PaintEventHandler(this.panelFooter_Paint);
            // 
            // panelListCanvas
            // 
            this.panelListCanvas.BackColor = System.Drawing.SystemColors.Window;
            this.panelListCanvas.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelListCanvas.Location = new System.Drawing.Point(0, 0);
            this.panelListCanvas.Name = "panelListCanvas";
            this.panelListCanvas.Size = new System.Drawing.Size(302, 20);
            this.panelListCanvas.TabIndex = 0;
            this.panelListCanvas.SizeChanged += new System.EventHandler(this.panelListCanvas_SizeChanged);
            this.panelListCanvas.Paint += new System.Windows.Forms.PaintEventHandler(this.panelListCanvas_Paint);
            // 
            // panelListRegion
            // 
            this.panelListRegion.AutoScroll = true;
            this.panelListRegion.BackColor = System.Drawing.SystemColors.Window;
            this.panelListRegion.Controls.Add(this.panelListCanvas);
            this.panelListRegion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelListRegion.Location = new System.Drawing.Point(1, 21);
            this.panelListRegion.Name = "panelListRegion";
            this.panelListRegion.Size = new System.Drawing.Size(302, 174);
            this.panelListRegion.TabIndex = 3;
            // 
            // trackingTimer
            // 
            this.trackingTimer.Enabled = true;
            this.trackingTimer.Interval = 1000;
            this.trackingTimer.Tick += new System.EventHandler(this.trackingTimer_Tick);
            // 
            // ProgressList
            // 
            this.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.Controls.Add(this.panelListRegion);
            this.Controls.Add(this.panelHeader);
            this.Controls.Add(this.panelFooter);
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(304, 216);
            this.Resize += new System.EventHandler(this.ProgressList_Resize);
            this.panelListRegion.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void panelListCanvas_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// items is assigned only after the images are loaded in the constructor, so a paint
			// before that draws nothing.
			if( items != null )
			{
				items.DrawAllItems( e.Graphics );
			}
		}


		private void panelHeader_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The separator and the Status caption are placed from the canvas width and the bar
			// width. With a 302 px canvas and a 100 px bar, the separator is at x = 198 and the
			// caption at x = 202, which lines up with the row bars at 198.
			System.Drawing.Rectangle r = panelHeader.ClientRectangle;
			System.Drawing.Drawing2D.LinearGradientBrush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(r, SystemColors.ControlLightLight, SystemColors.Control, 90, true);

			// Gradient fill
			e.Graphics.FillRectangle(gradientBrush, r);
			e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.SystemColors.ActiveBorder), 0, this.panelHeader.Height-1, this.panelHeader.Width, this.panelHeader.Height-1);

			// Seperator lines
			e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.SystemColors.ActiveBorder), this.panelListCanvas.ClientRectangle.Width - this.progressImage.Width - 4 , 3, this.panelListCanvas.ClientRectangle.Width - this.progressImage.Width - 4, 16);

			// Text
			e.Graphics.DrawString(Properties.Resources.ProgressList_ProcessText, this.panelHeader.Font, System.Drawing.SystemBrushes.ControlText, 2f, 3f);
			e.Graphics.DrawString(Properties.Resources.ProgressList_StatusText, this.panelHeader.Font, System.Drawing.SystemBrushes.ControlText, this.panelListCanvas.ClientRectangle.Width - this.progressImage.Width , 3f);
		}

		private void panelFooter_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Rectangle r = panelFooter.ClientRectangle;
			System.Drawing.Drawing2D.LinearGradientBrush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(r, SystemColors.ControlLight, SystemColors.Window, 90, true);
			e.Graphics.FillRectangle(gradientBrush, r);
			e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.SystemColors.ActiveBorder), 0, 0, this.panelFooter.Width, 0);

			// With the percent shown and 40 percent done, the caption reads "Text (40%)". At 100
			// or more it becomes the Text followed by the completion string. With the percent off,
			// only the Text is drawn.
			if( ShowTotalPercentValue && this.totalItem.PercentComplete < 100 )
			{
				e.Graphics.DrawString(this.totalItem.Text + " (" + this.totalItem.PercentComplete.ToString("0") + "%)", this.panelFooter.Font, System.Drawing.SystemBrushes.ControlText, 2f, 4f);
			}
			else if( ShowTotalPercentValue )
			{
				e.Graphics.DrawString(string.Format("{0} {1}", this.totalItem.Text, Properties.Resources.ProgressList_CompleteText), this.panelFooter.Font, System.Drawing.SystemBrushes.ControlText, 2f, 4f);
			}
			else
			{
				e.Graphics.DrawString(this.totalItem.Text, panelFooter.Font, System.Drawing.SystemBrushes.ControlText, 2f, 4f);
			}

			this.DrawProgressBar( e.Graphics );
		}
		
		private void DrawProgressBar( System.Drawing.Graphics graphics )
		{
			// Uses the list canvas width rather than the footer width, so the total bar sits in
			// the same column as the row bars.
			int x = panelListCanvas.Width - this.ProgressImage.Width - 4;
			int y = 3;

			graphics.DrawImage( this.ProgressImageBackground, x, y );

			// Shows the completed part by copying that fraction of the full image from its left
			// edge over the empty background. A 100 px image at 37 percent copies 37 px.
			int width = (int)((double)this.ProgressImage.Width * ((double)this.totalItem.PercentComplete / 100.0));
			int height = this.ProgressImage.Height;

			graphics.DrawImage( this.ProgressImage, new System.Drawing.Rectangle( x, y, width, height ), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel );
		}

		private void ProgressList_Resize(object sender, System.EventArgs e)
		{
			// Repaints the header, footer and rows, since their positions depend on the control's
			// size.
			this.Refresh();
		}

		#endregion

		#region Properties

		public ProgressListItemCollection Items
		{
			get{ return items; }
		}

		public System.Drawing.Graphics ListCanvasGraphics
		{ 
			// Each get creates a new Graphics on the canvas, and the caller owns it.
			get{ return panelListCanvas.CreateGraphics(); }
		}

		/// <summary>
		/// Used by the collection to set the canvas height and to measure row positions.
		/// </summary>
		internal System.Windows.Forms.Panel ListCanvas
		{
			get{ return panelListCanvas; }
		}

		/// <summary>
		/// Used by the collection to read and set the scroll position.
		/// </summary>
		internal System.Windows.Forms.Panel ListCanvasRegion
		{
			get{ return panelListRegion; }
		}

        /// <summary>
        /// The bitmap setters only swap the reference; nothing is repainted until the next draw
        /// reads the new image.
        /// </summary>
        public Bitmap ProgressImagePending
		{
			get
			{
				return progressImagePending;
			}
			set 
			{
				progressImagePending = value;
			}
		}

		public Bitmap ProgressImageBackground
		{
			get
			{
				return progressImageBackground;
			}
			set 
			{
				progressImageBackground = value;
			}
		}

		public Bitmap ProgressImageCanceled
		{
			get
			{
				return progressImageCanceled;
			}
			set 
			{
				progressImageCanceled = value;
			}
		}

		public Bitmap ProgressImageError
		{
			get
			{
				return progressImageError;
			}
			set 
			{
				progressImageError = value;
			}
		}

		public Bitmap ProgressImage
		{
			get
			{
				return progressImage;
			}
			set 
			{
				progressImage = value;
			}
		}

		public bool ShowTotalPercentValue
		{
			get
			{
				return showTotalPercentValue;
			}
			set
			{
				showTotalPercentValue = value;
				// The footer is repainted at once because the caption format depends on this flag.
				this.panelFooter.Refresh();
			}
		}

		internal StatusChangeBehaviour ItemStatusChangeBehaviour
		{
			set
			{
				this.m_ItemStatusChangeBehaviour = value;
			}
			get
			{
				return m_ItemStatusChangeBehaviour;
			}
		}

		/// <summary>
		/// Setting this item's percent or text repaints the footer through the handlers wired in
		/// the constructor.
		/// </summary>
		public ProgressListItem TotalItem
		{
			get{ return  totalItem; }
		}

		#endregion

		private void totalItem_OnProgressChanged(object sender, System.EventArgs e)
		{
			// With the percent caption shown, the whole footer is repainted so the number updates.
			// Otherwise only the bar is redrawn straight onto the footer, leaving the caption as
			// it is.
			if(showTotalPercentValue)
			{
				this.panelFooter.Refresh();
			}
			else
			{
				using( System.Drawing.Graphics graphics = this.panelFooter.CreateGraphics() )
				{
					this.DrawProgressBar( graphics );
				}
			}
		}

		private void panelListCanvas_SizeChanged(object sender, System.EventArgs e)
		{
			// The canvas height changes whenever rows are added or removed, so the whole control
			// is repainted.
			this.Refresh();
		}

		private void trackingTimer_Tick(object sender, System.EventArgs e)
		{
			// With the timer at 1000 ms, one pass through the 15 counter values takes 15 seconds.
			trackCount++;
			if( this.trackCount >= 15 )
			{
				trackCount = 0;
			}

			using(System.Drawing.Graphics graphics = this.panelListCanvas.CreateGraphics())
			{
				// Only rows in the Tracking state are redrawn; all other rows keep their last
				// drawing.
				items.DrawTrackingItems( graphics, trackCount);
			}
		}

		public ZALLETIA.Products.Platform.ProgressReporting.ProgressReporter ProgressReporter
		{
			get
			{
				return m_ProgressReporter;
			}
			set
			{
				// Teardown runs only when a different reporter is being replaced, including by
				// null as in Dispose: tasks are detached, rows removed and the percent handler
				// unhooked.
				if( m_ProgressReporter != null && m_ProgressReporter != value )
				{
					foreach( ProgressListItem item in this.items )
					{
						if( item.TaskReport != null )
						{
							item.TaskReport = null;
						}
					}
					// Removes every row, including rows added directly through Items rather than
					// from the reporter.
					this.items.Clear();
					this.m_ProgressReporter.PercentCompleteChanged -= new EventHandler( m_ProgressReporter_PercentCompleteChanged );
				}

				this.m_ProgressReporter = value;
			
				if( this.m_ProgressReporter != null )
				{
					for( int i = 0; i < this.m_ProgressReporter.TaskCount; i++ )
					{
						TaskReport taskReport = this.m_ProgressReporter.GetTask( i );
						// AddItem returns the new row's index, which the indexer uses to get the
						// created item so it can be bound to its task.
						ProgressListItem item = this.items[ this.Items.AddItem( taskReport.Name ) ];
						item.TaskReport = taskReport;
					}
					this.m_ProgressReporter.PercentCompleteChanged +=new EventHandler(m_ProgressReporter_PercentCompleteChanged);
				}
			}
		}

		private void m_ProgressReporter_PercentCompleteChanged(object sender, EventArgs e)
		{
			// The cast to int drops any fractional part of the reporter's value before the footer
			// shows it.
			this.TotalItem.PercentComplete = (int) this.m_ProgressReporter.PercentComplete;
		}

		private void progressTaskReport_PercentChanged(object sender, EventArgs e)
		{
		}

		private void taskReport_StatusChanged(object sender, EventArgs e)
		{
		}
	}
}
