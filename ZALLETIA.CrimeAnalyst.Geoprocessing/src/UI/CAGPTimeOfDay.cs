/*
 * A COM-registered time-of-day entry control that reuses CAGPStartEndTimeEntryBase and changes
 * only its check-box caption. Initialize loads that caption from the Geoprocessing resource group
 * after the base setup.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Output;

using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Tools;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// ClassInterfaceType.None means COM sees no generated class interface, and the ProgId and Guid
    /// give the class its registry identity.
    /// </summary>
    [ProgId("CrimeAnalyst.CAGPTimeOfDay")]
    [Guid("27DBB559-ACE1-457f-BEFD-4EE1CBF953DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CAGPTimeOfDay : CAGPStartEndTimeEntryBase
    {
        #region Overriden methods

        public override void Initialize(ESRI.ArcGIS.GeoprocessingUI.IMdElementEditor editor, string propname, string dependencies)
        {
            // This is called before CheckBoxText is set, so the resource text replaces any caption
            // the base class assigns.
            base.Initialize(editor, propname, dependencies);
            //Initialize with current resources
            CheckBoxText = (string)CAResourceManager.Instance.GetResource("Geoprocessing", "TimeOfDay_CheckBoxText");
        }
        #endregion

        #region Designer

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPTimeOfDay));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "CAGPTimeOfDay";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
