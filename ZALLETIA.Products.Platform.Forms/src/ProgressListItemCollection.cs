/*
 * Holds the rows of a ProgressList and paints them onto its list canvas, each row 20 px tall at y
 * = index × 20. The insert and remove hooks subscribe to each item's progress and text events and
 * resize the canvas to fit the rows. A progress event redraws only that row's bar. A text event
 * redraws the whole row and may first scroll it into view. The bar column and images come from the
 * owning list, and the list's timer drives DrawTrackingItems for rows in the tracking state.
 */
using System;
using System.Drawing;
using System.Collections;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Collection of the items drawn on a ProgressList.
	/// </summary>
	public class ProgressListItemCollection : System.Collections.CollectionBase
	{
		private const int ItemHeight = 20;
		/// <summary>
		/// Vertical offset of the bar inside its 20 px row.
		/// </summary>
		private const int Padding = 2;
		/// <summary>
		/// Also used as the right margin of the bar column, so row bars start at canvas width −
		/// image width − 4.
		/// </summary>
		private const int ItemTextXOffset = 4;
		private const int ItemTextYOffset = 4;
		private ProgressList progressList;

		public ProgressListItemCollection( ProgressList progressListInit )
		{
			this.progressList = progressListInit;
		}

		#region Public Methods

		public ProgressListItem this[ int index ]  
		{
			get  
			{
				// The `as` cast gives null for a stored value that is not a ProgressListItem.
				ProgressListItem item = List[ index ] as ProgressListItem;
				return item;
			}
			set  
			{
				List[ index ] = value;
			}
		}
	
		/// <summary>
		/// Runs after every List.Add or Insert. The value must be a ProgressListItem, because its
		/// events are subscribed here. Adding a third row sets the canvas to 3 × 20 + 2 = 62 px
		/// before the row is drawn.
		/// </summary>
		protected override void OnInsertComplete( int index, Object value )
		{
			(value as ProgressListItem).OnProgressChanged += new OnProgressChangedHandler( ProgressListItemCollection_OnProgressChanged );
			(value as ProgressListItem).OnTextChanged += new OnTextChangedHandler( ProgressListItemCollection_OnTextChanged );
			base.OnInsertComplete( index, value );
			this.progressList.ListCanvas.Height = List.Count * ProgressListItemCollection.ItemHeight + 2;
			this.DrawItem( this.progressList.ListCanvasGraphics, value as ProgressListItem, index );
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			(value as ProgressListItem).OnProgressChanged -= new OnProgressChangedHandler( ProgressListItemCollection_OnProgressChanged );
			(value as ProgressListItem).OnTextChanged -= new OnTextChangedHandler( ProgressListItemCollection_OnTextChanged );
			// Unsubscribing stops a removed item from redrawing at an index it no longer has, and
			// the canvas shrinks to fit the rows left.
			this.progressList.ListCanvas.Height = List.Count * ProgressListItemCollection.ItemHeight + 2;
		}


		public int AddItem( string text )
		{
			int index = List.Add( new ProgressListItem( text ) );
			this.DrawItem( index );

			// ProgressList uses the returned index to fetch the item it just created.
			return index;
		}

		public int AddItem( string text, bool showProgressMessage )
		{
			int index = List.Add( new ProgressListItem( text, showProgressMessage ) );
			this.DrawItem( index );

			return index;
		}

		public void EnsureItemIsVisible( int index )
		{
			// Row 10 spans 200 to 220 px.
			int itemTop = index * ProgressListItemCollection.ItemHeight;
			int itemBottom = (index + 1) * ProgressListItemCollection.ItemHeight;
			
			System.Drawing.Point currentScrollPosition = progressList.ListCanvasRegion.AutoScrollPosition;
			int containerHeight = progressList.ListCanvasRegion.Height;

			// AutoScrollPosition reports negative offsets, hence Abs. With a 100 px region
			// scrolled 50 px, row 10 fails the lower test (50 < 220 − 100 = 120). It is scrolled
			// to 180, which keeps the row above it in view too.
			if( System.Math.Abs(currentScrollPosition.Y) > itemTop || System.Math.Abs(currentScrollPosition.Y) < itemBottom - containerHeight )
			{
				System.Drawing.Point newScrollPosition = new Point( 0, itemTop - ProgressListItemCollection.ItemHeight );
				this.progressList.ListCanvasRegion.AutoScrollPosition = newScrollPosition;
			}
		}

		public void ClearItems()
		{
			this.List.Clear();
			// Refresh repaints the whole control, so the canvas shows no stale rows after the
			// clear.
			this.progressList.Refresh();
		}

		#endregion

		#region Private Methods

		private void ProgressListItemCollection_OnProgressChanged( object sender, EventArgs e )
		{
			// The row's position in the list gives its y offset, so a reorder changes where the
			// bar is drawn.
			int index = this.List.IndexOf( sender );
			this.DrawItemProgressBar( this.progressList.ListCanvasGraphics, (sender as ProgressListItem), index );
		}

		public void DrawItem( int index )
		{
			// Draws on a fresh canvas Graphics, outside any Paint event.
			System.Drawing.Graphics graphics = this.progressList.ListCanvasGraphics;
			ProgressListItem item = (this.List[ index ] as ProgressListItem);
			this.DrawItem( graphics, item, index );
		}

		public void DrawItem( System.Drawing.Graphics graphics, ProgressListItem item, int index )
		{
			int y = ProgressListItemCollection.ItemHeight * index;

			// Draw background
			graphics.FillRectangle(System.Drawing.SystemBrushes.Window , 0, y, progressList.ListCanvas.Width, ProgressListItemCollection.ItemHeight );

			// Draw text
			System.Drawing.Brush brush = System.Drawing.Brushes.LightGray;
			// Text is blue while progressing or tracking, red on error or cancel, black when
			// complete, and light gray for any other status.
			if( item.Status == ProgressListItemStatus.Progressing || item.Status == ProgressListItemStatus.Tracking )
			{
				brush = System.Drawing.Brushes.Blue;
			}
			else if( item.Status == ProgressListItemStatus.Error || item.Status == ProgressListItemStatus.Cancelled )
			{
				brush = System.Drawing.Brushes.Red;
			}
			else if( item.Status == ProgressListItemStatus.Complete )
			{
				brush = System.Drawing.Brushes.Black;
			}

			graphics.DrawString(item.Text, this.progressList.Font, brush, ProgressListItemCollection.ItemTextXOffset, ProgressListItemCollection.ItemTextYOffset + y );
	
			// Draw progress bar
			this.DrawItemProgressBar( graphics, item, index );
		}

		private void DrawItemTracking( System.Drawing.Graphics graphics, ProgressListItem item, int index, int trackCount )
		{
			int x = progressList.ListCanvas.Width - this.progressList.ProgressImage.Width - ProgressListItemCollection.ItemTextXOffset;
			int y = (ProgressListItemCollection.ItemHeight * index) + ProgressListItemCollection.Padding;
			
			graphics.DrawImage( this.progressList.ProgressImageBackground, x, y );

			// The bar is split into ten segments, and the lit window spans five of them.
			int width = this.progressList.ProgressImage.Width / 10;
			int height = this.progressList.ProgressImage.Height;

			x += (width * trackCount);

			// With a 100 px image and trackCount 7, segments are 10 px. The window covers 20 to 70
			// px of the bar and copies the same span of the full image, so each tick slides it one
			// segment to the right.
			graphics.DrawImage( this.progressList.ProgressImage, new System.Drawing.Rectangle( x - (width * 5), y, width * 5, height ), width * trackCount - (width * 5), 0, width * 5, height, System.Drawing.GraphicsUnit.Pixel );
		}

		public void DrawItemProgressBar( System.Drawing.Graphics graphics, ProgressListItem item, int index )
		{
			int x = progressList.ListCanvas.Width - this.progressList.ProgressImage.Width - ProgressListItemCollection.ItemTextXOffset;
			int y = (ProgressListItemCollection.ItemHeight * index) + ProgressListItemCollection.Padding;
			
			// Undefined, Complete, Cancelled and Error each draw their whole bitmap. Only the
			// remaining statuses get a partial bar.
			if( item.Status == ProgressListItemStatus.Undefined )
			{
				graphics.DrawImage( this.progressList.ProgressImagePending, x, y );
				return;
			}
			else if( item.Status == ProgressListItemStatus.Complete )
			{
				graphics.DrawImage( this.progressList.ProgressImage, x, y );
				return;
			}
			else if( item.Status == ProgressListItemStatus.Cancelled )
			{
				graphics.DrawImage( this.progressList.ProgressImageCanceled, x, y );
				return;
			}
			else if( item.Status == ProgressListItemStatus.Error )
			{
				graphics.DrawImage( this.progressList.ProgressImageError, x, y );
				return;
			}

			graphics.DrawImage( this.progressList.ProgressImageBackground, x, y );

			// A 100 px image at 45 percent copies the left 45 px of the full image over the empty
			// one.
			int width = (int)((double)this.progressList.ProgressImage.Width * ((double)item.PercentComplete / 100.0));
			int height = this.progressList.ProgressImage.Height;

			graphics.DrawImage( this.progressList.ProgressImage, new System.Drawing.Rectangle( x, y, width, height ), 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel );
		}

		public void DrawTrackingItems( System.Drawing.Graphics graphics, int trackCount )
		{
			for( int i = 0; i < this.Count ; i++ )
			{
				ProgressListItem item = (ProgressListItem)this[ i ];
				if( item.Status == ProgressListItemStatus.Tracking )
				{
					DrawItemTracking( graphics, item, i, trackCount );
				}
			}
		}

		public void DrawAllItems( System.Drawing.Graphics graphics )
		{
			for( int i = 0; i < this.Count; i++ )
			{	
				// Called from the canvas Paint handler, so every repaint redraws every row in
				// index order.
				DrawItem( graphics, (this[i] as ProgressListItem), i );
			}	
		}


		#endregion

		private void ProgressListItemCollection_OnTextChanged(object sender, System.EventArgs e)
		{
			int index = this.List.IndexOf( sender );
			ProgressListItem item = sender as ProgressListItem;

			// The row is scrolled into view before it is redrawn, and only when the list's
			// behaviour asks for it.
			if( item.Status == ProgressListItemStatus.Progressing || item.Status == ProgressListItemStatus.Tracking )
			{
				if( this.progressList.ItemStatusChangeBehaviour == StatusChangeBehaviour.EnsureVisibleOnProgressing )
				{
					this.EnsureItemIsVisible( index );
				}
			}
			this.DrawItem( this.progressList.ListCanvasGraphics, (sender as ProgressListItem), index );
		}
	}
}
