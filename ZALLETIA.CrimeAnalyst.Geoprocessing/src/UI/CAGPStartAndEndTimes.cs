/*
 * A COM-registered start-and-end-time entry control that differs from CAGPStartEndTimeEntryBase
 * only in its check-box caption. Initialize first passes the editor, property name and
 * dependencies to the base class, then reads the caption from the shared resource manager.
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
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CrimeAnalyst.CAGPStartAndEndTimes")]
    [Guid("5A59EC78-EFA4-45fe-8BC8-8CFEC64E8557")]
    public class CAGPStartAndEndTimes : CAGPStartEndTimeEntryBase
    {
        #region Private Constants

        /// <summary>
        /// Resource group that the caption is looked up in.
        /// </summary>
        private const string c_resources = "Geoprocessing";

        #endregion

        #region Overriden Methods

        public override void Initialize(ESRI.ArcGIS.GeoprocessingUI.IMdElementEditor editor, string propname, string dependencies)
        {
            // This runs before CheckBoxText is set, so the resource caption is the value left once
            // Initialize returns. A resource that is not a string would throw on the cast.
            base.Initialize(editor, propname, dependencies);
            //Initialize with current resources
            CheckBoxText = (string)CAResourceManager.Instance.GetResource(c_resources, "StartAndEndTimes_CheckBoxText");
        }

        #endregion

        #region Designer

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPStartAndEndTimes));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "CAGPStartAndEndTimes";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
