/*
 * Carries a WizardPage through an event; handlers can read or replace NextPage, which starts as
 * the page given at construction.
 */
using System;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Summary description for QueryNextPageEventArgs.
	/// </summary>
	public class QueryNextPageEventArgs : System.EventArgs
	{
		private WizardPage nextPage;

		public QueryNextPageEventArgs( WizardPage nextPageInit )
		{
			nextPage = nextPageInit;
		}

		public WizardPage NextPage
		{
			get
			{
				return nextPage;
			}
			set
			{
				nextPage = value;
			}
		}
	}
}
