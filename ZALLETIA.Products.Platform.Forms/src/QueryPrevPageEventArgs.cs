/*
 * Carries a WizardPage through an event; handlers can read or replace PrevPage, which starts as
 * the page given at construction.
 */
using System;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Summary description for QueryPrevPageEventArgs.
	/// </summary>
	public class QueryPrevPageEventArgs : System.EventArgs
	{
		private WizardPage prevPage;

		public QueryPrevPageEventArgs( WizardPage prevPageInit )
		{
			prevPage = prevPageInit;
		}

		public WizardPage PrevPage
		{
			get
			{
				return prevPage;
			}
			set
			{
				prevPage = value;
			}
		}
	}
}
