/*
 * Provides the COM property page that ArcMap's renderer property pages use to edit a
 * CAPointClusterRenderer. The host calls Applies to decide whether to offer the page, SetObjects
 * to pass in the map, the layer and the renderer, and Activate to get the window handle of the
 * wrapped frmCAPointClusterRenderer form. The renderer found by SetObjects is stored in m_pRend.
 * Apply sends it through QueryObject to the form's InitRenderer. A preview bitmap loaded from the
 * "ClusterRenderer" resources becomes a GDI handle once in the constructor, and the finalizer
 * releases it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;
using System.Diagnostics;
using System.IO;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.ClusterRenderer
{
    /// <summary>
    /// Property page that allows a user to update and change
    /// a CAPointClusterRenderer.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3EED907B-6135-4386-9CD0-5F4794846139")]
    [ProgId("CrimeAnalyst.PointClusterRendererPropertyPage")]
    [ComVisible(true)]
    public class CAPointClusterRendererPropertyPage : IComPropertyPage, IComEmbeddedPropertyPage, IRendererPropertyPage
    {
        #region Private Members
        private const string c_resources = "ClusterRenderer";
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        private frmCAPointClusterRenderer m_PropertyPage;
        private IFeatureRenderer m_pRend;
        /// <summary>
        /// Kept as a long but exposed as an int through Priority; the constructor sets it to 111.
        /// </summary>
        private long m_Priority;
        private Bitmap m_Bitmap;
        /// <summary>
        /// GDI handle made from m_Bitmap. It stays zero when no bitmap resource was loaded, and
        /// PreviewImage then returns 0.
        /// </summary>
        IntPtr m_hBitmap;
        #endregion

        #region COM Registration Function(s)
        /// <summary>
        /// Frees the handle made by Bitmap.GetHbitmap; the garbage collector does not release such
        /// GDI handles.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Adds the class to the renderer property page component category so that ArcMap can list
        /// it.
        /// </summary>
        [ComRegisterFunction()]
        public static void Reg(string regKey)
        {
            RendererPropertyPages.Register(regKey);
        }

        [ComUnregisterFunction()]
        public static void Unreg(string regKey)
        {
            RendererPropertyPages.Unregister(regKey);
        }

        #endregion

        #region Constructor

        public CAPointClusterRendererPropertyPage()
        {
            m_PropertyPage = new frmCAPointClusterRenderer();
            m_Priority = 111L;

            try
            {
                // The as-cast gives null when the resource is missing or is not a Bitmap. Only an
                // exception thrown by GetResource reaches the catch, which logs the message and
                // leaves m_Bitmap null.
                m_Bitmap = (_resourceManager.GetResource(c_resources, "pbxRendererImage") as Bitmap);
            }
            catch (Exception e) {
                Trace.WriteLine(e.Message,"Invalid Bitmap");
            }

            if (m_Bitmap != null)
            {
                m_hBitmap = m_Bitmap.GetHbitmap();
            }
        }

        /// <summary>
        /// The zero check skips DeleteObject when no bitmap handle was ever created.
        /// </summary>
        ~CAPointClusterRendererPropertyPage()
        {
            if (m_hBitmap.ToInt32() != 0)
                DeleteObject(m_hBitmap);
        }
        #endregion

        #region IComPropertyPage Members

        public int Height
        {
            get { return m_PropertyPage.Height; }
        }

        public string HelpFile
        {
            get
            {
                // Builds the path as <install path>\Help\<value of the CrimeAnalyst "Helpfile"
                // resource>.
                string strInstallLocation = CAUtility.GetInstallPath();
                string helpFolderLocation = Path.Combine(strInstallLocation, "Help");
                string helpPath = Path.Combine(helpFolderLocation, (_resourceManager.GetResource("CrimeAnalyst", "Helpfile") as string));
                return helpPath;
            }
        }

        public bool IsPageDirty
        {
            get { return m_PropertyPage.IsDirty; }
        }

        public IComPropertyPageSite PageSite
        {
            set { m_PropertyPage.PageSite = value; }
        }

        public int Priority
        {
            get
            {
                return (int)m_Priority;
            }
            set
            {
                m_Priority = value;
            }
        }

        public string Title
        {
            get { return m_PropertyPage.Name; }
            set { m_PropertyPage.Name = value; }
        }

        public int Width
        {
            get { return m_PropertyPage.Width; }
        }

        public int Activate()
        {
            // ArcMap embeds the form through this handle. Reading Handle creates the form's window
            // if it does not exist yet.
            return m_PropertyPage.Handle.ToInt32();
        }

        /// <summary>
        /// Reads the set from its start until it finds the first object that implements
        /// IFeatureRenderer, and answers only whether that object is a CAPointClusterRenderer.
        /// Later renderers are ignored. For example, the set {map, layer, a simple renderer} gives
        /// false, and a set with no renderer at all also gives false.
        /// </summary>
        public bool Applies(ESRI.ArcGIS.esriSystem.ISet objects)
        {
            object obj = null;

            if (objects.Count <= 0)
                return false;

            objects.Reset();
            obj = objects.Next();

            while (!(obj is IFeatureRenderer))
            {
                obj = objects.Next();
                if (obj == null)
                    return false;
            }

            return (obj is CAPointClusterRenderer);
        }

        public void Apply()
        {
            QueryObject(m_pRend);
        }

        public void Cancel() { }

        public void Deactivate() { }

        /// <summary>
        /// Every control maps to the same help topic.
        /// </summary>
        public int get_HelpContextID(int controlID)
        {
            return 4001;
        }

        public void Hide()
        {
            m_PropertyPage.Hide();
        }

        /// <summary>
        /// Walks every object in the set; when several objects of one kind are present, the last
        /// one wins. The form is initialised only when a map, a geo-feature layer and a renderer
        /// were all found. Otherwise m_pRend may still change while the form keeps its earlier
        /// contents.
        /// </summary>
        public void SetObjects(ESRI.ArcGIS.esriSystem.ISet objects)
        {
            object obj = null;
            
            if (objects.Count <= 0)
                return;

            objects.Reset();
            obj = objects.Next();

            IMap pmap = null;
            IGeoFeatureLayer gfl = null;

            while (obj != null)
            {
                #region Check for Map

                if (obj is IMap)
                {
                    pmap = (obj as IMap);
                }

                #endregion

                #region Check for GeoFeatureLayer

                if (obj is IGeoFeatureLayer)
                {
                    gfl = (obj as IGeoFeatureLayer);
                }

                #endregion

                #region Check for IFeatureRenderer

                if (obj is IFeatureRenderer)
                {
                    m_pRend = (obj as IFeatureRenderer);
                }

                #endregion

                obj = objects.Next();
            }

            if ((pmap != null) & (gfl != null) & (m_pRend != null))
            {
                // The as-cast passes null to the form if the renderer does not implement
                // ICAPointClusterRenderer.
                m_PropertyPage.InitControls((m_pRend as ZALLETIA.CrimeAnalyst.Core.ICAPointClusterRenderer), pmap, gfl);
            }
        }

        public void Show()
        {
            m_PropertyPage.Show();
        }

        #endregion

        #region IComEmbedededPropertyPage Members

        /// <summary>
        /// Returns the given object when it already is a CAPointClusterRenderer; otherwise it
        /// returns a new one, so the page always edits a renderer of its own kind.
        /// </summary>
        public object CreateCompatibleObject(object kind)
        {
            IFeatureRenderer pRend = null;

            if ((kind is (CAPointClusterRenderer)) & (kind != null))
            {
                pRend = (IFeatureRenderer)kind;
            }
            else
            {
                pRend = new CAPointClusterRenderer();
            }

            return pRend;
        }

        /// <summary>
        /// Only a CAPointClusterRenderer is handed to the form; any other object, including null,
        /// is ignored.
        /// </summary>
        public void QueryObject(object theObject)
        {
            IFeatureRenderer pRend = null;

            if ((theObject is (CAPointClusterRenderer)) & (theObject != null))
            {
                pRend = (IFeatureRenderer)theObject;

                m_PropertyPage.InitRenderer((pRend as ZALLETIA.CrimeAnalyst.Core.ICAPointClusterRenderer));
            }
        }
        #endregion

        #region IRendererPropertyPage Members
        /// <summary>
        /// Explicit interface member whose value comes from ClassID1. That UID is given by the
        /// ProgId in this class's ProgId attribute, while RendererClassID below names the
        /// renderer's ProgId.
        /// </summary>
        ESRI.ArcGIS.esriSystem.UID ESRI.ArcGIS.CartoUI.IRendererPropertyPage.ClassID
        {
            get { return this.ClassID1; }
        }

        public ESRI.ArcGIS.esriSystem.UID ClassID1
        {
            get
            {
                UID id = new UIDClass();
                id.Value = "CrimeAnalyst.PointClusterRendererPropertyPage";
                return id;
            }
        }

        public string Description
        {
            get { return (_resourceManager.GetResource(c_resources, "Description") as string); }
        }

        public string Name
        {
            get { return (_resourceManager.GetResource(c_resources, "Name") as string); }
        }

        public int PreviewImage
        {
            // Returns the GDI bitmap handle as an int for the host's preview, or 0 when no bitmap
            // was loaded.
            get { return m_hBitmap.ToInt32(); }
        }

        public ESRI.ArcGIS.esriSystem.UID RendererClassID
        {
            get {
                UID id = new UIDClass();
                id.Value = "CrimeAnalyst.PointClusterRenderer";
                return id;
            }
        }

        public string Type
        {
            get { return (_resourceManager.GetResource(c_resources, "Type") as string); }
        }

        public bool CanEdit(ESRI.ArcGIS.Carto.IFeatureRenderer obj)
        {
            // The type test also returns false for null.
            if (obj is CAPointClusterRenderer)
                return true;
            else
                return false;
        }
        #endregion
    }
}
