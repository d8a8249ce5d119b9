using System.ComponentModel;

namespace ZALLETIA.Products.Platform.Forms
{
	/// <summary>
	/// Raised before a wizard page is left for <see cref="NextPage"/>; a handler sets Cancel to stay on the page.
	/// </summary>
	public class BeforePageLeaveEventArgs : CancelEventArgs
	{
		private WizardPage nextPage;

		public BeforePageLeaveEventArgs( WizardPage nextPageInit )
		{
			nextPage = nextPageInit;
		}

		public WizardPage NextPage
		{
			get
			{
				return nextPage;
			}
		}
	}
}
