/*
 * Carries an availability flag through an event; handlers can read or overwrite IsAvailable, which
 * starts as the constructor's value.
 */
using System;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Summary description for QueryAvailableEventArgs.
	/// </summary>
	public class QueryAvailableEventArgs : System.EventArgs
	{
		private bool isAvailable;

		public QueryAvailableEventArgs( bool isAvailableInit )
		{
			isAvailable = isAvailableInit;
		}

		public bool IsAvailable
		{
			get
			{
				return isAvailable;
			}
			set
			{
				isAvailable = value;
			}
		}
	}
}
