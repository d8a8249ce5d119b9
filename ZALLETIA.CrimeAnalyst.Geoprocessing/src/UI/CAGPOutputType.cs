/*
 * A two-option radio-button parameter control registered for COM. Initialize lets the base class
 * set up the editor first, then sets the two option labels from the "Geoprocessing" resource set.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.esriSystem;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6872B325-BF7A-4940-AF31-A614E2867F93")]
    [ProgId("CrimeAnalyst.CAGPOutputType")]
    public class CAGPOutputType : CAGPDualRadioButtonBase
    {
        private const string c_resources = "Geoprocessing";

        override public void Initialize(IMdElementEditor editor, string propname, string dependencies)
        {
            base.Initialize(editor, propname, dependencies);

            // The labels are set after base.Initialize, so resource text replaces anything the
            // base may have set.
            Option1Text = (string)CAResourceManager.Instance.GetResource(c_resources, "OutputType_Option1Text");
            Option2Text = (string)CAResourceManager.Instance.GetResource(c_resources, "OutputType_Option2Text");
        }

        /// <summary>
        /// Applies the "$this" entries from this type's resources and sets the control's Name,
        /// suspending layout while it does so.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPOutputType));
            this.SuspendLayout();
            // 
            // CAGPOutputType
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "CAGPOutputType";
            this.ResumeLayout(false);
        }


    }
}
