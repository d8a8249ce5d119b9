/*
 * Command for the data clock page layout tied to the legend, whose element name is read from
 * resources when the command is built. OnCreate must receive an AxPageLayoutControl hook before
 * the layout can be reached. OnClick hands off to OpenLegendProperties. CACmdDCLegend_OnApply
 * finds the legend element by that name, activates it on the screen display, refreshes its map
 * surround and then redraws the whole layout. Enabled returns false, so the host presents the
 * command as disabled.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// A command to open the legend properties of the data clock.
    /// </summary>
    [Guid("a7129675-dc5f-4210-a608-5479cd1579c7")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class CACmdDCLegend : ICommand
    {
        #region Private Constants
        /// <summary>
        /// Resource set for this command's strings; shared titles and help come from
        /// "CrimeAnalyst".
        /// </summary>
        private const string c_resources = "DataClock";
        #endregion
        #region Private Variables
        /// <summary>
        /// Stored only by OnCreate; CACmdDCLegend_OnApply dereferences it inside its try block.
        /// </summary>
        private AxPageLayoutControl m_pageLayout;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        /// <summary>
        /// Legend element name, read once in the constructor; CACmdDCLegend_OnApply looks up the
        /// element with it.
        /// </summary>
        private string m_legendName;
        #endregion
        #region Constructors
        public CACmdDCLegend()
        {
            m_legendName = (String)_resourceManager.GetResource(c_resources, "LegendCaption");
        }
        #endregion
        #region Destructors
        ~CACmdDCLegend()
        {
            m_pageLayout = null;
        }
        #endregion
        #region Main Methods
        /// <summary>
        /// Open the ArcGIS legend editor
        /// </summary>
        public void OnClick()
        {
            OpenLegendProperties();
        }
        #endregion
        #region Overridden Class Methods
        public string Message
        {
            get { return (string)_resourceManager.GetResource(c_resources, "DCProperties_Message"); }
        }
        public int Bitmap
        {
            get { return 0; }
        }
        public void OnCreate(object hook)
        {
            // Any hook other than a page layout control leaves the field null and shows a notice
            // instead.
            if (hook is AxPageLayoutControl)
                m_pageLayout = (AxPageLayoutControl)hook;
            else
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "DCProperties_Available"),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        public string Caption
        {
            get { return (string)_resourceManager.GetResource(c_resources, "DCProperties_Caption"); }
        }
        public string Tooltip
        {
            get { return (string)_resourceManager.GetResource(c_resources, "DCProperties_Tooltip"); }
        }
        public int HelpContextID
        {
            get { return 0; }
        }
        public string Name
        {
            get { return (string)_resourceManager.GetResource(c_resources, "DCProperties_Name"); }
        }
        public bool Checked
        {
            get { return false; }
        }
        public bool Enabled
        {
            // Returns false unconditionally, so the host shows the command disabled.
            get { return false; }
        }
        public string HelpFile
        {
            get { return (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"); }
        }
        public string Category
        {
            get { return (string)_resourceManager.GetResource("CrimeAnalyst", "Ext_Category"); }
        }
        #endregion
        /// <summary>
        /// Finds the named legend, redraws its surround, then refreshes the whole layout; errors
        /// are shown in a message box rather than rethrown.
        /// </summary>
        private void CACmdDCLegend_OnApply()
        {
            IElement element = null;
                IMapSurroundFrame mapSurroundFrame = null;
            try
            {
                // The 1 requests the first element carrying that name; the result is null when no
                // element matches.
                element = m_pageLayout.FindElementByName(m_legendName, 1);
                if ((element != null))
                {
                    // Assumes the named element is a map surround frame; any other element type
                    // throws an InvalidCastException that the catch below reports.
                    mapSurroundFrame = (IMapSurroundFrame)element;
                    // Activating the element against the screen display comes before the surround
                    // refresh so the legend draws with current display settings.
                    element.Activate(m_pageLayout.ActiveView.ScreenDisplay);
                    mapSurroundFrame.MapSurround.Refresh();
                }

                // Runs whether or not the legend was found, redrawing every draw phase of the
                // layout.
                m_pageLayout.Refresh(esriViewDrawPhase.esriViewAll, null, null);
            }
            catch (Exception exc)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " 
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" 
                    + exc.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Clears the local references on both success and failure.
                element = null;
                mapSurroundFrame = null;
            }
        }
        #region COM Register / Unregister
        /// <summary>
        /// Required method for ArcGIS Component Category registration - 
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            // Adds the class to the ArcMap command category during COM registration.
            MxCommands.Register(regKey);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComUnregisterFunction()]
        private static void Unreg(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion
    }
}
