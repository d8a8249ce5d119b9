/*
 * Loads the product licence from a file named after the localised product name, shows licence
 * messages once it is built, and reports the product as licensed when either a fixed or a
 * localised feature name is licensed.
 */
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Forms;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Core
{
	/// <summary>
	/// Licence for the Crime Analyst
	/// </summary>
	[ComVisible(false)]
	public class CALicence : ProductLicence
	{
		/// <summary>
		/// Static, so it is ready to pass to the base constructor.
		/// </summary>
		private static string _licenceName = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name") + "Licence.xml";

		private const string c_licenceFeature = "Crime Analyst";
		private readonly string _licenceFeature = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name");
		private readonly string _productName = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name");

		public CALicence()
			: base(_licenceName)
		{
			LicenceNotificationDialog.ShowLicenceMessages(_productName, this);
		}

		/// <summary>
		/// Determines if a licence feature is applicable
		/// </summary>
		public bool IsCALicenced
		{
			get
			{
				// Checking both names keeps the licence valid when the localised name differs from
				// the fixed one.
				bool someFeatureLicenced = ((this.IsFeatureLicenced(c_licenceFeature) || this.IsFeatureLicenced(_licenceFeature)));
				return someFeatureLicenced;
			}
		}

	}
}
