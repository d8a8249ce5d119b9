/*
 * Registers a COM extension with the ArcGIS GxExtensions category; at startup it treats the host's
 * initialization data as the application and passes it to GPUtility to add the crime toolbox,
 * showing any failure in a message box.
 */
namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	using System;
	using System.Runtime.InteropServices;
    using System.Windows.Forms;
    
    using ESRI.ArcGIS.ADF.CATIDs;
    using ESRI.ArcGIS.Framework;
    using ESRI.ArcGIS.esriSystem;

    using ZALLETIA.CrimeAnalyst.Core;

    [Guid("505FF25E-3F42-4449-A85E-94825813D822")]
	[ClassInterface(ClassInterfaceType.None)]   
			 
	public class CAGPArcCatExt		: IExtension
	{
		#region COM Registration Function(s)
				
		[ComRegisterFunction()]
		private static void Reg(string regKey)
		{
			// Adds this class to the GxExtensions component category under the given registry key;
			// Unreg removes it again.
			GxExtensions.Register(regKey);			
		}
        
		[ComUnregisterFunction()]
        private static void Unreg(string regKey)
		{
			GxExtensions.Unregister(regKey);
		}
		#endregion

		#region IExtension Members

        public string Name
        {
            get
            {
                return "CrimeAnalystGPExtension";
            }
        }

        public void Shutdown()
		{
			// Do Nothing						
		}

        public void Startup(ref object initializationData)
		{
			try
			{
                // If the host passes anything other than an IApplication, this cast throws and the
                // catch below handles it.
                IApplication application = (IApplication)initializationData;
                // Now add geoprocessing tools
                GPUtility.AddCrimeToolBox(ref application);                
			}
			catch(Exception e)
			{
				// Any exception is shown instead of rethrown, so the host keeps running, only
				// without the toolbox.
				MessageBox.Show(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString(), CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
			}			
		}
		#endregion
	}
}
