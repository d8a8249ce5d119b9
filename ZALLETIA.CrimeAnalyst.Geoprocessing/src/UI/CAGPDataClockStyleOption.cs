using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// Dual option for displaying two options for data clock style
    /// </summary>
    ///
    [Guid("9EAFC186-667F-44af-B46D-E9AE7C489CFB"), ProgId("CrimeAnalyst.CAGPDataClockStyleOption")]
    [ClassInterface(ClassInterfaceType.None)]	
    public class CAGPDataClockStyleOption : CAGPDualRadioButtonBase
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
            // The base setup must run before the option labels are assigned, as in the
            // classification method control.
            base.Initialize (editor, propname, dependencies);

            // Set the option texts
            Option1Text = (string)CAResourceManager.Instance.GetResource(c_resources, "DataClock_StyleOption1Text");
            // Both labels come from the "Geoprocessing" bundle; a non-string resource makes this
            // cast throw during Initialize.
            Option2Text = (string)CAResourceManager.Instance.GetResource(c_resources, "DataClock_StyleOption2Text");
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // CAGPDataClockStyleOption
            //
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPDataClockStyleOption));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "CAGPDataClockStyleOption";
            this.ResumeLayout(false);
        }
    }
}
