namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

    using ZALLETIA.CrimeAnalyst.Core;

    /// <summary>
    /// Dual option for displaying two options for the classification method
    /// </summary>
    ///
    [Guid("3BB560ED-384F-4993-8CB7-E4F7EAB0AB67"), ProgId("CrimeAnalyst.CAGPClassificationMethod")]
	[ClassInterface(ClassInterfaceType.None)]	
	public class CAGPClassificationMethod	: CAGPDualRadioButtonBase
	{
        /// <summary>
        /// The name of the Custom Resources BundleResource to which I belong
        /// </summary>
        private const string c_resources = "Geoprocessing";

        /// <summary>
        /// Passes the values from the previous framework down to this 
        /// control so that it can be set up from the extended parameter values
        /// saved in the script.

        /// In most cases the only value you need pass up to the previous framework layer is
        /// the parameter value.
        /// </summary>
        /// <param name="editor">The multidimension editor for this control.</param>
        /// <param name="propname">The name of the property in the document for the value of this control - mean sto be PARAMETER.</param>
        /// <param name="dependencies">The dependencies of this control (description, datatype, value).</param>
        public override void Initialize(ESRI.ArcGIS.GeoprocessingUI.IMdElementEditor editor, string propname, string dependencies)
        {
            // The base call runs first, since the option texts set below would otherwise be set
            // before the base control is prepared.
            base.Initialize (editor, propname, dependencies);

            // Set the option texts
            Option1Text = (string)CAResourceManager.Instance.GetResource(c_resources, "ClassificationMethod_Option1Text");
            // The resource value is cast to string, so a missing or non-string entry gives null or
            // an invalid cast exception here.
            Option2Text = (string)CAResourceManager.Instance.GetResource(c_resources, "ClassificationMethod_Option2Text");
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // CAGPClassificationMethod
            //
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPClassificationMethod));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            Name = "CAGPClassificationMethod";
            ResumeLayout(false);
        }
    }
}
