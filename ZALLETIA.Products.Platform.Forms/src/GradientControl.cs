/*
 * Control whose background is a linear gradient between two colours at a set angle; each property
 * setter repaints the control at once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZALLETIA.Products.Platform.Forms
{
	public class GradientControl : Control
	{
		private Color m_GradientColor1 = Color.Black;
		private Color m_GradientColor2 = Color.White;
		/// <summary>
		/// Angle in degrees, passed to the brush with angle scaling turned on.
		/// </summary>
		private int m_GradientAngle = 0;

		public int GradientAngle 
		{
			get
			{
				return m_GradientAngle;
			}
			set
			{
				m_GradientAngle = value;
				Refresh();
			}
		}

		public Color GradientColor1 
		{
			get
			{
				return m_GradientColor1;
			}
			set
			{
				m_GradientColor1 = value;
				Refresh();
			}
		}

		public Color GradientColor2 
		{
			get
			{
				return m_GradientColor2;
			}
			set
			{
				m_GradientColor2 = value;
				Refresh();
			}
		}

		/// <summary>
		/// Fills the background with a linear gradient between the two gradient colours
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) 
		{
			base.OnPaintBackground (pevent);
			// A LinearGradientBrush cannot be built from a zero-width or zero-height rectangle, so
			// a collapsed control paints only the base background.
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle,m_GradientColor1,m_GradientColor2,(float)m_GradientAngle,true);
			pevent.Graphics.FillRectangle(lgb, ClientRectangle); 
		}
	}
}
