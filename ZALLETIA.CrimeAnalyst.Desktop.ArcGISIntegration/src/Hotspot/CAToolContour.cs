/*
 * ArcMap tool, registered as an Mx command, that turns a mouse click in data view into a map point
 * and hands it to CAContourEvents.OnContourSelected. When ArcMap deactivates the tool, it calls
 * CAContourEvents.OnToolDeactivated instead. OnCreate captures the hosting application, and each
 * click uses it to reach the document's active view and the display transformation. Each click and
 * each deactivation uses a new CAContourEvents instance. Caption, message, tooltip and name come
 * from the "Contour" resource section. The other ITool callbacks do nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Hotspot
{
    [Guid("fa2904d3-8271-487d-90c4-62f74db3ec99")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CAToolContour : ESRI.ArcGIS.SystemUI.ICommand, ESRI.ArcGIS.SystemUI.ITool
    {
        private const string c_resources = "Contour";
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        /// <summary>
        /// Set only when the hook is an ArcMap application. If it stays null, OnMouseDown fails at
        /// m_app.Document and its catch shows the error message.
        /// </summary>
        private IApplication m_app;
        
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            MxCommands.Register(regKey);
        }

        [ComUnregisterFunction()]
        private static void Unreg(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion

        /// <summary>
        /// Signatures of the two CAContourEvents methods that this tool calls.
        /// </summary>
        public delegate void ContSelEventHandler(IPoint mapPoint);
        public delegate void ToolDeactivateEventHandler();

        #region Constructor, Destructor

        public CAToolContour()
        {
        }

        /// <summary>
        /// The finalizer only drops the application reference.
        /// </summary>
        ~CAToolContour()
        {
            m_app = null;
        }

        #endregion

        #region ICommand Members

        public void OnClick()
        {
        }

        public string Message
        {
            get
            {
                return (_resourceManager.GetResource(c_resources, "ToolContour_Message") as string);
            }
        }
       
        public int Bitmap
        {
            // 0 supplies no bitmap for the tool's button.
            get { return 0; }
        }

        /// <summary>
        /// In any other host, a message says the tool is unavailable and m_app stays null.
        /// </summary>
        public void OnCreate(object hook)
        {
            if (hook is IMxApplication)
                m_app = (IApplication)hook;
            else
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "ToolContour_Available") as string, _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
            }

        }
      
        public string Caption
        {
            get { return (_resourceManager.GetResource(c_resources, "ToolContour_Caption") as string); }
        }
      
        public string Tooltip
        {
            get
            {
               return (_resourceManager.GetResource(c_resources, "ToolContour_Tooltip") as string);
            }
        }
      
        public int HelpContextID
        {
            get { return 2064; }
        }
      
        public string Name
        {
            get
            {
                return (_resourceManager.GetResource(c_resources, "ToolContour_Name") as string);
            }
        }
      
        public bool Checked
        {
            get { return false; }
        }
      
        public bool Enabled
        {
            get { return true; }
        }
      
        public string HelpFile
        {
            get
            {
                string strInstallLocation = CAUtility.GetInstallPath();
                string helpFolderLocation = System.IO.Path.Combine(strInstallLocation, "Help");
                string helpPath = System.IO.Path.Combine(helpFolderLocation, (_resourceManager.GetResource("CrimeAnalyst", "Helpfile") as string));
                return helpPath;
            }
        }
      
        public string Category
        {
            get
            {
                return (_resourceManager.GetResource("CrimeAnalyst", "Ext_Category") as string);
            }
        }
        
        #endregion

        #region ITool Members

      
        public void OnMouseDown(int button, int shift, int x, int y)
        {
            IPoint mapPoint = null;
            IMxApplication pmxApp = null;
            IActiveView pactView = null;
            IMxDocument pmxDoc = null;

            try
            {
                pmxApp = ((IMxApplication)m_app);
                pmxDoc = ((IMxDocument)m_app.Document);
                pactView = pmxDoc.ActiveView;

                // The active view is the map in data view and a page layout in layout view. In
                // layout view the click is dropped after a message.
                if (!(pactView is IMap))
                {
                    MessageBox.Show(_resourceManager.GetResource(c_resources, "MapView") as string, _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
                    return;
                }

                // Converts the device pixel coordinates x and y from the mouse event into map
                // units, using the application display's transformation.
                mapPoint = pmxApp.Display.DisplayTransformation.ToMapPoint(x, y);

                CAContourEvents contEvents = new CAContourEvents();

                ContSelEventHandler contSelected = new ContSelEventHandler(contEvents.OnContourSelected);

                contEvents.OnContourSelected(mapPoint);
            }
            catch (Exception exc)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") as string + " " +
                _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
            }
            finally
            {
                pmxApp = null;
                mapPoint = null;
                pactView = null;
                pmxDoc = null;
            }

        }

      
        public void OnMouseUp(int button, int shift, int x, int y)
        {
            //Empty Function
        }

      
        public void OnKeyDown(int keyCode, int shift)
        {
            //Empty Function
        }
      
        public void OnKeyUp(int keyCode, int shift)
        {
            //Empty Function
        }
      
        public void OnMouseMove(int button, int shift, int x, int y)
        {
            //Empty Function
        }

      
        public int Cursor
        {
            // Handle of the standard cross cursor, converted to an int for ArcMap.
            get { return System.Windows.Forms.Cursors.Cross.Handle.ToInt32(); }
        }
      
        public bool OnContextMenu(int x, int y)
        {
            // Returning false leaves the context menu to ArcMap.
            return false;
        }
      
        /// <summary>
        /// Notifies the contour events first, then returns true so that ArcMap may switch to
        /// another tool.
        /// </summary>
        public bool Deactivate()
        {
            CAContourEvents contEvents = new CAContourEvents();

            ToolDeactivateEventHandler toolDeactivate = new ToolDeactivateEventHandler(contEvents.OnToolDeactivated);

            contEvents.OnToolDeactivated();

            return true;
        }
      
        public void Refresh(int hdc)
        {
            //Empty Function
        }
      
        public void OnDblClick()
        {
            //Empty Function
        }
        #endregion
    }
}
