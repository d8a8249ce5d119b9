/*
 * Carries a completion flag through an event; handlers can read or overwrite IsComplete, which
 * starts as the constructor's value.
 */
using System;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Summary description for QueryCompleteEventArgs.
	/// </summary>
	public class QueryCompleteEventArgs : System.EventArgs
	{
		private bool isComplete;

		public QueryCompleteEventArgs( bool isCompleteInit )
		{
			isComplete = isCompleteInit;
		}

		public bool IsComplete
		{
			get
			{
				return isComplete;
			}
			set
			{
				isComplete = value;
			}
		}
	}
}
