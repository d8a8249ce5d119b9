using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Controls;
using Microsoft.Win32;
using System.Linq;
using ESRI.ArcGIS;


namespace ZALLETIA.CrimeAnalyst.Core
{
    [ComVisible(false)]
    public partial class CAUtility
    {
        /// <summary>
        /// Matches the Win32 EnumWindows callback: it receives each top-level window handle and the
        /// lParam given to EnumWindows, and returning false ends the enumeration early. EvalWindow
        /// is the method bound to it.
        /// </summary>
        public delegate bool EnumWindowsProc(Int32 hWnd, Int32 lParam);
        /// <summary>
        /// Public process-wide flag. Within this class the only write is the reset to false in
        /// UsingLocalProfile, when neither a local nor a roaming profile folder exists.
        /// </summary>
        public static bool m_configExists = false;

        /// <summary>
        /// Only six values are distinct. Every other member is an alias of one of them, so for
        /// example Folder, None, caUnknown and Workspace are all equal to CAShapefile, and a switch
        /// on any alias runs that value's case. FILEGDB and MDB both equal CAPGDB, which is why
        /// OpenWorkspace tells personal and file geodatabases apart by looking at the path, not at
        /// the enum value.
        /// </summary>
        [ComVisible(false)]
        public enum CADataTypes
        {
            CAShapefile,
            CAPGDB,
            CASDEDatabase,
            CAPGDBDataset,
            CASDEDataset,
            CAGrid,
            Shapefile = CAShapefile, ShapeFile = CAShapefile, SHP_File = CAShapefile, caShapeFile = CAShapefile, Folder = CAShapefile, Filesystem = CAShapefile,
            /// <summary>
            /// SDE_Point is listed among the shapefile aliases but takes the value CASDEDatabase,
            /// so it opens a remote database connection.
            /// </summary>
            None = CAShapefile, caUnknown = CAShapefile, Workspace = CAShapefile, TypeConnectionFile = CAShapefile, SDE_Point = CASDEDatabase,
            Personal = CAPGDB, PersonalGDB = CAPGDB, esriPersonalGDB = CAPGDB, MDB = CAPGDB, FILEGDB = CAPGDB, GeoDatabase = CAPGDB,
            SDE = CASDEDatabase, SDEGeodatabase = CASDEDatabase, esriRemoteDatabase = CASDEDatabase, caGeodatabase = CASDEDatabase, SDE_MDB = CASDEDatabase,
            /// <summary>
            /// caFeatureDataset and caFeatureDatasetInGDB map to different dataset cases: the first
            /// to the local geodatabase case and the second to the remote database case.
            /// </summary>
            caFeatureDataset = CAPGDBDataset, caFeatureDatasetInGDB = CASDEDataset, Raster = CAGrid
        }

        /// <summary>
        /// These are HTML Help command codes for the HtmlHelp import. ShowHelp(int, int) passes
        /// HH_HELP_CONTEXT so that its topic argument is read as a context id.
        /// </summary>
        const int HH_DISPLAY_TEXT_POPUP = 0x000E;
        const int HH_HELP_CONTEXT = 0x000F;
        const int HH_TP_HELP_CONTEXTMENU = 0x0010;
        const int HH_TP_HELP_WM_HELP = 0x0011;
        /// <summary>
        /// Name of the resource file that GetPanelHelpPage searches when it turns a page name into
        /// a help page path.
        /// </summary>
        const string c_panelHelpResources = "Panels";

        /// <summary>
        /// EnumWindows calls the delegate synchronously for each top-level window. The delegate
        /// object therefore only has to stay alive for the length of that call, which the local
        /// variable in GetActiveTable ensures.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int EnumWindows(EnumWindowsProc ewp, int lParam);
        /// <summary>
        /// Returns the caption length in characters without the terminating null. EvalWindow adds
        /// one to make room for that null.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int GetWindowTextLengthA(int hWnd);
        [DllImport("user32.dll")]
        static extern int GetWindowText(int hWnd, System.Text.StringBuilder title, int size);
        /// <summary>
        /// The helpFile argument is the path of the compiled help file. The meaning of data depends
        /// on command; for HH_HELP_CONTEXT it is the numeric topic id.
        /// </summary>
        [DllImport("hhctrl.ocx", SetLastError = true)]
        static extern IntPtr HtmlHelp(IntPtr hWndCaller, string helpFile, UInt32 command, int data);
        /// <summary>
        /// Starts at -1 and goes up by one for every window EvalWindow examines. Nothing in this
        /// class resets it, so it keeps counting across calls.
        /// </summary>
        private int m_Position = -1;
        /// <summary>
        /// Handle of the last caption match recorded by EvalWindow, read by GetActiveTable. If a
        /// later enumeration finds no match, the value from the earlier call stays; before any
        /// match it is 0.
        /// </summary>
        private Int64 m_hwnd;
        /// <summary>
        /// Replaced with a freshly loaded settings object on each GetSDEKeyword call.
        /// </summary>
        private static CAApplicationSettings m_appSettings;

        /// <summary>
        /// An instance is needed only for the window-lookup methods GetUserTable, GetActiveTable
        /// and EvalWindow, which share instance fields. Every other member is static.
        /// </summary>
        public CAUtility()
        {
        }

        /// <summary>
        /// SortedDictionary orders the fields by name with the default comparer and throws on
        /// duplicate names, which would happen after RemoveAll has not yet run, so the array stays
        /// unchanged.
        /// </summary>
        public static void SortFieldArray(ESRI.ArcGIS.esriSystem.IArray array)
        {
            IField field;
            SortedDictionary<string, IField> sortedDict = new SortedDictionary<string, IField>();

            // Each element must be an IField. Any other type makes the cast throw while only the
            // dictionary has been filled, so the array is not yet changed.
            for (int i = 0; i < array.Count; i++)
            {
                field = (IField)array.get_Element(i);
                sortedDict.Add(field.Name, field);
            }
            array.RemoveAll();

            // SortedDictionary with string keys uses Comparer<string>.Default, which compares by
            // the current culture. For example "ZIP", "Area" and "beat" come out as Area, beat,
            // ZIP, whereas ordinal order would be Area, ZIP, beat.
            foreach (KeyValuePair<string, IField> keyVal in sortedDict)
            {
                array.Add(keyVal.Value);
            }
        }

        public static Object DeepClone(Object orig)
        {
            // ObjectCopy makes a separate object of the same kind by persisting the original and
            // reading it back. An object the copier cannot persist makes Copy throw, and that
            // exception reaches the caller.
            IObjectCopy pCopyObj = new ObjectCopyClass();
            return pCopyObj.Copy(orig);
        }

        public static bool CheckLicence()
        {
            // A new CALicence is built on every call, and the result is just its IsCALicenced
            // property.
            CALicence clickDevCheckLicence = new CALicence();
            return (clickDevCheckLicence.IsCALicenced);
        }

        /// <summary>
        /// Layers are compared with Equals, meaning COM identity, not name.
        /// </summary>
        public static bool CheckLayerExists(ref ILayer layer, ref IMap map)
        {
            // Check is the layer, return by Add Data Box, already present in the map
            IEnumLayer mapLayers;
            ILayer laylayer;
          
            try
            {
                // A null UID enumerates layers of every type, and true descends into group layers,
                // so a layer nested in a group is found as well.
                mapLayers = map.get_Layers(null, true);
                mapLayers.Reset();
                laylayer = mapLayers.Next();
                while (laylayer != null)
                {
                    if (layer.Equals(laylayer))
                    {
                        return true;
                    }
                    laylayer = mapLayers.Next();
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Clearing the locals only drops the managed references; the COM objects are not
                // released here.
                mapLayers = null;
                laylayer = null;
            }
        }

        /// <summary>
        /// Removes each feature layer whose class has exactly the given name and whose workspace
        /// path is exactly workSpacePath; both comparisons are case-sensitive.
        /// </summary>
        public static void RemoveLayerIfPresent(string workSpacePath, string outName, IDocument doc)
        {
            // The as-cast gives null for a document that is not a map document, and the next line
            // then throws a NullReferenceException.
            IMxDocument mxd = doc as IMxDocument;
            IActiveView activeView = mxd.ActiveView;
            IMap map = activeView.FocusMap;
            // return if the map is empty
            if (map.LayerCount > 0)
            {
                     UID uid = new UIDClass();
                     uid.Value = "{40A9E885-5533-11D0-98BE-00805F7CED21}";
                     IEnumLayer enLayer = null;

                     // This interface id is the same one the combo-filling methods use for feature
                     // layers. Because of the true flag, matching layers inside group layers are
                     // removed too.
                     enLayer = map.get_Layers(uid, true);
                     enLayer.Reset();
                     IFeatureLayer lay = enLayer.Next() as IFeatureLayer;
                     while (lay != null)
                     {
                         // A layer whose data source cannot be resolved has no feature class, so
                         // ds is null and the layer is skipped without any error.
                         IDataset ds = lay.FeatureClass as IDataset;
                         if (ds != null)
                         {
                             // All three conditions must hold: the exact class name, a non-null
                             // workspace, and a workspace path string that is exactly equal, so
                             // "C:\Data" and "C:\Data\" count as different paths.
                             if ((ds.Name == outName) && (ds.Workspace != null) && (ds.Workspace.PathName == workSpacePath))
                             {
                                 map.DeleteLayer(lay);
                                 // Marshal.ReleaseComObject lowers the wrapper's reference count
                                 // on the removed layer's dataset. It is called only for layers
                                 // that were deleted from the map.
                                 Marshal.ReleaseComObject(ds);
                             }
                         }
                         lay = enLayer.Next() as IFeatureLayer;
                     }
            }
        }

        /// <summary>
        /// Callers get a compiler warning pointing them to CAResourceManager. The method still
        /// works through its own file-based lookup.
        /// </summary>
        [Obsolete("Please use CAResourceManager::GetResource()")]
        public static object GetResource(string resourceFile, string key)
        {
            ResourceManager rm;

            try
            {
                // The resource folder is the install path plus "Resources", for example "D:\Suite"
                // becomes "D:\Suite\Resources". An empty install path gives the relative folder
                // "Resources".
                string strLocation = GetInstallPath();
                strLocation = EnsureBackSlash(strLocation);
                strLocation += "Resources";

                // A file-based manager reads "<resourceFile>.resources" from that folder. A null
                // ResourceSet type means the default reader is used.
                rm = ResourceManager.CreateFileBasedResourceManager(resourceFile, strLocation, null);

                // There is no catch block, so a missing resource file or another lookup error
                // reaches the caller; the finally block only clears the local.
                return rm.GetObject(key);
            }
            finally
            {
                rm = null;
            }
        }

        /// <summary>
        /// Returns an empty string and shows a message when the key or value is missing; callers
        /// then build paths relative to the current directory.
        /// </summary>
        public static string GetInstallPath()
        {
            RegistryKey key = null;

            try
            {
                // OpenSubKey returns null when the key is absent, so the GetValue call below
                // throws and control moves to the catch. If the key exists but has no InstallDir
                // value, GetValue returns null, and the method returns null instead of an empty
                // string.
                key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZALLETIA\\Tools\\AnalystSuite");
                String displayVersion = (String)key.GetValue("InstallDir");
                return displayVersion;
            }
            catch (Exception installPathEx)
            {
                MessageBox.Show("Error [SOFTWARE\\ZALLETIA\\Tools\\AnalystSuite]: " + installPathEx.Message.ToString());
                return "";
            }
            finally
            {
                // The key handle is closed on both the success path and the error path. A null key
                // happens when the subkey was absent.
                if (key != null)
				{
					key.Close();
				}
            }
        }

        /// <summary>
        /// True when a local profile folder exists, false when only a roaming one exists; with
        /// neither, the user chooses, and answering No means the local profile is used.
        /// </summary>
        public static bool UsingLocalProfile(string userPath)
        {
            DialogResult dr;
            // userPath is joined by plain concatenation, so it must begin with a backslash, for
            // example "\Suite\Config", to form a valid subfolder path.
            string userConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + userPath;

            // The local profile is checked first, so when both folders exist the local one wins
            // and the roaming folder is never looked at.
            if (System.IO.Directory.Exists(userConfigPath))
            {
                return true;
            }

            userConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + userPath;

            if (System.IO.Directory.Exists(userConfigPath))
            {
                return false;
            }
            else
            {
                // Cleared only on this branch, where no configuration folder exists in either
                // location.
                m_configExists = false;

                // Answering Yes returns false, which selects the roaming folder under
                // ApplicationData. The prompt and title text come from the CrimeAnalyst2
                // resources.
                dr = MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "SaveRoamingProfile"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Config"), MessageBoxButtons.YesNo);
                return (dr == DialogResult.No);
            }
		}

        /// <summary>
        /// The major and minor numbers of the active runtime select the registry key, for example
        /// "10.8.1" reads SOFTWARE\ESRI\Desktop10.8. " PreRelease" is removed from the result, and
        /// an empty service pack is given as "0".
        /// </summary>
        public static string GetArcGISVersion(out string servicePack)
        {
            RegistryKey esriKey = null;
            // Set before the try block, so servicePack is empty on every error path and "0" or the
            // registry value only on success.
            servicePack = string.Empty;
            int major = 0;
            int minor = 0;
            string displayVersion;

            try
            {
                // Get the release information from the active runtime
                ESRI.ArcGIS.RuntimeInfo runtime = ESRI.ArcGIS.RuntimeManager.ActiveRuntime;

                // If no runtime is bound, ActiveRuntime is null and this line throws. The general
                // catch then shows the message with the path "Desktop0.0", because major and minor
                // are still 0.
                displayVersion = runtime.Version;

                // Only the first two parts are used, for example "10.8.1" gives 10 and 8. A
                // version without a dot throws IndexOutOfRangeException, which the general catch
                // handles.
                string[] version = displayVersion.Split('.');
                major = Int32.Parse(version[0]);
                minor = Int32.Parse(version[1]);
            

                //get to the key that contains the most precise server information
                esriKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ESRI\\Desktop" + major.ToString() + "." + minor.ToString() + "\\");

                displayVersion = (String)esriKey.GetValue("RealVersion");
                displayVersion = displayVersion.Replace(" PreRelease", "");
                // SPNumber is read as a string. A missing value comes back as null and is turned
                // into "0" on the next line.
                servicePack = (string)esriKey.GetValue("SPNumber");
                if (string.IsNullOrEmpty(servicePack)) { servicePack = "0"; }

                return displayVersion;
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "CldNotAccessRegKeys"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return "";
            }
            catch (Exception ArcGISVersionEx)
            {
                MessageBox.Show("Error [SOFTWARE\\ESRI\\Desktop" + major.ToString() + "." + minor.ToString() + "]: " +
                    ArcGISVersionEx.Message.ToString());
                return "";
            }
            finally
            {
                // Close the Registry Excess
				if (esriKey != null)
				{
                    esriKey.Close();
				}
				
            }
        }

        /// <summary>
        /// Convenience overload that discards the service pack and returns only the version string,
        /// with the same error behaviour.
        /// </summary>
        public static string GetArcGISVersion()
        {
            string servicePack;
            return GetArcGISVersion(out servicePack);
        }

        public static string GetArcGISInstallPath()
        {
            RegistryKey esriKey = null;
            int major = 0;
            int minor = 0;
            string install;

            try
            {
                // Reads the same runtime-selected registry key as GetArcGISVersion, but takes the
                // InstallDir value instead of the version values.
                ESRI.ArcGIS.RuntimeInfo runtime = ESRI.ArcGIS.RuntimeManager.ActiveRuntime;
                string version = runtime.Version;

                string[] ver = version.Split('.');
                major = Int32.Parse(ver[0]);
                minor = Int32.Parse(ver[1]);

                //get to the key that contains the most precise server information
                esriKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ESRI\\Desktop" + major.ToString() + "." + minor.ToString() + "\\");

                // A missing InstallDir value comes back from GetValue as null and is returned as
                // null; only exceptions produce the empty-string result.
                install = (String)esriKey.GetValue("InstallDir");
                return install;
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "CldNotAccessRegKeys"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return "";
            }
            
            catch (Exception installPathEx)
            {
                MessageBox.Show("Error [SOFTWARE\\ESRI\\Desktop" + major.ToString() + "." + minor.ToString() + "]: " + 
                    installPathEx.Message.ToString());
                return "";
            }
            finally
            {
                // Close the Registry Excess
				if (esriKey != null)
				{
                    esriKey.Close();
				}
				
            }
        }

        /// <summary>
        /// Non-negative digits round to that many decimals; negative ones round to tens, hundreds
        /// and so on, for example RoundToNearest(1234, -2) gives "1200".
        /// </summary>
        public static string RoundToNearest(double inNumber, int significantDigits)
        {
            double dblRound;

            // Zero or positive values round to that many decimal places through Round. For
            // example, 3.14159 with 2 gives 3.14.
            if (significantDigits >= 0)
            {
                double result = Round(inNumber, significantDigits);
                // ToString uses the current culture, so the decimal separator in the returned text
                // can be a comma.
                return result.ToString();
            }

            // The count is negated to a positive power, for example -2 gives 10 to the power 2,
            // which is 100.
            dblRound = System.Math.Pow(10.0, Convert.ToDouble(decimal.Negate(significantDigits)));
            // The number is scaled down, rounded half away from zero, and scaled back up: 1250
            // with -2 gives 12.5, then 13, then 1300.
            return (Round(inNumber / dblRound, 0) * dblRound).ToString();
        }

        /// <summary>
        /// Rounds half away from zero by working on the scaled value, for example 2.345 with 2
        /// digits gives 234.5 → 235 → 2.35, subject to binary representation error.
        /// </summary>
        private static double Round(double num, int significantDigits)
        {
            double result = num * System.Math.Pow(10, significantDigits);
            // Sign times Floor(Abs + 0.5) rounds halves away from zero in both directions. For
            // example -2.5 becomes -3, whereas Math.Round's default banker's rounding would give
            // -2.
            result = System.Math.Sign(result) * System.Math.Floor(System.Math.Abs(result) + 0.5);
            return result / System.Math.Pow(10, significantDigits);
        }

        /// <summary>
        /// Makes the colour of the top-left pixel transparent before handing out a GDI bitmap
        /// handle. The handle is never freed here and is truncated to 32 bits.
        /// </summary>
        public static int ConvertBitmapToInt(Bitmap bitmap)
        {
            int retVal;
            try
            {
                // MakeTransparent changes the caller's bitmap in place, so the passed Bitmap
                // itself keeps the transparency after the call.
                bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
                // GetHbitmap creates a new GDI bitmap on every call, and the caller owns it.
                // IntPtr.ToInt32 throws OverflowException for a handle value that does not fit in
                // 32 bits, and that lands in the catch below.
                retVal = bitmap.GetHbitmap().ToInt32();
            }
            catch (Exception exc)
            {
                // Any failure, such as GetPixel on a zero-size bitmap, shows the full exception
                // text and gives the handle value 0.
                MessageBox.Show(exc.ToString());
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// With transparentTopLeft false the bitmap is left unmodified and there is no catch, so an
        /// error in GetHbitmap reaches the caller instead of producing 0.
        /// </summary>
        public static int ConvertBitmapToInt(Bitmap bitmap, bool transparentTopLeft)
        {
            if (transparentTopLeft)
            {
                return ConvertBitmapToInt(bitmap);
            }
            else
            {
                return bitmap.GetHbitmap().ToInt32();
            }
        }

        public static int ConvertCursorToInt(Icon icon)
        {
            // Returns the icon's own handle rather than a copy. The Icon object keeps ownership of
            // it, so the value is valid only while that Icon is alive and not disposed.
            return icon.Handle.ToInt32();
        }

        public static bool CheckSpatialAnalystLicense(IApplication app)
        {
            UID uid = new UIDClass();
            IExtensionConfig extConfig;
            IExtensionManager extMgr;

            IExtension ext;

            bool checked_out = false;

            try
            {
                // The cast throws if the application does not expose IExtensionManager, and the
                // catch below reports that as an error and returns false.
                extMgr = (IExtensionManager)app;
                // The extension is looked up by this class id. FindExtension returns null when no
                // such extension is loaded, which makes extConfig null and the result false.
                uid.Value = "{3C5059FE-9F15-401A-94ED-EED914D73E3E}";
                ext = extMgr.FindExtension(uid);

                extConfig = (IExtensionConfig)ext;
                if (extConfig != null)
                    if (extConfig.State == esriExtensionState.esriESEnabled)
                        checked_out = true;
                return checked_out;
            }
            catch (Exception checkSpatialAnalystException)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + 
                    checkSpatialAnalystException.ToString(), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
            finally
            {
                extConfig = null;
                extMgr = null;
                ext = null;
                uid = null;
            }
        }

        /// <summary>
        /// Fills the combo with feature layer names, and optionally standalone table names. Names
        /// only are stored, so duplicates cannot be told apart; the first item is selected when any
        /// exist.
        /// </summary>
        public static void PopulateComboWithFLayers(ComboBox combo, IApplication app, esriGeometryType geometryType, bool includeOIDless, bool plusTables)
        {
            IMxDocument mxdoc;
            IMap map;
            UID layerID = new UIDClass();
            IEnumLayer mapLayers;
            IFeatureLayer flayer;
            IFeatureClass FC;
            IStandaloneTableCollection pStandTableColl;
            IStandaloneTable pStandTable; 
            IClass pCls;
         
            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                // The list is cleared before the map is checked, so an empty map leaves an empty
                // combo. SetDropDownSize still runs afterwards.
                combo.Items.Clear();

                if (map.LayerCount > 0)
                {
                    // Only layers matching this interface id are enumerated; the true argument
                    // also descends into group layers.
                    layerID.Value = "{40A9E885-5533-11D0-98BE-00805F7CED21}"; // feature layer

                    try
                    {
                        mapLayers = map.get_Layers(layerID, true);
                    }
                    catch (COMException)
                    {
                        // This early return leaves the combo cleared, skips the standalone-table
                        // pass even when plusTables is true, and does not call SetDropDownSize.
                        return;
                    }
                    mapLayers.Reset();

                    // The cast is safe because the enumerator was filtered by the interface id
                    // above, so every item it yields implements IFeatureLayer.
                    flayer = (IFeatureLayer)mapLayers.Next();
                    while (flayer != null)
                    {
                        // A layer with a broken data source has a null feature class and is left
                        // out, with no message.
                        FC = flayer.FeatureClass;
                        if (FC != null)
                        {                        
                            // Classes without an ObjectID are left out unless includeOIDless is
                            // set.
                            if ((FC.HasOID) || (includeOIDless))
                            {
                                // esriGeometryAny accepts every shape type.
                                if ((FC.ShapeType == geometryType) | (geometryType == esriGeometryType.esriGeometryAny))
                                {
                                    combo.Items.Add(flayer.Name);
                                }
                            }                                                    
                        }                        
                        flayer = (IFeatureLayer)mapLayers.Next();                        
                    }
                }
                
                // Tables are added after all layers, so in the combo the layer names always come
                // before the table names.
                if (plusTables)
				{
                    pStandTableColl = (IStandaloneTableCollection)map;
                    for (int iCount = 0; iCount <= pStandTableColl.StandaloneTableCount - 1; iCount++)
                    {
                        pStandTable = pStandTableColl.get_StandaloneTable(iCount);
                        
                        // A standalone table whose source cannot be opened has a null Table and is
                        // skipped.
                        if (pStandTable.Table != null)
						{
                            // The ObjectID test goes through IClass on the standalone table object
                            // itself, and includeOIDless works the same way as for layers.
                            pCls = (IClass)pStandTable;
                            if ((pCls.HasOID) || (includeOIDless))
                            {
                                combo.Items.Add(pStandTable.Name);
                            }

						}
                    }

                }

                 if (combo.Items.Count > 0)
                {
                    // Selecting index 0 raises the combo's SelectedIndexChanged event when the
                    // previous index differed, so handlers run while the list is being filled.
                    combo.SelectedIndex = 0;
                }

                SetDropDownSize(ref combo);

            }
            finally
            {
                pCls = null;
                mxdoc = null;
                map = null;
                layerID = null;
                mapLayers = null;
                flayer = null;
                FC = null;
                pStandTableColl = null;
                pStandTable = null;
            }
        }


        /// <summary>
        /// Same layer filtering as the five-argument overload, with no standalone tables.
        /// esriGeometryAny again admits every shape type.
        /// </summary>
        public static void PopulateComboWithFLayers(ComboBox combo, IApplication app, esriGeometryType geometryType, bool includeOIDless)
        {
            IMxDocument mxdoc;
            IMap map;
            UID layerID = new UIDClass();
            IEnumLayer mapLayers;
            IFeatureLayer flayer;
            IFeatureClass FC;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                combo.Items.Clear();

                if (map.LayerCount > 0)
                {
                    layerID.Value = "{40A9E885-5533-11D0-98BE-00805F7CED21}"; // feature layer
                    try
                    {
                        mapLayers = map.get_Layers(layerID, true);
                    }
                    catch (COMException)
                    {
                        return;
                    }
                    mapLayers.Reset();
                    flayer = (IFeatureLayer)mapLayers.Next();
                    while (flayer != null)
                    {
                        FC = flayer.FeatureClass;
                        if (FC != null)
                        {                      
                            if ((FC.HasOID) || (includeOIDless))
                            {
                                // The single | evaluates both comparisons; the result is the same
                                // as with ||.
                                if ((FC.ShapeType == geometryType) | (geometryType == esriGeometryType.esriGeometryAny))
                                {
                                    combo.Items.Add(flayer.Name);
                                }
                            }                        
                        }        
                        flayer = (IFeatureLayer)mapLayers.Next();
                    }
                }
                
                if (combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }

                SetDropDownSize(ref combo);
            }
            finally
            {
                mxdoc = null;
                map = null;
                layerID = null;
                mapLayers = null;
                flayer = null;
                FC = null;
            }
        }

        /// <summary>
        /// Accepts a layer whose shape type equals any entry of geometryTypes; the break stops a
        /// layer from being added twice.
        /// </summary>
        public static void PopulateComboWithFLayers(ComboBox combo, IApplication app, esriGeometryType[] geometryTypes, bool includeOIDless)
        {
            IMxDocument mxdoc;
            IMap map;
            UID layerID = new UIDClass();
            IEnumLayer mapLayers;
            IFeatureLayer flayer;
            IFeatureClass FC;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                combo.Items.Clear();

                if (map.LayerCount > 0)
                {
                    layerID.Value = "{40A9E885-5533-11D0-98BE-00805F7CED21}"; // feature layer

                    try
                    {
                        mapLayers = map.get_Layers(layerID, true);
                    }
                    catch (COMException)
                    {
                        return;
                    }
                    mapLayers.Reset();
                    flayer = (IFeatureLayer)mapLayers.Next();
                    while (flayer != null)
                    {
                        FC = flayer.FeatureClass;
                        if (FC != null)
                        {
                            if ((FC.HasOID) || (includeOIDless))
                            {
                                // Unlike the single-type overloads, esriGeometryAny gets no
                                // special meaning here and is compared like any other value. An
                                // empty array therefore lists no layers at all.
                                foreach (esriGeometryType geomType in geometryTypes)
                                {
                                    if (FC.ShapeType == geomType)
                                    {
                                        combo.Items.Add(flayer.Name);
                                        break;
                                    }
                                }
                            }
                        }                
                        flayer = (IFeatureLayer)mapLayers.Next();
                    }
                }
               
                if (combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }

                SetDropDownSize(ref combo);
            }
            finally
            {
                mxdoc = null;
                map = null;
                layerID = null;
                mapLayers = null;
                flayer = null;
                FC = null;
            }
        }

        public static void PopulateComboWithRLayers(ComboBox combo, IApplication app)
        {
            IMxDocument mxdoc;
            IMap map;
            UID layerID = new UIDClass();
            IEnumLayer mapLayers;
            IRasterLayer flayer;
            IRaster raster;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                combo.Items.Clear();

                if (map.LayerCount > 0)
                {
                    // This interface id limits the enumeration to raster layers.
                    layerID.Value = "{D02371C7-35F7-11D2-B1F2-00C04F8EDEFF}";              

                    try
                    {
                        mapLayers = map.get_Layers(layerID, true);
                    }
                    catch (COMException)
                    {
                        return;
                    }
                    mapLayers.Reset();
                    
                    flayer = (IRasterLayer)mapLayers.Next();                   
                    while (flayer != null)
                    {                        
                        // A raster layer whose data cannot be opened has a null Raster and is left
                        // out of the list.
                        raster = flayer.Raster;
                        if (raster != null)
                        {                       
                            combo.Items.Add(flayer.Name);
                        }                        
                        flayer = (IRasterLayer)mapLayers.Next();                        
                    }                   
                }

                if (combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }
               
                SetDropDownSize(ref combo);
            }
            finally
            {
                mxdoc = null;
                map = null;
                layerID = null;
                mapLayers = null;
                flayer = null;
                raster = null;
            }
        }

        /// <summary>
        /// Only raster layers whose pixel type is found in pixelTypes are listed; ArrayList.IndexOf
        /// compares with Equals, so the entries must be of the boxed pixel type.
        /// </summary>
        public static void PopulateComboWithRLayers(ComboBox combo, IApplication app, ArrayList pixelTypes)
        {
            IMxDocument mxdoc;
            IMap map;
            UID layerID = new UIDClass();
            IEnumLayer mapLayers;
            IRasterLayer flayer;
            IRaster raster;
            IRasterProps rasterProps;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                combo.Items.Clear();

                if (map.LayerCount > 0)
                {
                    layerID.Value = "{D02371C7-35F7-11D2-B1F2-00C04F8EDEFF}";

                    try
                    {
                        mapLayers = map.get_Layers(layerID, true);
                    }
                    catch (COMException)
                    {
                        return;
                    }
                    mapLayers.Reset();

                    flayer = (IRasterLayer)mapLayers.Next();
                    while (flayer != null)
                    {
                        raster = flayer.Raster;
                        if (raster != null)
                        {
                            // The pixel type is read through IRasterProps on the layer's raster. A
                            // null pixelTypes list makes IndexOf throw, and the finally block does
                            // not catch that.
                            rasterProps = (IRasterProps)raster;
                            if (pixelTypes.IndexOf(rasterProps.PixelType) != -1)
                            {
                                combo.Items.Add(flayer.Name);
                            }
                        }
                        flayer = (IRasterLayer)mapLayers.Next();
                    }
                }
              
                if (combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }

                SetDropDownSize(ref combo);
            }
            finally
            {
                mxdoc = null;
                map = null;
                layerID = null;
                mapLayers = null;
                flayer = null;
                raster = null;
                rasterProps = null;
            }
        }

        /// <summary>
        /// Appends a backslash when missing. An empty or null path lands in the catch and is
        /// returned as it is.
        /// </summary>
        public static string EnsureBackSlash(string path)
        {
            try
            {
                // Substring(Length - 1) takes the last character, for example "C:\Data" gets a
                // backslash added while "C:\Data\" is returned unchanged.
                if (path.Substring(path.Length - 1) != "\\")
                {
                    path += "\\";
                }
                return path;
            }
            catch (Exception)
            {
                return path;
            }
        }

        public static IStandaloneTable ReturnTableFromMap(string table, ref IApplication app)
        {
            IMxDocument mxdoc;
            IMap map;
            IStandaloneTableCollection tabCol;
            IStandaloneTable sTable;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                tabCol = (IStandaloneTableCollection)map;
                // An empty table collection returns null at once, without entering the loop.
                if (tabCol.StandaloneTableCount == 0)
                {
                    return null;
                }
                else
                {
                    for (int count = 0; count <= tabCol.StandaloneTableCount - 1; count++)
                    {
                        sTable = tabCol.get_StandaloneTable(count);
                        // The name comparison is exact and case-sensitive, and the first match in
                        // collection order wins, so a second table with the same name is never
                        // returned.
                        if (sTable.Name == table)
                        {
                            return sTable;
                        }
                    }
                    return null;
                }
            }
            finally
            {
                mxdoc = null;
                map = null;
                tabCol = null;
                sTable = null;
            }
        }

        public static ILayer ReturnLayerFromMap(string layerName, ref IApplication app)
        {
            IMxDocument mxdoc;
            IMap map;
            IEnumLayer mapLayers;
            ILayer layer;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                if (map.LayerCount == 0)
                {
                    return null;
                }
                else
                {
                    // With a null UID and true, the enumeration includes group layers themselves
                    // as well as their children, so a group layer whose name matches can be the
                    // one returned.
                    mapLayers = map.get_Layers(null, true);
                    mapLayers.Reset();
                    layer = mapLayers.Next();
                    while (layer != null)
                    {
                        // Exact, case-sensitive comparison; the first layer in enumeration order
                        // with that name is returned.
                        if (layer.Name == layerName)
                        {
                            return layer;
                        }
                        layer = mapLayers.Next();
                    }
                    return null;
                }
            }
            finally
            {
                mxdoc = null;
                map = null;
                mapLayers = null;
                layer = null;
            }
        }

        public static bool CheckForActiveView(IApplication app)
        {
            IMxDocument mxdoc;

            mxdoc = (IMxDocument)app.Document;
            // In data view the active view is the map, while layout view gives a page layout,
            // which is not an IMap, so this returns false there.
            if (mxdoc.ActiveView is IMap)
            {
                return true;
            }
            return false;
        }

        public static bool CheckForMapSR(IApplication app)
        {
            IMxDocument mxdoc;
            IMap map;

            mxdoc = (IMxDocument)app.Document;
            if (mxdoc.ActiveView is IMap)
            {
                map = mxdoc.FocusMap;
                // A map without a spatial reference, or one whose name is "Unknown" in any letter
                // case, is refused with a warning.
                if ((map.SpatialReference == null) || (map.SpatialReference.Name.ToUpper().Equals("UNKNOWN")))
                {
                    MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoSpatialReference"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Reached in layout view, where the check for a spatial reference is skipped
                // entirely.
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "MapActiveView"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Reaches the running application through its AppRef ProgID rather than a passed
        /// reference, so it only works inside that host process.
        /// </summary>
        public static esriUnits GetDataframeMapUnits()
        {
            IMxDocument mxdoc;
            IMap map;
            esriUnits dfUnits;

            Type factoryType = Type.GetTypeFromProgID("esriFramework.AppRef");
            object obj = Activator.CreateInstance(factoryType);

            // If the created object does not expose IApplication, app is null and the next line
            // throws a NullReferenceException.
            IApplication app = obj as IApplication;

            mxdoc = (IMxDocument)app.Document;
            map = mxdoc.FocusMap;
            dfUnits = map.MapUnits;
            return dfUnits;
        }

        /// <summary>
        /// Warns once, at the first repeated name, and stops checking; names are compared
        /// case-sensitively.
        /// </summary>
        public static void CheckForDuplicateLayerNames(ref IApplication app)
        {
            IMxDocument mxdoc;
            IMap map;
            IEnumLayer mapLayers;
            ILayer layer;
            // Names are the keys. ContainsKey is checked before Add because Hashtable.Add throws
            // on a key that already exists.
            System.Collections.Hashtable names = new System.Collections.Hashtable();

            mxdoc = (IMxDocument)app.Document;
            map = mxdoc.FocusMap;
            try
            {
                if (map.LayerCount == 0)
                {
                    return;
                }
                else
                {
                    // The recursive enumeration includes group layers and their children, so a
                    // group layer and a child with the same name also count as duplicates.
                    mapLayers = map.get_Layers(null, true);
                    mapLayers.Reset();
                    layer = mapLayers.Next();
                    while (layer != null)
                    {
                        if (names.ContainsKey(layer.Name))
                        {
                            MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "DuplicateLayerNames") + "\n" + (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "DuplicateLayerNames2"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        names.Add(layer.Name, layer.Name);
                        layer = mapLayers.Next();
                    }                    
                }
            }
            finally
            {
                mxdoc = null;
                map = null;
                mapLayers = null;
                layer = null;
            }
        }

        /// <summary>
        /// Deletes every raster dataset whose name matches case-insensitively. Returns true when
        /// nothing matched; returns false when a match cannot be deleted or an error occurs, and in
        /// both failure cases the user sees a message.
        /// </summary>
        public static bool DeleteGridFile(ref IWorkspace workspace, string name)
        {
            //dataset name
            IDataset dataset;
            IEnumDatasetName enumDatasetNames;
            IDatasetName dsName;
            IName iName;
            string itemName;
            string uName;
            bool ret = true;

            try
            {
                // The cast throws if the workspace is not a raster workspace, which sends control
                // to the error handler.
                IRasterWorkspace2 rasterWS = (IRasterWorkspace2)workspace;

                // Only raster datasets are listed, so a feature class or table with the same name
                // is never deleted here.
                enumDatasetNames = workspace.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
                enumDatasetNames.Reset();
                dsName = enumDatasetNames.Next();
                while (dsName != null)
                {
                    itemName = dsName.Name.ToUpper();
                    uName = name.ToUpper();
                    if (itemName == uName)
                    {
                        iName = (IName)dsName;
                        if (iName != null)
                        {
                            // An Open or Delete failure raises a COMException, which shows the
                            // DeleteGRID message and returns false. Any grids deleted before that
                            // stay deleted.
                            dataset = (IDataset)iName.Open();                                                       
                            if (dataset != null)
                            {
                                if (dataset.CanDelete())
                                {
                                    // After a deletion the loop goes on, so every raster whose
                                    // name matches in any letter case is removed.
                                    dataset.Delete();
                                }
                                else
                                {
                                    ret = false;
                                    break;
                                }
                            }
                        }
                    }
                    dsName = enumDatasetNames.Next();
                }
                return ret;
            }
            catch (COMException)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "DeleteGRID"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
            catch (Exception deleteGridFileEx)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + 
                    deleteGridFileEx.ToString(), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
            finally
            {
                dataset = null;
                enumDatasetNames = null;
                dsName = null;
                iName = null;
            }
        }

        /// <summary>
        /// Raster-only existence test; a workspace that is not a raster workspace throws here
        /// rather than returning false.
        /// </summary>
        public static bool CheckGridFileExists(ref IWorkspace workspace, string name)
        {
            IEnumDatasetName enumDatasetNames;
            IDatasetName dsName;
            string itemName;
            string uName;
            bool ret = false;

            try
            {
                // The cast checks the workspace type; its result is not used anywhere else.
                IRasterWorkspace2 rasterWS = (IRasterWorkspace2)workspace;

                enumDatasetNames = workspace.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
                enumDatasetNames.Reset();
                dsName = enumDatasetNames.Next();
                while (dsName != null)
                {
                    itemName = dsName.Name.ToUpper();
                    uName = name.ToUpper();
                    if (itemName == uName)
                    {
                        // There is no break, so the loop always reads all names; the result is the
                        // same as stopping at the first match.
                        ret = true;
                    }
                    dsName = enumDatasetNames.Next();
                }
                return ret;
            }
            finally
            {
                enumDatasetNames = null;
                dsName = null;
            }
        }

        /// <summary>
        /// The names are tried in order, so the first name in the list that matches wins even when
        /// a later one matches an earlier field. Comparison is on alias and ignores case.
        /// </summary>
        public static int ReturnNamedField(IFields fields, ArrayList names)
        {
            IField field;

            try
            {
                // Example: names ["DATE", "TIME"] against field aliases [TIME, DATE] returns 1,
                // because DATE is tried first. An empty names list returns -1.
                for (int namesCount = 0; namesCount <= names.Count - 1; namesCount++)
                {
                    for (int fieldCount = 0; fieldCount <= fields.FieldCount - 1; fieldCount++)
                    {
                        field = fields.get_Field(fieldCount);
                        // The comparison uses AliasName, not Name, so a field whose alias differs
                        // from its name is matched only by the alias. Each entry in names must be
                        // a string or the cast throws.
                        if (((string)names[namesCount]).ToUpper() == field.AliasName.ToUpper())
                        {
                            return fieldCount;
                        }
                    }
                }
                return -1;
            }
            finally
            {
                field = null;
            }
        }

        /// <summary>
        /// Same name-first search over an IArray whose elements must be IField objects, again
        /// matching on alias and ignoring case.
        /// </summary>
        public static int ReturnNamedField(IArray fields, ArrayList names)
        {
            for (int namesCount = 0; namesCount <= names.Count - 1; namesCount++)
            {
                for (int fieldCount = 0; fieldCount <= fields.Count - 1; fieldCount++)
                {
                    if (((string)names[namesCount]).ToUpper() == (((IField)fields.get_Element(fieldCount)).AliasName.ToUpper()))
                    {
                        return fieldCount;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Here the list entries are compared directly as strings. SetDefaultComboSelection passes
        /// combo items this way, so every item must be a string.
        /// </summary>
        public static int ReturnNamedField(IList fields, ArrayList names)
        {
            for (int namesCount = 0; namesCount <= names.Count - 1; namesCount++)
            {
                for (int fieldCount = 0; fieldCount <= fields.Count - 1; fieldCount++)
                {
                    if ((((string)names[namesCount]).ToUpper() == ((string)fields[fieldCount]).ToUpper()))
                    {
                        return fieldCount;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// GetTempFileName creates a file to reserve a unique name; it is deleted straight away so
        /// only the name is used, in a shapefile workspace opened on the temp folder.
        /// </summary>
        public static string GetTemporaryTableName(out IWorkspace outWS)
        {
            IPropertySet outputPropSet = new PropertySetClass();
            IWorkspaceFactory shapefileWorkspaceFactory;
            try
            {
                string outFile;
                // GetTempFileName creates an empty ".tmp" file with a unique name in the user's
                // temp folder. The file is removed so that only its base name, such as "tmp3A7F",
                // is used as the table name.
                outFile = System.IO.Path.GetTempFileName();
                System.IO.File.Delete(outFile);

                outputPropSet.SetProperty("DATABASE", System.IO.Path.GetDirectoryName(outFile));
                shapefileWorkspaceFactory = new ShapefileWorkspaceFactoryClass();
                // The out workspace is assigned only when Open succeeds. A failure throws to the
                // caller, and the finally block only clears the locals.
                outWS = shapefileWorkspaceFactory.Open(outputPropSet, 0);

                return System.IO.Path.GetFileNameWithoutExtension(outFile);
            }
            finally
            {
                outputPropSet = null;
                shapefileWorkspaceFactory = null;
            }
        }

        /// <summary>
        /// One pixel equals visible width over device width, for example 5000 map units across 1000
        /// pixels makes 10 pixels 50 map units.
        /// </summary>
        public static double ConvertPixelsToMapUnits(IActiveView activeView, double pixelUnits)
        {
            double realWorldDisplayExtent;
            int pixelExtent;
            double sizeOfOnePixel;
            IDisplayTransformation displayTransformation;

            try
            {
                displayTransformation = activeView.ScreenDisplay.DisplayTransformation;
                // The device frame width in pixels is the difference of the right and left edges
                // of the view's window rectangle.
                pixelExtent = displayTransformation.DeviceFrame.right - displayTransformation.DeviceFrame.left;
                realWorldDisplayExtent = displayTransformation.VisibleBounds.Width;
                // This is floating-point division, so a zero-width device frame gives infinity, or
                // NaN when the bounds width is also zero, rather than an exception.
                sizeOfOnePixel = realWorldDisplayExtent / pixelExtent;
                return pixelUnits * sizeOfOnePixel;
            }
            catch (Exception cpTrMtEx)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + cpTrMtEx.ToString(), 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return 0;
            }
            finally
            {
                displayTransformation = null;
            }
        }

        /// <summary>
        /// The inverse of the above: with the same 5000 units over 1000 pixels, 50 map units are 10
        /// pixels.
        /// </summary>
        public static double ConvertMapUnitsToPixels(IActiveView activeView, double rwUnits)
        {
            double realWorldDisplayExtent;
            long pixelExtent;
            double sizeOfOnePixel;
            tagRECT deviceRect;
            IDisplayTransformation displayTransformation;
            IEnvelope visibleBounds;

            try
            {
                displayTransformation = activeView.ScreenDisplay.DisplayTransformation;
                deviceRect = displayTransformation.DeviceFrame;
                pixelExtent = deviceRect.right - deviceRect.left;
                visibleBounds = displayTransformation.VisibleBounds;
                realWorldDisplayExtent = visibleBounds.Width;
                sizeOfOnePixel = realWorldDisplayExtent / pixelExtent;
                // Dividing by the pixel size means zero-width visible bounds give an infinite
                // pixel count rather than an exception.
                return rwUnits / sizeOfOnePixel;
            }
            catch (Exception cmTrPEx)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + 
                    cmTrPEx.ToString(), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return 0;
            }
            finally
            {
                displayTransformation = null;
                visibleBounds = null;
            }
        }

        /// <summary>
        /// Finds the table the user is working with: the only open attribute window, the active one
        /// when several are open, or otherwise the layer or table selected in the table of
        /// contents. Rows must have an ObjectID, and each refusal is reported to the user before
        /// null is returned.
        /// </summary>
        public object GetUserTable(IApplication app)
        {
            IMxDocument mxdoc;
            IApplicationWindows appws;
            ISet dwSet;
            IDataWindow datWin;
            IDataWindow window = null;
            object o;
            IFeatureLayer fl;
            IStandaloneTable sTable;
            ITableWindow2 twnd;
            int dataCount = 0;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                appws = (IApplicationWindows)app;
                dwSet = appws.DataWindows;
                dwSet.Reset();
                datWin = (IDataWindow)dwSet.Next();
                while (datWin != null)
                {
                    // Only table windows are counted; other kinds of data window in the set are
                    // ignored. When there is exactly one table window, window holds it.
                    if (datWin is ITableWindow2)
                    {
                        dataCount = dataCount + 1;
                        window = datWin;
                    }
                    datWin = (IDataWindow)dwSet.Next();
                }

                if (dataCount <= 0)
                {
                    // With no table window open, the selected item in the table of contents
                    // decides: a feature layer, a standalone table, or nothing usable.
                    o = mxdoc.SelectedItem;
                    if (o == null)
                    {
                        MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoLayerSelected"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                        return null;
                    }

                    else
                    {

                        if (o is IFeatureLayer)
                        {

                            fl = (IFeatureLayer)o;
                            if (!(fl.FeatureClass.HasOID))
                            {
                                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ObjectIDField"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                                return null;
                            }
                            else
                            {
                                return fl;
                            }

                        }
                        else if (o is IStandaloneTable)
                        {
                            sTable = (IStandaloneTable)o;
                            if (!(sTable.Table.HasOID))
                            {
                                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ObjectIDFieldTab"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                                return null;
                            }
                            else
                            {
                                return sTable;
                            }
                        }
                        else
                        {
                            MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoLayerSelected"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                            return null;
                        }
                    }
                }
                else if (dataCount > 1)
                {
                    // With several table windows open, the active one is found by its window
                    // caption through the Win32 enumeration below; none found is refused.
                    window = GetActiveTable(app, dwSet);
                    if (window == null)
                    {
                        MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoLayerSelected"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                        return null;
                    }
                }

                // Reached with exactly one table window, or with the window that matched the
                // active caption.
                twnd = (ITableWindow2)window;
                // A table window shows either a standalone table or a layer. A null
                // StandaloneTable means it shows a layer, which must be a feature layer or the
                // cast below throws.
                sTable = twnd.StandaloneTable;

                if (sTable == null)
                {
                    fl = (IFeatureLayer)twnd.Layer;
                    if (!(fl.FeatureClass.HasOID))
                    {
                        MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ObjectIDField"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                        return null;
                    }
                    else
                    {
                        return fl;
                    }
                }
                else
                {
                    if (!(sTable.Table.HasOID))
                    {
                        MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ObjectIDFieldTab"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                        return null;
                    }
                    else
                    {
                        return sTable;
                    }
                }
            }
            finally
            {
                mxdoc = null;
                appws = null;
                dwSet = null;
                datWin = null;
                window = null;
                o = null;
                fl = null;
                sTable = null;
                twnd = null;
            }
        }
        
        /// <summary>
        /// EnumWindows calls EvalWindow for each top-level window until it returns false; the
        /// handle captured in m_hwnd is then matched against the open data windows.
        /// </summary>
        public IDataWindow GetActiveTable(IApplication app, ISet dwSet)
        {
            IDataWindow win;

            try
            {
                // The delegate stays alive in this local for the whole EnumWindows call, which is
                // synchronous, so the callback cannot be collected while it is in use.
                EnumWindowsProc ewp = new EnumWindowsProc (EvalWindow);
                // The return value is ignored. EvalWindow's false result only ends the enumeration
                // early and is not treated as an error.
                EnumWindows(ewp, 0);
                dwSet.Reset();
                win = (IDataWindow)dwSet.Next();
                while (win != null)
                {
                    // The int window handle is compared with the Int64 field. If no caption
                    // matched in this enumeration, the comparison uses a handle left over from an
                    // earlier call.
                    if (win.hWnd == m_hwnd)
                    {
                        return win;
                    }
                    win = (IDataWindow)dwSet.Next();
                }
                return null;
            }
            finally
            {
                win = null;
            }
        }

        /// <summary>
        /// Returns false to stop the enumeration at the first window whose caption starts with
        /// "Attributes" or "Selected Attributes" and records its handle. The lengths include one
        /// extra character for the terminating null.
        /// </summary>
        public bool EvalWindow(Int32 hwnd, Int32 param)
        {
            int length;
            System.Text.StringBuilder sb;
            bool ret = true;

            m_Position = m_Position + 1;
            // GetWindowTextLengthA gives the caption length without its terminating null. A window
            // with no caption gives 0, so length is 1 and the window is skipped.
            length = GetWindowTextLengthA(hwnd) + 1;
            if (length > 1)
            {
                sb = new System.Text.StringBuilder(length);
                GetWindowText(hwnd, sb, length);
                // EnumWindows visits top-level windows of every process, so the first window with
                // a matching caption is recorded no matter which application owns it.
                // GetActiveTable then returns a data window only if its handle equals that one.
                if ((sb.ToString().StartsWith("Attributes")) || (sb.ToString().StartsWith("Selected Attributes")))
                {
                    m_hwnd = hwnd;
                    ret = false;
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Refreshes an open table window: it is looked up by the standalone table when one is
        /// given and by the layer otherwise. Nothing happens if no window shows it.
        /// </summary>
        public static void UpdateTable(ILayer layer, IStandaloneTable sat, ISelectionSet selSet)
        {
            // A fresh table window object is used only to find an existing window through
            // FindViaLayer or FindViaStandaloneTable. It is never shown.
            ITableWindow2 twnd = new TableWindowClass();
            ITableControl tCon = null;
            ITableWindow tWin = null;

            try
            {
                if (sat == null)
                {
                    tWin = twnd.FindViaLayer(layer);
                }
                else
                {
                    tWin = twnd.FindViaStandaloneTable(sat);
                }

                if (tWin != null)
                {
                    tCon = tWin.TableControl;
                    if (selSet != null)
                    {
                        // With a selection set, the rows for its ids are read again before the
                        // whole cache is reloaded. Without one, only the reload takes place.
                        tCon.RereadFIDs(selSet);                        
                    }
                    tCon.RemoveAndReloadCache();
                }
            }
            finally
            {
                twnd = null;
                tCon = null;
                tWin = null;
            }
        }

        public static IRaster ConvertVector2Raster(IGeoDataset source, string filename, double cellSize, ISpatialReference spRef)
        {
            IWorkspace workspace;
            IRaster pRaster = null;
            IWorkspaceFactory workspaceFactory;
            IRasterDataset outRasterData;
            IRasterAnalysisEnvironment conversionEnv = new RasterAnalysisClass();
            CAApplicationSettings mmAppSettings = new CAApplicationSettings();

            try
            {
                RasterConversionOp rasterConversionOp = new RasterConversionOpClass();
                // The analysis environment is the conversion operator's own environment, so the
                // cell size and spatial reference set below apply to this conversion.
                conversionEnv = (IRasterAnalysisEnvironment)rasterConversionOp;

                string pOutpath;
                // SetCellSize takes the size by reference as an object, so the double is boxed
                // first. esriRasterEnvValue means the given value is used as it is.
                object pCellsize = cellSize;
                conversionEnv.SetCellSize(esriRasterEnvSettingEnum.esriRasterEnvValue, ref pCellsize);

                conversionEnv.OutSpatialReference = spRef;

                // Settings are loaded fresh on every call, so a changed default raster folder
                // takes effect at the next conversion.
                mmAppSettings.LoadAppSettings();

                pOutpath = mmAppSettings.DefaultRasterLocation;
                workspaceFactory = new RasterWorkspaceFactoryClass();
                // The output folder comes from the saved application settings, not from the
                // caller.
                workspace = workspaceFactory.OpenFromFile(pOutpath, 0);

                // Conversion goes ahead only after any grid with the same name has been removed,
                // so an existing grid is overwritten and a locked one stops the conversion, which
                // then returns null.
                if (DeleteGridFile(ref workspace, filename))
                {
                    // The output is written in the "GRID" format under the given filename inside
                    // that workspace.
                    outRasterData = rasterConversionOp.ToRasterDataset(source, "GRID", workspace, filename);

                    if (outRasterData != null)
                    {
                        pRaster = outRasterData.CreateDefaultRaster();
                    }
                }                               
                return pRaster;
            }
            finally
            {
                workspace = null;
                // Setting pRaster to null here does not change the value being returned, because
                // the return expression was evaluated before the finally block ran.
                pRaster = null;
                workspaceFactory = null;
                outRasterData = null;
                conversionEnv = null;
            }
        }

        /// <summary>
        /// Creates a feature class, first deleting any existing one of the same name. When ds is
        /// given it is cast to a feature dataset and the class is created inside it; otherwise it
        /// goes at the workspace root. The geometry field is always named "Shape".
        /// </summary>
        public static IFeatureClass CreateNewFeatureClass(IFeatureWorkspace featureWS, IFields fields, string name, esriFeatureType featureType, string configKeyword, IDataset ds)
        {
            IFeatureClass fc;
            IWorkspace ws;
            IFeatureDataset dataSet;
            try
            {
                ws = (IWorkspace)featureWS;
                // The existence check searches the workspace root and every feature dataset.
                // DeleteFC, when given ds, searches only inside that dataset, otherwise the
                // top-level datasets; its result is not checked.
                if (CheckFCExists(ws, name))
                {
                    DeleteFC(ref ws, name, ref ds);
                }

                if (ds == null)
                {
                    // Null class ids ask the workspace to use its default feature class behaviour.
                    // configKeyword is passed through unchanged, for example from GetSDEKeyword.
                    fc = featureWS.CreateFeatureClass(name, fields, null, null, featureType, "Shape", configKeyword);
                }
                else
                {
                    // ds must be a feature dataset. Any other dataset makes the cast throw
                    // InvalidCastException, which is not a COMException, so it reaches the caller
                    // without a localised message.
                    dataSet = (IFeatureDataset)ds;
                    fc = dataSet.CreateFeatureClass(name, fields, null, null, featureType, "Shape", configKeyword);
                }
                return fc;
            }
            catch (COMException comExc)
            {
                // Known COM error codes are turned into localised CACoreException messages; any
                // other code reports a general creation failure with the COM message appended.
                switch (comExc.ErrorCode)
                {
                    case unchecked((int)(0x80040220)):
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoLicence"));
                    case unchecked((int)(0x80040353)):
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "FCExists"));
                    case unchecked((int)(0x8004030D)):
                    case unchecked((int)(0x8004120B)):
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "HighPrecDS_LowPrecDB"));
                    case unchecked((int)(0x8004030C)):
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "LowPrecDS_HighPrecDB"));
                    default:
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "CreateFC") + "\n" + comExc.Message);
                }
            }
            finally
            {
                fc = null;
                dataSet = null;
                ws = null;
            }
        }

        /// <summary>
        /// Opens a workspace for the given data type. For the two dataset types the path is
        /// "workspace\dataset" and the feature dataset is returned through the out parameter; it
        /// stays null when no dataset of that name exists.
        /// </summary>
        public static IWorkspace OpenWorkspace(string workspacePath, CAUtility.CADataTypes type, out IDataset dataset)
        {
            dataset = null;
            IWorkspace ws;
            IWorkspaceName workspaceName;
            IName iName;
            IEnumDatasetName enumDatasetName;
            IDatasetName datasetName;
            IWorkspaceFactory workspaceFactory;
            string progID;
            int splitPoint, lastIndex;
            IWorkspace retVal;

            try
            {
                // dataset is already null from the first line; it stays null for every type except
                // the two dataset cases when a matching name is found.
                dataset = null;
                switch (type)
                {
                    case CAUtility.CADataTypes.CAShapefile:

                        // The folder must exist; a missing folder raises the localised
                        // WorkspaceNotExist error before any workspace factory is used.
                        if (!System.IO.Directory.Exists(workspacePath))
                        {
                            throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "WorkspaceNotExist"));
                        }

                        progID = "esriDataSourcesFile.ShapefileWorkspaceFactory.1";
                        workspaceName = new WorkspaceNameClass();
                        workspaceName.PathName = workspacePath;
                        workspaceName.WorkspaceFactoryProgID = progID;
                        iName = (IName)workspaceName;
                        // Opening through a WorkspaceName with the factory ProgID produces the
                        // workspace without creating the factory object directly.
                        ws = (IWorkspace)iName.Open();
                        break;
                    case CAUtility.CADataTypes.CAPGDB:
                        // A personal geodatabase is a single file and a file geodatabase is a
                        // folder, so the path's existence as a file or as a directory decides
                        // which factory is used.
                        if (File.Exists(workspacePath))
                        {
                            progID = "esriDataSourcesGDB.AccessWorkspaceFactory.1";
                        }
                        else if (Directory.Exists(workspacePath))
                        {
                            progID = "esriDataSourcesGDB.FileGDBWorkspaceFactory.1";
                        }
                        else
                        {
                            throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "WorkspaceNotExist"));
                        }
                        
                        workspaceName = new WorkspaceNameClass();
                        workspaceName.PathName = workspacePath;
                        workspaceName.WorkspaceFactoryProgID = progID;
                        iName = (IName)workspaceName;
                        ws = (IWorkspace)iName.Open();
                        break;
                    case CAUtility.CADataTypes.CASDEDatabase:
                        // The connection is found through the catalog's saved connections, and the
                        // result is null when nothing matches or the open fails.
                        ws = GetSDEWorkSpace(workspacePath);
                        break;
                    case CAUtility.CADataTypes.CAPGDBDataset:

                        // Everything before the last backslash is the geodatabase path and
                        // everything after it is the dataset name, for example
                        // "C:\data\city.gdb\Crime" gives "C:\data\city.gdb" and "Crime".
                        splitPoint = workspacePath.LastIndexOf("\\");

                        // With no backslash in the path, splitPoint is -1, and Substring(0, -1)
                        // throws ArgumentOutOfRangeException, which reaches the caller.
                        if (File.Exists(workspacePath.Substring(0, splitPoint)))
                        {
                            progID = "esriDataSourcesGDB.AccessWorkspaceFactory.1";
                        }
                        else if (Directory.Exists(workspacePath.Substring(0, splitPoint)))
                        {
                            progID = "esriDataSourcesGDB.FileGDBWorkspaceFactory.1";
                        }
                        else
                        {
                            throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "WorkspaceNotExist"));
                        }

                        workspaceName = new WorkspaceNameClass();
                        workspaceName.PathName = workspacePath.Substring(0, splitPoint);
                        workspaceName.WorkspaceFactoryProgID = progID;
                        iName = (IName)workspaceName;
                        ws = (IWorkspace)iName.Open();
                        // Only feature datasets at the root of the workspace are listed; the first
                        // name that matches is opened and returned through dataset.
                        enumDatasetName = ws.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
                        datasetName = enumDatasetName.Next();
                        while (datasetName != null)
                        {
                            // Dataset names are compared without regard to case.
                            if (datasetName.Name.ToUpper() == workspacePath.Substring(splitPoint + 1).ToUpper())
                            {
                                iName = (IName)datasetName;
                                dataset = (IDataset)iName.Open();
                                break;
                            }
                            datasetName = enumDatasetName.Next();
                        }
                        break;
                    case CAUtility.CADataTypes.CASDEDataset:

                        // The text after the last backslash is the feature dataset name, and the
                        // text before it is the connection name given to GetSDEWorkSpace.
                        lastIndex = workspacePath.LastIndexOf("\\");
                        ws = GetSDEWorkSpace(workspacePath.Substring(0, lastIndex));
                        enumDatasetName = ws.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
                        datasetName = enumDatasetName.Next();
                        while (datasetName != null)
                        {
                            if (datasetName.Name.ToUpper() == workspacePath.Substring(lastIndex + 1).ToUpper())
                            {
                                iName = (IName)datasetName;
                                dataset = (IDataset)iName.Open();
                                break;
                            }
                            datasetName = enumDatasetName.Next();
                        }

                        break;                        
                    case CAUtility.CADataTypes.CAGrid:

                        if (!System.IO.Directory.Exists(workspacePath))
                        {
                            throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "WorkspaceNotExist"));
                        }                       

                        workspaceFactory = new RasterWorkspaceFactoryClass();
                        // Raster workspaces are folder based, so the path must be an existing
                        // directory.
                        ws = workspaceFactory.OpenFromFile(workspacePath, 0);
                        break;
                    // An unrecognised type yields a null workspace rather than an exception.
                    default:
                        ws = null;
                        break;
                }
                // The result is copied out before the finally block clears ws, so the caller still
                // receives the workspace.
                retVal = ws;
            }
            finally
            {
                ws = null;
                workspaceName = null;
                iName = null;
                enumDatasetName = null;
                datasetName = null;
            }
            return retVal;
        }
        
        public static IWorkspace GetSDEWorkSpace(string workSpaceName)
        {
            IGxObjectContainer gxObjCol;
            IGxCatalog gxCat;
            IEnumGxObject cStats, subFolders;
            IGxObject gxOb, subVal;
            IName iName = null;
            IWorkspace workspace;
            
            try
            {
                // A new catalog object gives access to its top-level folders, one of which holds
                // the saved database connections.
                gxCat = new GxCatalogClass();
                gxObjCol = (IGxObjectContainer)gxCat;

                cStats = gxObjCol.Children; //connection folders
                cStats.Reset();
                gxOb = cStats.Next();
                while (gxOb != null)
                {
                    //connection to db user
                    if (gxOb.FullName == "Database Connections")
                    {
                        //Using the found value for the Database Connections, open its children.
                        gxObjCol = (IGxObjectContainer)gxOb;
                        subFolders = gxObjCol.Children;
                        subFolders.Reset();
                        subVal = subFolders.Next();
                        while (subVal != null)
                        {
                            // The match is a case-insensitive substring test of the connection
                            // name inside workSpaceName, so a short connection name can match a
                            // longer path that merely contains it.
                            if ((subVal.Category == "Spatial Database Connection")
                                && (workSpaceName.IndexOf(subVal.Name, StringComparison.InvariantCultureIgnoreCase) >= 0))   
                            {
                                iName = subVal.InternalObjectName;
                                // This break leaves only the inner loop. The outer loop carries
                                // on, so a later match under the server folder can replace iName.
                                break;
                            }
                            subVal = subFolders.Next();
                        }
                    }
                    //server
                    else if (gxOb.FullName == "Database Servers")
                    {
                        gxObjCol = (IGxObjectContainer)gxOb;
                        subFolders = gxObjCol.Children;
                        subFolders.Reset();
                        subVal = subFolders.Next();
                        while (subVal != null)
                        {
                            // Only children of the server category are searched, and each one is
                            // connected on demand before its workspaces are listed.
                            if (subVal.Category == "Database Server")
                            {
                                //workspaceName list
                                try
                                {
                                    // A server that cannot be connected is skipped rather than
                                    // failing the whole search; the catch also moves the
                                    // enumerator on, because the continue bypasses the Next() at
                                    // the bottom of the loop.
                                    if (!((IGxGDSConnection)subVal).IsConnected)
                                    {
                                        ((IGxGDSConnection)subVal).Connect();
                                    }
                                }
                                catch
                                {
                                    subVal = subFolders.Next();
                                    continue;
                                }

                                IGxObjectContainer wsObject = (IGxObjectContainer)subVal;
                                IEnumGxObject wsspaces = wsObject.Children;
                                wsspaces.Reset();
                                IGxObject wsspace = wsspaces.Next();
                                while (wsspace != null)
                                {
                                    // The same case-insensitive substring test as for connections,
                                    // applied to each workspace name on the server.
                                    if (workSpaceName.IndexOf(wsspace.Name, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                    {
                                        iName = wsspace.InternalObjectName;
                                        break;
                                    }
                                    wsspace = wsspaces.Next();
                                }

                                ((IGxGDSConnection)subVal).Disconnect();

                                if (iName != null)
                                {
                                    // Stops searching further servers once a workspace name has
                                    // been found.
                                    break;
                                }
                            }
                            subVal = subFolders.Next();
                        }
                    }
                    gxOb = cStats.Next();
                }
                // Returns null both when no connection matched and when opening the matched one
                // fails; in the second case the user also sees a message.
                if (iName != null)
                {
                    try
                    {
                        // The name object is opened only after the catalog search has finished. A
                        // COMException here is reported with the localised RemoteDB text.
                        workspace = (IWorkspace)iName.Open();
                        return workspace;
                    }
                    catch (COMException conEx)
                    {
                        MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "RemoteDB") + "\n" + 
                            conEx.Message, (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                gxCat = null;
                gxObjCol = null;
                cStats = null;
                gxOb = null;
                iName = null;
                workspace = null;
            }
        }

        /// <summary>
        /// Creates a table after deleting any dataset of that name; the result of the delete is not
        /// checked, so a failed delete shows up as a creation error.
        /// </summary>
        public static ITable CreateNewTable(IFeatureWorkspace featureWS, IFields fields, string name, string configKeyword)
        {
            ITable table;
            IWorkspace ws = (IWorkspace)featureWS;

            try
            {
                DeleteTable(ref ws, name);
                table = featureWS.CreateTable(name, fields, null, null, configKeyword);
                return table;
            }
            catch (COMException comExc)
            {
                // Only two COM error codes get their own localised messages here; any other code
                // reports CreateTab with the COM message appended.
                switch (comExc.ErrorCode)
                {
                    case unchecked((int)(0x80040220)):
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoLicenceTab"));
                    case unchecked((int)(0x80040353)):
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "TabExists"));
                    default:
                        throw new CACoreException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "CreateTab") + "\n" + comExc.Message);
                }
            }
            finally
            {
                table = null;
                ws = null;
            }
        }

        /// <summary>
        /// Deletes every dataset of any type whose name matches case-insensitively. Returns false
        /// when a match cannot be deleted or a COM error occurs, and true otherwise, including when
        /// nothing matched.
        /// </summary>
        public static bool DeleteTable(ref IWorkspace workspace, string name)
        {
            //dataset name
            IDataset dataset;
            IEnumDatasetName enumDatasetNames;
            IDatasetName dsName;
            IName iName;
            string itemName;
            string uName;
            bool ret = true;

            try
            {
                // The cast checks that the workspace supports feature data. It throws
                // InvalidCastException, which the COMException catch below does not handle.
                IFeatureWorkspace featureWS = (IFeatureWorkspace)workspace;

                // esriDTAny lists the datasets at the workspace root, so tables and feature
                // classes with the name are both removed, but classes inside feature datasets are
                // not listed.
                enumDatasetNames = workspace.get_DatasetNames(esriDatasetType.esriDTAny);
                enumDatasetNames.Reset();
                dsName = enumDatasetNames.Next();
                while (dsName != null)
                {
                    itemName = dsName.Name.ToUpper();
                    uName = name.ToUpper();
                    if (itemName == uName)
                    {
                        iName = (IName)dsName;
                        if (iName != null)
                        {
                            dataset = (IDataset)iName.Open();
                            if (dataset != null)
                            {
                                if (dataset.CanDelete())
                                {
                                    dataset.Delete();
                                }
                                else
                                {                                    
                                    // The loop stops at the first match that cannot be deleted,
                                    // and matches already deleted stay deleted.
                                    ret = false;
                                    break;
                                }
                            }
                        }
                    }
                    dsName = enumDatasetNames.Next();
                }
                return ret;
            }
            catch (COMException)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "DeleteTable"), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
            finally
            {
                dataset = null;
                enumDatasetNames = null;
                dsName = null;
                iName = null;
            }
        }

        /// <summary>
        /// Unlike DeleteTable, this returns true only if at least one dataset was actually deleted,
        /// and it stops at the first one that cannot be deleted.
        /// </summary>
        public static bool DeleteFC(ref IWorkspace workspace, string name, ref IDataset datasetContainer)
        {
            //dataset name
            IDataset dataset = null;
            IEnumDatasetName enumDatasetNames = null;
            IDatasetName dsName = null;
            IName iName = null;
            IFeatureDatasetName featureDataSetName = null;
            string itemName;
            string uName;
            bool deleted = false;

            try
            {
                IFeatureWorkspace featureWS = (IFeatureWorkspace)workspace;

                // With a container, only feature classes inside that feature dataset are searched;
                // without one, the workspace's top-level datasets of any type are searched.
                if (datasetContainer != null)
                {
                    // The container's FullName is cast to a feature dataset name so that only its
                    // feature classes are listed. A container that is not a feature dataset makes
                    // this cast throw.
                    featureDataSetName = (IFeatureDatasetName)datasetContainer.FullName;
                    enumDatasetNames = featureDataSetName.FeatureClassNames;
                }
                else
                {
                    enumDatasetNames = workspace.get_DatasetNames(esriDatasetType.esriDTAny);
                }

                enumDatasetNames.Reset();
                dsName = enumDatasetNames.Next();
                while (dsName != null)
                {
                    itemName = dsName.Name.ToUpper();
                    uName = name.ToUpper();
                    // The suffix test also matches owner-qualified names, for example
                    // "SDE.BURGLARY" matches "burglary".
                    if ((itemName == uName) || (itemName.EndsWith("." + uName)))
                    {
                        iName = (IName)dsName;
                        if (iName != null)
                        {
                            dataset = (IDataset)iName.Open();
                            if (dataset != null)
                            {
                                if (!dataset.CanDelete()) 
                                { 
                                    // Stops at the first protected match. deleted can already be
                                    // true if an earlier match was removed.
                                    break; 
                                }
                                
                                dataset.Delete();
                                deleted = true;
                            }
                        }
                        
                    }
                    dsName = enumDatasetNames.Next();
                }
                return deleted;
            }
            catch (COMException deleteFCException)
            {
                // Any COM failure shows the localised DeleteFC text with the full exception and
                // returns false.
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "DeleteFC") + "\n" + deleteFCException.ToString(), 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
            finally
            {
                dataset = null;
                enumDatasetNames = null;
                dsName = null;
                iName = null;
                featureDataSetName = null;
            }
        }

        /// <summary>
        /// Numbering starts at 1 even when the plain name is free, for example "Hotspot" becomes
        /// "Hotspot1", or "Hotspot2" if that name is taken.
        /// </summary>
        public static string IncrementDataset(IWorkspace workspace, string name)
        {
            string datasetName = name;
            int incNo = 1;

            // Raster workspaces check grid names and all other workspaces check feature class
            // names, each starting with the suffix 1 and counting upwards.
            if (workspace is IRasterWorkspace)
            {
                while (CheckGridFileExists(ref workspace, (datasetName + incNo.ToString())))
                {
                    incNo = incNo + 1;
                }
            }
            else
            {
                // CheckFCExists also matches owner-qualified and nested names, so an existing
                // "SDE.HOTSPOT1" makes "Hotspot1" count as taken.
                while (CheckFCExists(workspace, (datasetName + incNo.ToString())))
                {
                    incNo = incNo + 1;
                }
            }

            return (datasetName + incNo.ToString());
        }

        /// <summary>
        /// Returns a field name not already present in fields. For shapefiles the base name is
        /// first cut to 8 characters so that "_n" can be appended, for example "OFFENCETYPE"
        /// becomes "OFFENCET" and then "OFFENCET_1" if "OFFENCET" exists.
        /// </summary>
        public static string IncrementField(string name, ref IFields fields, CAUtility.CADataTypes dbType)
        {
            string fieldName = name;
            UInt32 incNo = 1;
            string strIncNo;

            // Only shapefile names longer than 8 characters are cut. "OFFENCET_1" is then 10
            // characters, the dBASE field-name limit that shapefiles use.
            if ((dbType == CAUtility.CADataTypes.CAShapefile) && (fieldName.Length >= 9))
            {
                fieldName = fieldName.Substring(0, 8);
            }

            // FindField returns -1 when no field has that name, so the possibly cut base name is
            // returned without any suffix.
            if (fields.FindField(fieldName) == -1)
            {
                return fieldName;
            }

            strIncNo = incNo.ToString();
            // Suffixes are tried from "_1" upwards until FindField no longer finds the candidate
            // name.
            while (fields.FindField(fieldName + "_" + strIncNo) >= 0)
            {
                incNo = incNo + 1;
                strIncNo = System.Convert.ToString((long)incNo, HH_TP_HELP_CONTEXTMENU);
            }

            return fieldName + "_" + strIncNo;
        }

        /// <summary>
        /// Looks for the name at the workspace root and then inside each feature dataset; both
        /// checks ignore case and accept an owner prefix before a dot.
        /// </summary>
        public static bool CheckFCExists(IWorkspace workspace, string name)
        {
            //dataset name
            IEnumDatasetName enumDatasetNames = null;
            IEnumDatasetName enumFDsNames = null;
            IDatasetName dsName = null;
            IFeatureDatasetName featureDataSetName = null;
            string itemName;
            string uName;
            bool retVal;

            try
            {
                retVal = false;

                // Upper-casing here and for each dataset name makes the comparison
                // case-insensitive; uName is computed once, outside the loops.
                uName = name.ToUpper();
                
                // The cast throws InvalidCastException for a workspace without feature support.
                // Only the finally block follows, so that exception reaches the caller.
                IFeatureWorkspace featureWS = (IFeatureWorkspace)workspace;
                
                // A COM error while listing datasets is treated as "does not exist" rather than as
                // a failure.
                try
                {
                    enumDatasetNames = workspace.get_DatasetNames(esriDatasetType.esriDTAny);
                }
                catch (COMException)
                {
                    // for when first time reading data from FGeoDB
                    //this exception also occurs when the component is loaded, as the workspace has not yet been opened.    
                    return false;                
                }

                enumDatasetNames.Reset();
                dsName = enumDatasetNames.Next();
                while (dsName != null)
                {
                    itemName = dsName.Name.ToUpper();

                    // A match at the root stops the search, so feature datasets are listed only
                    // when the root has no match.
                    if ((itemName == uName) || (itemName.EndsWith("." + uName)))
                    {
                        retVal = true;
                        break;
                    }

                    dsName = enumDatasetNames.Next();
                }

                if (!retVal)
                {
                    enumFDsNames = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
                    enumFDsNames.Reset();
                    // Each item is cast to a feature dataset name so that its feature classes can
                    // be listed with FeatureClassNames.
                    featureDataSetName = (IFeatureDatasetName)enumFDsNames.Next();
                    while (featureDataSetName != null)
                    {
                        enumDatasetNames = featureDataSetName.FeatureClassNames;
                        enumDatasetNames.Reset();
                        dsName = enumDatasetNames.Next();
                        while (dsName != null)
                        {
                            itemName = dsName.Name.ToUpper();

                            if ((itemName == uName) || (itemName.EndsWith("." + uName)))
                            {
                                retVal = true;
                                break;
                            }
                            dsName = enumDatasetNames.Next();
                        }
                        if (retVal)
                        {
                            break;
                        }
                        featureDataSetName = (IFeatureDatasetName)enumFDsNames.Next();
                    }                   
                }
                return retVal;
            }
            finally
            {
                // The enumerators are released explicitly in the finally block, so the caller
                // keeps no reference to them after this call.
                ReleaseComObjects(enumFDsNames, enumDatasetNames, dsName, featureDataSetName);
                enumDatasetNames = null;
                enumFDsNames = null;
                dsName = null;
                featureDataSetName = null;
            }
        }

        /// <summary>
        /// Adds the table to the focus map, switches the contents view to "Source" if such a view
        /// exists, and opens an attribute window showing it.
        /// </summary>
        public static IStandaloneTable AddStandaloneTable(ITable table, IApplication app, string name)
        {
            IMxDocument mxdoc = null;
            IMap map = null;
            IStandaloneTable sTable = null;
            IStandaloneTableCollection tabCol = null;
            ITableWindow2 twnd = null;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                sTable = new StandaloneTableClass();
                // The new standalone table wraps the passed table and uses the given name for its
                // entry in the table of contents.
                sTable.Table = table;
                sTable.Name = name;
                tabCol = (IStandaloneTableCollection)map;
                tabCol.AddStandaloneTable(sTable);

                for (int i = 0; i <= mxdoc.ContentsViewCount - 1; i++)
                {
                    // Views are compared by their exact Name. If several views are named "Source",
                    // the last one becomes current; if none is, the current view does not change.
                    if (mxdoc.get_ContentsView(i).Name == "Source")
                    {                        
                        mxdoc.CurrentContentsView = mxdoc.get_ContentsView(i);
                    }
                }

                twnd = new TableWindowClass();
                twnd.StandaloneTable = sTable;
                // Selections made in the window create a new selection; ShowSelected false shows
                // all rows rather than only the selected ones.
                twnd.TableSelectionAction = esriTableSelectionActions.esriTableSelectionNew;
                twnd.ShowSelected = false;
                twnd.ShowAliasNamesInColumnHeadings = true;
                // The application is set before Show so that the window opens inside the running
                // application.
                twnd.Application = (object)app;
                twnd.Show(true);

                // Refreshes the table of contents so the new table appears straight away.
                mxdoc.UpdateContents();
                return sTable;
            }
            finally
            {
                // Only the window wrapper is released; the table stays referenced by the map and
                // is returned to the caller.
                ReleaseComObjects(twnd);
                mxdoc = null;
                map = null;
                tabCol = null;
                twnd = null;
            }
        }

        public static IStandaloneTable AddStandaloneTable(ITable table, IApplication app, string name, bool hideOidField)
        {
            IMxDocument mxdoc = null;
            IMap map = null;
            IStandaloneTable sTable = null;
            IStandaloneTableCollection tabCol = null;
            ITableWindow2 twnd = null;
            ITableFields tableFields;

            try
            {
                mxdoc = (IMxDocument)app.Document;
                map = mxdoc.FocusMap;
                sTable = new StandaloneTableClass();
                sTable.Table = table;
                sTable.Name = name;
                tabCol = (IStandaloneTableCollection)map;
                tabCol.AddStandaloneTable(sTable);

                for (int i = 0; i <= mxdoc.ContentsViewCount - 1; i++)
                {
                    if (mxdoc.get_ContentsView(i).Name == "Source")
                    {
                        mxdoc.CurrentContentsView = mxdoc.get_ContentsView(i);
                    }
                }

                twnd = new TableWindowClass();
                twnd.StandaloneTable = sTable;
                twnd.TableSelectionAction = esriTableSelectionActions.esriTableSelectionNew;
                twnd.ShowSelected = false;
                twnd.ShowAliasNamesInColumnHeadings = true;
                twnd.Application = (object)app;
                // Hides field 0, which is assumed to be the ObjectID field in this table's order.
                if (hideOidField)
                {
                    tableFields = (ITableFields)sTable;
                    // Field visibility is set on the standalone table before the window is shown,
                    // so the column is hidden from the moment the window opens.
                    tableFields.get_FieldInfo(0).Visible = false;
                }
                twnd.Show(true);

                mxdoc.UpdateContents();
                return sTable;
            }
            finally
            {
                ReleaseComObjects(twnd);
                mxdoc = null;
                map = null;
                tabCol = null;
                twnd = null;
                tableFields = null;
            }
        }

        public static string GetSDEKeyword()
        {
            // The shared static field is replaced on each call and the settings are read again, so
            // the returned keyword always reflects the settings as currently stored.
            m_appSettings = new CAApplicationSettings();
            m_appSettings.LoadAppSettings();
            return m_appSettings.DefaultSDEConfigurationKeyword;
        }

        private static string GetDeploymentName()
        {
            IESRILicenseInfo info;
            int lic;
            string retVal;

            try
            {
                info = new ESRILicenseInfoClass();
                // The default product code is read from the license info object and converted to
                // int for the switch below.
                lic = (int)info.DefaultProduct;

                // 100 maps to the first name, 200 to the second, and every other code to the third
                // name.
                switch (lic)
                {
                    case 100:
                        retVal = "ArcView";
                        break;
                    case 200:
                        retVal = "ArcEditor";
                        break;
                    default:
                        retVal = "ArcInfo";
                        break;
                }
            }
            finally
            {
                info = null;
            }
            return retVal;
        }
        
        /// <summary>
        /// True unless the default product is the one mapped to "ArcView"; any unrecognised product
        /// code is treated as "ArcInfo".
        /// </summary>
        public static bool CheckEditSDE()
        {
            string license = GetDeploymentName();

            // The single | evaluates both comparisons; only the first of the three names makes
            // this return false.
            if ((license == "ArcEditor") | (license == "ArcInfo"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reports only the first problem the field checker finds for the field at fieldIndex;
        /// nothing is changed in fields.
        /// </summary>
        public static void CheckField(IFields fields, int fieldIndex, IWorkspace inws, IWorkspace targetws)
        {
            IEnumFieldError enumfielderror;
            IFieldChecker checker;
            IFields outFields;
            IFieldError fieldError;
            try
            {
                checker = new FieldCheckerClass();
                checker.InputWorkspace = inws;
                checker.ValidateWorkspace = targetws;
                // The checker validates only the field at fieldIndex against the target workspace
                // and returns an error list together with a corrected copy of the fields.
                checker.ValidateField(fieldIndex, fields, out enumfielderror, out outFields);
                if (enumfielderror != null)
                {
                    enumfielderror.Reset();
                    fieldError = enumfielderror.Next();
                    // The name shown is taken from the corrected fields, not from the input, and
                    // is followed by the error type value the checker reported.
                    MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Fail") + 
                        outFields.get_Field(fieldError.FieldIndex).Name + "\n" + fieldError.FieldError);
                }
            }
            finally
            {
                enumfielderror = null;
                checker = null;
                outFields = null;
                fieldError = null;
            }
        }

        /// <summary>
        /// Input controls use their own name as the resource key, while radio buttons and buttons
        /// use the name plus "TT", so their keys do not clash with the caption keys.
        /// </summary>
        public static void SetToolTip(ref Control ctl, ref ToolTip toolTip, string functionName)
        {
            // Other control types, such as Label, GroupBox or ListBox, get no tooltip here.
            if ((ctl is ComboBox) | (ctl is NumericUpDown) | (ctl is TextBox) | (ctl is CheckBox) | (ctl is DateTimePicker))
            {
                toolTip.SetToolTip(ctl, (string)CAResourceManager.Instance.GetResource(functionName, ctl.Name));
            }
            else if ((ctl is RadioButton) | (ctl is Button))
            {                
                // For example, a button named "btnRun" reads its tooltip from the key "btnRunTT",
                // while SetCaption reads its caption from "btnRun".
                toolTip.SetToolTip(ctl, (string)CAResourceManager.Instance.GetResource(functionName, ctl.Name + "TT"));
            }
        }

        /// <summary>
        /// Standard dialog buttons keep their own text; other captioned controls take their text
        /// from the form's resources by control name.
        /// </summary>
        public static void SetCaption(ref Control ctl, string functionName)
        {
            // Controls with these names keep the text set at design time. Every other control of
            // the types below has its Text replaced by the resource value.
            if ((ctl.Name != "btnOK") && (ctl.Name != "btnApply") && (ctl.Name != "btnCancel")
                && (ctl.Name != "btnBack") && (ctl.Name != "btnNext") && (ctl.Name != "btnBack") && (ctl.Name != "btnShowHelp")
                && (ctl.Name != "btnImport") && (ctl.Name != "btnSaveAs") && (ctl.Name != "btnSave"))
            {
                if ((ctl is Button) | (ctl is Label) | (ctl is CheckBox) | (ctl is TabPage) | (ctl is RadioButton) | (ctl is GroupBox))
                {
                    // The resource lookup result is cast to string and assigned directly, so a key
                    // that is absent gives whatever value CAResourceManager returns for it.
                    ctl.Text = (string)CAResourceManager.Instance.GetResource(functionName, ctl.Name);
                }
            }
        }

        /// <summary>
        /// Only top-level controls are visited here; containers are handed to RecurseControls so
        /// that nested controls also get captions and tooltips.
        /// </summary>
        public static void SetToolTipAndCaptions(string resourceFormName, ref Form frm, ref ToolTip toolTip1)
        {
            for (int count = 0; count <= frm.Controls.Count - 1; count++)
            {
                Control ctl = frm.Controls[count];
                // The caption is set before the container test. RecurseControls calls SetCaption
                // on a container again, which assigns the same text a second time.
                SetCaption(ref ctl, resourceFormName);                
                // TabPage, FlowLayoutPanel and TableLayoutPanel all derive from Panel, so they are
                // treated as containers. A SplitContainer does not match, so controls inside it
                // are never reached.
                if ((ctl is TabControl) | (ctl is GroupBox) | (ctl is Panel))
                {
                    RecurseControls(ref ctl, ref toolTip1, resourceFormName);
                }
                else
                {
                    SetToolTip(ref ctl, ref toolTip1, resourceFormName);
                }                
            }
        }

        public static void SetToolTipAndCaptions(string resourceFormName, ref System.Windows.Forms.UserControl userControl, ref ToolTip toolTip1) 
        {
            // Same walk as the Form overload, starting from the user control's direct children.
            for (int count = 0; count <= userControl.Controls.Count - 1; count++)
            {
                Control ctl = userControl.Controls[count];
                SetCaption(ref ctl, resourceFormName);
                if ((ctl is TabControl) | (ctl is GroupBox) | (ctl is Panel))
                {
                    RecurseControls(ref ctl, ref toolTip1, resourceFormName);
                }
                else
                {
                    SetToolTip(ref ctl, ref toolTip1, resourceFormName);
                }
            }
        }

        /// <summary>
        /// Replaces each listed punctuation character, the double quote, the backslash and the
        /// space with an underscore, for example "Date-Time (UK)" becomes "Date_Time__UK_".
        /// </summary>
        public static string ReplacePunctuation(string inFieldName)
        {
            string invalidChars;

            invalidChars = "!£$%^&*()-+={}[]:@~;'#<>?,./|¬` ";

            // Characters 34 and 92 are replaced on their own because they are awkward to write
            // inside the list literal.
            inFieldName = inFieldName.Replace(Convert.ToChar(34).ToString(), "_");
            inFieldName = inFieldName.Replace(Convert.ToChar(92).ToString(), "_");

            // Each character is replaced on its own, so runs are kept at their length: "a--b"
            // becomes "a__b". Letters, digits, the underscore and any character not in the list
            // stay unchanged.
            for (int iChar = 0; iChar <= invalidChars.Length - 1; iChar++)
            {
                inFieldName = inFieldName.Replace(invalidChars[iChar].ToString(), "_");
            }

            return inFieldName;
        }

        public static bool ValidatePunctuation(string str)
        {
            string invalidPunc;

            // Nine characters are rejected: the slash, colon, asterisk, question mark, angle
            // brackets, pipe, backslash and double quote. For example "Crime:2" returns false. An
            // empty string returns true, and a null string throws.
            invalidPunc = "/:*?<>|" + Convert.ToChar(92) + Convert.ToChar(34);
            for (int chCount = 0; chCount <= invalidPunc.Length - 1; chCount++)
            {
                if (str.IndexOf(invalidPunc[chCount].ToString()) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For paths the colon and the backslash are allowed, so drive letters and folders pass.
        /// </summary>
        public static bool ValidatePunctuation(string str, bool path)
        {
            string invalidPunc;
            if (path)
            {
                // For example "C:\Data\out" is accepted while "C:/Data" and "C:\Da*ta" are
                // rejected.
                invalidPunc = "/*?<>|" + Convert.ToChar(34);

                for (int chCount = 0; chCount <= invalidPunc.Length - 1; chCount++)
                {
                    if (str.IndexOf(invalidPunc[chCount].ToString()) >= 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return ValidatePunctuation(str);
            }
        }
        
        /// <summary>
        /// Matches by alias, by field name, or by an alias ending in "." plus the name, all
        /// ignoring case; if none match it falls back to FindField.
        /// </summary>
        public static int FindFieldByAlias(ITableFields tabFields, string fieldName)
        {
            for (int ind = 0; ind <= tabFields.FieldCount - 1; ind++)
            {
                // Fields are tried in index order, and the first field that passes any of the
                // three tests wins, so an alias match on an earlier field beats an exact name
                // match on a later one.
                if (tabFields.get_FieldInfo(ind).Alias.ToUpper() == fieldName.ToUpper() ||
                    tabFields.get_Field(ind).Name.ToUpper() == fieldName.ToUpper() || tabFields.get_FieldInfo(ind).Alias.ToUpper().EndsWith("." + fieldName.ToUpper()))
                {
                    return ind;
                }
            }
            // FindField returns -1 when nothing matches, so -1 also means not found here.
            return tabFields.FindField(fieldName);
        }

        public static int FindFieldByAlias(IFields fields, string fieldName)
        {
            for (int ind = 0; ind <= fields.FieldCount - 1; ind++)
            {
                // Unlike the ITableFields overload there is no field-name test and no FindField
                // fallback: only the alias or its dotted suffix can match.
                if (fields.get_Field(ind).AliasName.ToUpper() == fieldName.ToUpper() || fields.get_Field(ind).AliasName.ToUpper().EndsWith("." + fieldName.ToUpper()))
                {
                    return ind;
                }
            }
            return -1;
        }        

        public static string[] ConvertArraytoString(ArrayList arr)
        {
            string[] strArray = new string[arr.Count];
            // Every element must be a string or null. Any other element makes CopyTo throw
            // InvalidCastException.
            arr.CopyTo(strArray);
            return strArray;
        }

        /// <summary>
        /// Counts rows honouring the layer's definition query and definition selection. When a
        /// caller's filter is passed and a definition query exists, the caller's WhereClause is
        /// changed in place to include that query.
        /// </summary>
        public static int GetRowCount(object input, IQueryFilter queryFilter)
        {
            ITableDefinition tDef = null;
            IQueryFilter qf = null;
            IFeatureLayer fl = null;
            IStandaloneTable sat = null;
            ISelectionSet origDSS = null;
            ISelectionSet qSeSet = null;            
            IScratchWorkspaceFactory2 scratchWSF;
            IWorkspace sdeWS;
            ITable layerTable = null;
            
            try
            {
                // An input that is none of the three types leaves both tDef and layerTable null,
                // and the counting branch below then fails on the null table.
                if (input is IFeatureLayer)
                {
                    fl = (IFeatureLayer)input;
                    // A feature layer whose table cannot be cast to ITableDefinition skips the
                    // definition handling and is counted directly on its feature class.
                    if (fl is ITableDefinition)
                    {
                        tDef = (ITableDefinition)fl;
                    }
                    else
                    {
                        tDef = null;
                    }
                }
                else if (input is IStandaloneTable)
                {
                    sat = (IStandaloneTable)input;
                    tDef = (ITableDefinition)sat;
                    layerTable = sat.Table;
                }
                else if (input is ITable)
                {
                    tDef = null;
                    layerTable = (ITable)input;
                }

                if (tDef != null)
                {                    
                    // An empty expression means there is no definition query, and qf stays null.
                    if (tDef.DefinitionExpression != "")
                    {
                        // qf is created whenever a definition query exists, even when the caller's
                        // filter will carry it instead. That matters for the check at the
                        // definition selection.
                        qf = new QueryFilterClass();
                        if (queryFilter != null)
                        {
                            if (queryFilter.WhereClause == "")
                            {
                                queryFilter.WhereClause = tDef.DefinitionExpression;
                            }
                            else
                            {
                                // Both clauses are wrapped in parentheses so that an OR inside
                                // either cannot bind across the added AND.
                                queryFilter.WhereClause = "(" + queryFilter.WhereClause + ") AND (" + tDef.DefinitionExpression + ")";
                            }
                        }
                        else
                        {
                            qf.WhereClause = tDef.DefinitionExpression;
                        }
                    }                    

                    // A definition selection limits the layer to a fixed set of rows. When there
                    // is one, the count is taken from that set and not from the feature class.
                    origDSS = tDef.DefinitionSelectionSet;
                    if (origDSS != null)
                    {
                        // With no filter at all, the definition selection's own count is the
                        // answer and no further query is run.
                        if ((queryFilter == null) & (qf == null))
                        {
                            return origDSS.Count;
                        }
                        scratchWSF = new ScratchWorkspaceFactoryClass();
                        sdeWS = scratchWSF.DefaultScratchWorkspace;
                        if (queryFilter != null)
                        {
                            // The filtered subset of the definition selection is built in the
                            // default scratch workspace.
                            qSeSet = origDSS.Select(queryFilter, esriSelectionType.esriSelectionTypeHybrid, esriSelectionOption.esriSelectionOptionNormal, sdeWS);
                        }
                        else
                        {
                            // Here qf is certain to be non-null, because the case with both
                            // filters null returned above; it holds only the definition
                            // expression.
                            qSeSet = origDSS.Select(qf, esriSelectionType.esriSelectionTypeHybrid, esriSelectionOption.esriSelectionOptionNormal, sdeWS);
                        }
                        return qSeSet.Count;
                    }
                }
                // Here qf is null when neither a filter nor a definition query applies, which
                // counts every row.
                if (input is IFeatureLayer)
                {
                    if (queryFilter != null)
                    {
                        return fl.FeatureClass.FeatureCount(queryFilter);
                    }
                    else
                    {
                        return fl.FeatureClass.FeatureCount(qf);
                    }
                }
                else
                {
                    if (queryFilter != null)
                    {
                        return layerTable.RowCount(queryFilter);
                    }
                    else
                    {
                        return layerTable.RowCount(qf);
                    }
                }                
            }
            finally
            {
                tDef = null;
                qf = null;
                fl = null;
                sat = null;
                layerTable = null;
                scratchWSF = null;
                sdeWS = null;
            }
        }

        /// <summary>
        /// Adds a dot to the status bar message each call as a simple progress indicator.
        /// </summary>
        public static void IncrementStatusBar(IApplication app)
        {
            string statusText;

            // Reads pane 0 and writes it back with one extra dot, for example "Processing" becomes
            // "Processing." and then "Processing..". Nothing here resets it.
            statusText = app.StatusBar.get_Message(0);
            app.StatusBar.set_Message(0, statusText + ".");
        }

        static private string GetHelpFilePath(string resourceKey)
        {
            try
            {
                string strLocation = GetInstallPath();
                strLocation = EnsureBackSlash(strLocation);
                strLocation = strLocation + "Help\\" + (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", resourceKey);
                return strLocation;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error[" + resourceKey.ToString() + "]: " + ex.Message.ToString());
                // null is returned after the message, and ShowHelp and GetPanelHelpPage pass it on
                // unchanged.
                return null;
            }
        }

        static public string GetPanelHelpPage(string pagename)
        {
            string doc = GetHelpFilePath("PanelHelpFile");
            // Example: doc "D:\Suite\Help\panels.chm" with page "intro.htm" gives
            // "ms-its:D:\Suite\Help\panels.chm::/intro.htm".
            string helpPage = (string)CAResourceManager.Instance.GetResource(c_panelHelpResources, pagename);
            // Builds an ms-its URL that addresses a page inside the compiled help file.
            return "ms-its:" + doc + "::/" + helpPage;
        }

        static public void ShowHelp(int hwnd, int topic)
        {
            string doc = GetHelpFilePath("Helpfile");
            // topic is a context id defined in the help file. The window handle returned by
            // HtmlHelp is ignored.
            HtmlHelp((IntPtr)hwnd, doc, HH_HELP_CONTEXT, topic);
        }

        static public void ShowHelp(int hwnd)
        {
            string doc = GetHelpFilePath("Helpfile");
            // Command 0 opens the help file at its default topic.
            HtmlHelp((IntPtr)hwnd, doc, 0, 0);
        }

        /// <summary>
        /// justFirst strips up to the first dot, otherwise up to the last, for example
        /// "DB.OWNER.FIELD" gives "OWNER.FIELD" or "FIELD".
        /// </summary>
        public static string RemoveFieldNamePrefix(string oldFieldName, bool justFirst)
        {
            int indyDot = -1;

            if (justFirst)
            {
                // A name without a dot is returned unchanged, and a trailing dot gives an empty
                // string, for example "TABLE." becomes "".
                indyDot = oldFieldName.IndexOf(".");
            }
            else
            {
                indyDot = oldFieldName.LastIndexOf(".");
            }

            if (indyDot == -1)
            {
                return oldFieldName;
            }
            else
            {
                return oldFieldName.Substring(indyDot + 1);
            }
        }

        /// <summary>
        /// Uses the invariant culture, so a comma is read as a thousands separator, not a decimal
        /// point.
        /// </summary>
        public static bool IsNumeric(Object Expression)
        {
            bool isNum;
            double retNum;

            // Convert.ToString(null) gives an empty string, so null is not numeric.
            // NumberStyles.Any also accepts parentheses and exponents, so "(12)" and "1e3" both
            // count as numbers.
            isNum = Double.TryParse(System.Convert.ToString(Expression), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out retNum);
            return isNum;
        }

        /// <summary>
        /// Widens the drop-down list, never the box itself, to fit the longest item, adding room
        /// for a scroll bar when the items exceed MaxDropDownItems. Any measuring error leaves the
        /// width unchanged.
        /// </summary>
        public static void SetDropDownSize(ref ComboBox combo)
        {
            // Starting from the current width means the drop-down width can only grow, never
            // shrink.
            int width = combo.DropDownWidth;
            Graphics g = null;

            try
            {
                g = combo.CreateGraphics();

                Font font = combo.Font;
                // Room for a scroll bar is added only when there are more items than the drop-down
                // can show at once.
                int vertScrollBarWidth =
                    (combo.Items.Count > combo.MaxDropDownItems)
                    ? SystemInformation.VerticalScrollBarWidth : 0;
                int newWidth;

                // Every item must be a string; other items throw and the width stays as it was.
                foreach (string s in combo.Items)
                {
                    // MeasureString returns a float that is cut down to int, and the scroll bar
                    // width is added to each item's width before the comparison.
                    newWidth = (int)g.MeasureString(s, font).Width
                        + vertScrollBarWidth;
                    if (width < newWidth)
                    {
                        width = newWidth;
                    }
                }
            }
            catch (Exception)
            {                
            }
            // Assigned after the catch as well, so a failure part way through keeps the widest
            // item measured before it.
            combo.DropDownWidth = width;            
        }

        /// <summary>
        /// Identifies only on layer 0 of the focus map, which must be a geo feature layer or the
        /// cast throws.
        /// </summary>
        private static ArrayList IdentifyFeaturesOnDataClock(ref IActiveView activeView, ref IEnvelope env, bool setSelection)
        {
            ILayer mapLayer;
            IGeoFeatureLayer pGeoFeatureLayer;
            IIdentify2 pIdentify;
            IArray idents;
            IFeatureIdentifyObj idenObj;
            IRowIdentifyObject rowIdenObj;
            IFeature feature;
            ArrayList objectIDs = new ArrayList();

            // Layer 0 is the topmost layer of the focus map. An empty map throws here, and this
            // method has no catch.
            mapLayer = activeView.FocusMap.get_Layer(0);
            pGeoFeatureLayer = (IGeoFeatureLayer)mapLayer;
            pIdentify = (IIdentify2)pGeoFeatureLayer;
            // A null tracker argument means the identify runs without a cancel tracker. The
            // envelope must already be in the map's coordinates.
            idents = pIdentify.Identify(env, null);
            if (idents != null)
            {
                for (int j = 0; j <= idents.Count - 1; j++)
                {
                    if (idents.get_Element(j) is IFeatureIdentifyObj)
                    {
                        idenObj = (IFeatureIdentifyObj)idents.get_Element(j);
                        rowIdenObj = (IRowIdentifyObject)idenObj;
                        feature = (IFeature)rowIdenObj.Row;
                        // The features themselves are collected, not their ids.
                        objectIDs.Add(feature);
                        if (setSelection)
                        {
                            // SelectFeature adds to the map's existing selection, so every feature
                            // identified in the box gets selected.
                            activeView.FocusMap.SelectFeature(mapLayer, feature);
                        }
                    }                    
                }
                // Empties the identify result array after the features have been copied into the
                // list.
                idents.RemoveAll();
            }
	        feature = null;
            return objectIDs;
        }

        public static ArrayList IdentifySegementOnDataClock(ref AxPageLayoutControl pageLayout, ref IEnvelope env, bool SetSelection) 
        {
            IActiveView pgActiveView, dataFrameActiveView;
            IDisplayTransformation dataDisplay, dataFrameDisplay;
            tagRECT deviceRect = default(tagRECT);
            pgActiveView = pageLayout.ActiveView;
            dataFrameActiveView = GetActiveViewFromPageLayout(ref pageLayout);
            dataDisplay = pgActiveView.ScreenDisplay.DisplayTransformation;
            dataFrameDisplay = dataFrameActiveView.ScreenDisplay.DisplayTransformation;
            // The envelope goes from page coordinates to device pixels through the layout's
            // transformation, and then from those pixels to map coordinates through the data
            // frame's. env, which is the caller's object, ends up in map units.
            dataDisplay.TransformRect(env, ref deviceRect, (int)(esriDisplayTransformationEnum.esriTransformToDevice | esriDisplayTransformationEnum.esriTransformPosition));
            dataFrameDisplay.TransformRect(env, ref deviceRect, (int)(esriDisplayTransformationEnum.esriTransformToMap | esriDisplayTransformationEnum.esriTransformPosition));
            // The layout's active view is passed on; its FocusMap supplies the layer that is
            // identified.
            return IdentifyFeaturesOnDataClock(ref pgActiveView, ref env, SetSelection);
        }
        
        public static IActiveView GetActiveViewFromPageLayout(ref AxPageLayoutControl pageLayout)
        {
            IElement mapElement;
            IGraphicsContainer pgGC;
            IMapFrame mapFrame;

            try
            {
                pgGC = pageLayout.GraphicsContainer;
                pgGC.Reset();
                mapElement = pgGC.Next();

                while (mapElement != null)
                {
                    // The first map frame in graphics container order is used; a layout with no
                    // map frame returns null.
                    if (mapElement is IMapFrame)
                    {
                        mapFrame = (IMapFrame)mapElement;
                        return (IActiveView)mapFrame.Map;
                    }
                    mapElement = pgGC.Next();
                }
                return null;
            }
            finally
            {
                mapElement = null;
                pgGC = null;
                mapFrame = null;
            }
        }
       
        /// <summary>
        /// Picks the feature nearest the clicked point within a box 0.1 pixel wide. Features are
        /// identified on the first layer of the map only.
        /// </summary>
        public static IFeature IdentifySegementOnDataClock(ref AxPageLayoutControl pageLayout, int x, int y, bool setSelection) 
        {
            IActiveView artiveView, activeMapView = null;
            IPoint point;
            IEnvelope env;
            IProximityOperator prox;
            IFeature objOut = null, feat;
            IGeometry shape;
            ArrayList objIDs = new ArrayList();
            double Dist;
            double minDist = -1;
            double OIDTol;

            try
            {
                artiveView = pageLayout.ActiveView;
                activeMapView = GetActiveViewFromPageLayout(ref pageLayout);
                // Screen x and y are converted with the data frame's transformation, so the point
                // is in map coordinates.
                point = activeMapView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
                env = point.Envelope;
              
                OIDTol = 0.1; 
                // The 0.1 pixel tolerance is converted through the layout view's display
                // transformation, artiveView, and not through the data frame's.
                OIDTol = CAUtility.ConvertPixelsToMapUnits(artiveView, OIDTol);
                env.Width = OIDTol;
                env.Height = OIDTol;
                env.CenterAt(point);
                // setSelection is passed through unchanged, so every feature inside the box is
                // selected, not only the nearest one returned below.
                objIDs = IdentifyFeaturesOnDataClock(ref artiveView, ref env, setSelection);

                if (objIDs.Count == 0)
                {
                    return null;
                }

                // Distances are measured from the search box, not from the clicked point, so any
                // feature that touches the box has distance 0.
                prox = (IProximityOperator)env;
                for (int i = 0; i <= objIDs.Count - 1; i++)
                {
                    feat = (IFeature)objIDs[i];
                    shape = feat.Shape;
                    Dist = prox.ReturnDistance(shape);
                    // The first distance sets the starting minimum just above itself, so the first
                    // feature is always taken before closer ones replace it.
                    if (minDist < 0d)
                    {
                        minDist = Dist + 1;
                    }
                    if (Dist < minDist)
                    {
                        minDist = Dist;
                        objOut = feat;
                    }
                }
                return objOut;
            }
            finally
            {
                activeMapView = null;
                point = null;
                env = null;
                objOut = null;
                prox = null;
                feat = null;
                shape = null;
            }
        }

        /// <summary>
        /// Estimates a grid size from feature envelopes. When the average short-to-long side ratio
        /// is above 0.5 it returns the midpoint of the smallest and largest envelope sides;
        /// otherwise it returns half the largest side. Points and multipoints use area per feature
        /// instead.
        /// </summary>
        public static double FindDefaultSpatialIndexSize(ref IGeometryCollection geomCol)
        {
            const double ratioThreshold = 0.5;
            const double defaultSize = 10000;
            const double maxSamples = 1000;
            const double hundred = 100;

            long geomCount;
            double loopCount;
            double ppl;
            double minWid = 1e15;
            double maxWid = 0.0;
            double geomWidthHeightRatio = 1.0;

            IGeometry geom;
            IEnvelope env;

            try
            {
                // geomCount is one less than the number of geometries. For example, 101 geometries
                // give 100, which is not above 100, so every geometry is sampled.
                geomCount = geomCol.GeometryCount - 1;
                // Fewer than two geometries fall back to the default size of 10000.
                if (geomCount <= 0)
                {
                    return defaultSize;
                }

                // More than 100 geometries sample about one in ten, capped at 1000 samples.
                if (geomCount > hundred)
                {
                    ppl = 0.1;
                }
                else
                {
                    ppl = 1.0;
                }

                // The shape type of the first geometry decides the method for the whole
                // collection.
                if ((((geomCol.get_Geometry(0)).GeometryType == esriGeometryType.esriGeometryPoint)
                    | (geomCol.get_Geometry(0).GeometryType == esriGeometryType.esriGeometryMultipoint)))
                {
                    return CalcDefaultSpatialIndexPoint(ref geomCol);
                }

                // Example: 2001 geometries give 2000 × 0.1 = 200 samples. 20001 geometries give
                // 2000, which is capped to 1000.
                loopCount = geomCount * ppl;
                if (loopCount > maxSamples)
                {
                    loopCount = maxSamples;
                }

                for (int iCount = 0; iCount <= geomCol.GeometryCount - 1; iCount++)
                {
                    geom = geomCol.get_Geometry(iCount);
                    env = geom.Envelope;
                    maxWid = Math.Max(maxWid, Math.Max(env.Width, env.Height));
                    minWid = Math.Min(minWid, Math.Min(env.Width, env.Height));

                    // Once any envelope has zero width or height, each later sample adds only
                    // 0.0001 to the ratio sum, pushing the result towards half the largest side.
                    if (minWid != 0.0)
                    {
                        // minWid already includes this envelope, so a zero side always takes the
                        // else branch and a 0/0 division cannot happen here.
                        geomWidthHeightRatio = geomWidthHeightRatio + (Math.Min(env.Width, env.Height) / Math.Max(env.Width, env.Height));
                    }
                    else
                    {
                        geomWidthHeightRatio = geomWidthHeightRatio + 0.0001;
                    }

                    // The step equals geomCount / loopCount: for 2000 over 200, the loop adds 9
                    // and the for statement 1, so indices 0, 10, 20 and so on are read. With ppl 1
                    // the step is 1 and every geometry is read.
                    for (long jCount = 1; jCount < (geomCount / loopCount); jCount++)
                    {
                        iCount = iCount + 1;
                        if (iCount > (geomCol.GeometryCount - 1))
                        {
                            break;
                        }
                    }
                }

                // Example: three square envelopes of 10, 20 and 40 give a ratio sum of 1 + 3 = 4
                // over loopCount 2, which is 2 and above 0.5, so the result is 10 + 30 / 2 = 25.
                if ((geomWidthHeightRatio / loopCount) > ratioThreshold)
                {
                    return minWid + ((maxWid - minWid) / 2.0);
                }
                else
                {
                    return maxWid / 2.0;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + 
                    exc.ToString(), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return defaultSize;
            }
            finally
            {
                geom = null;
                env = null;
            }
        }

        public static double FindDefaultSpatialIndexSize(ref IFeatureClass featureClass)
        {
            const double ratioThreshold = 0.5;
            const double defaultSize = 10000;
            const double maxSamples = 1000;
            const double hundred = 100;

            long geomCount;
            double loopCount;
            double ppl = 1.0;
            double minWid = 1e15;            
            double maxWid = 0.0;
            double geomWidthHeightRatio = 1.0;

            IFeatureCursor cursor;
            IFeature feature;
            IEnvelope env;

            try
            {
                geomCount = featureClass.FeatureCount(null) - 1;
                if (geomCount <= 0)
                {
                    return defaultSize;
                }

                if (geomCount > hundred)
                {
                    ppl = 0.1;
                }
                else
                {
                    ppl = 1.0;
                }

                if ((featureClass.ShapeType == esriGeometryType.esriGeometryPoint) | (featureClass.ShapeType == esriGeometryType.esriGeometryMultipoint))
                {
                    return CalcDefaultSpatialIndexPoint(ref featureClass);
                }

                loopCount = geomCount * ppl;
                if (loopCount > maxSamples)
                {
                    loopCount = maxSamples;
                }

                // A recycling cursor reuses the feature object, which works here because only the
                // extent is read before the next fetch.
                cursor = featureClass.Search(null, true);
                feature = cursor.NextFeature();
                while (feature != null)
                {
                    env = feature.Extent;
                    maxWid = Math.Max(maxWid, Math.Max(env.Width, env.Height));
                    minWid = Math.Min(minWid, Math.Min(env.Width, env.Height));

                    if (minWid != 0.0)
                    {
                        geomWidthHeightRatio = geomWidthHeightRatio + (Math.Min(env.Width, env.Height) / Math.Max(env.Width, env.Height));
                    }
                    else
                    {
                        geomWidthHeightRatio = geomWidthHeightRatio + 0.0001;
                    }

                    // This counter starts at 0, so it fetches geomCount / loopCount features per
                    // step. That gives the same stride as the collection overload, whose counter
                    // starts at 1 but which also relies on the for increment.
                    for (long jCount = 0; jCount < (geomCount / loopCount); jCount++)
                    {
                        feature = cursor.NextFeature();
                        if (feature == null)
                        {
                            break; 
                        }
                    }
                }

                if ((geomWidthHeightRatio / loopCount) > ratioThreshold)
                {                     
                    return minWid + ((maxWid - minWid) / 2.0);
                }
                else
                {                 
                    return maxWid / 2.0;
                }
            }
            catch (Exception exc)
            {
                
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + 
                    exc.ToString(), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return defaultSize;
            }
            finally
            {
                cursor = null;
                feature = null;
                env = null;
            }           
        }

        /// <summary>
        /// Point grid size is the side of the square each point would occupy evenly, for example an
        /// extent of 10000 by 4000 with 40 points gives sqrt(1,000,000) = 1000.
        /// </summary>
        public static double CalcDefaultSpatialIndexPoint(ref IGeometryCollection geomCol)
        {
            IEnvelope extent;
            IGeometry geom;

            try
            {
                // The collection object itself must also be a geometry, such as a multipoint, or
                // the cast throws and 1000 is returned after a message.
                geom = (IGeometry)geomCol;
                extent = geom.Envelope;

                double area, featureCount;
                featureCount = geomCol.GeometryCount;

                // An empty extent or no features returns 1000.
                if ((featureCount == 0) | (extent.IsEmpty))
                {
                    return 1000;
                }
                else
                {
                    area = extent.Height * extent.Width;
                    return Math.Sqrt((area / featureCount));
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return 1000;
            }
            finally
            {
                geom = null;
                extent = null;
            }
        }

        public static double CalcDefaultSpatialIndexPoint(ref IFeatureClass featureclass)
        {
            IGeoDataset geoDataset;
            IEnvelope extent;

            try
            {
                geoDataset = (IGeoDataset)featureclass;
                extent = geoDataset.Extent;

                double area, featureCount;
                // FeatureCount(null) counts every feature. The extent is the dataset's stored
                // extent, not one computed from the features.
                featureCount = featureclass.FeatureCount(null);

                if ((featureCount == 0) | extent.IsEmpty)
                {
                    return 1000;
                }
                else
                {
                    area = extent.Height * extent.Width;
                    return Math.Sqrt((area / featureCount));
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), 
                    (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                return 1000;
            }
            finally
            {
                geoDataset = null;
                extent = null;
            }
        }

        /// <summary>
        /// Selects the first item matching any default, otherwise the first item, and leaves an
        /// empty combo alone.
        /// </summary>
        public static void SetDefaultComboSelection(ref ComboBox combo, ArrayList defaults)
        {
            int ind;

            // Defaults are tried in order against the combo items. Because the comparison ignores
            // case, "beat" selects an item "BEAT".
            ind = ReturnNamedField(combo.Items, defaults);
            if (ind == -1)
            {
                if ((combo.Items.Count) > 0)
                {
                    combo.SelectedIndex = 0;
                }
            }
            else
            {
                combo.SelectedIndex = ind;
            }
        }

        /// <summary>
        /// A zero factory code uses the alternate spatial reference string when one is given, and
        /// otherwise a fixed factory code. The XY domain is applied in every case.
        /// </summary>
        public static ISpatialReference CreateSpatialRefFromFactoryCode(int factCode, XYDomain xyDomain, string alternateSpatialRefString)
        {
            try
            {
                ISpatialReference spatRef;
                ISpatialReferenceFactory2 spatialReferenceEnvironment = new SpatialReferenceEnvironmentClass();

                if (factCode == 0)
                {

                    if (!string.IsNullOrEmpty(alternateSpatialRefString)) {
                        int factoryCode;
                        // The string is parsed into a spatial reference. The factory code it
                        // returns is not used.
                        spatialReferenceEnvironment.CreateESRISpatialReference(alternateSpatialRefString, out spatRef, out factoryCode);

                        // SetDomain takes the bounds in the order XMin, XMax, YMin, YMax, the same
                        // order as on the XYDomain object.
                        spatRef.SetDomain(xyDomain.XMin, xyDomain.XMax, xyDomain.YMin, xyDomain.YMax);
                    }
                    else {
                        spatRef = (ISpatialReference)spatialReferenceEnvironment.CreateSpatialReference(27700);
                        spatRef.SetDomain(xyDomain.XMin, xyDomain.XMax, xyDomain.YMin, xyDomain.YMax);
                    }
                }
                else
                {
                    spatRef = spatialReferenceEnvironment.CreateSpatialReference(factCode);
                    spatRef.SetDomain(xyDomain.XMin, xyDomain.XMax, xyDomain.YMin, xyDomain.YMax);
                }

                return spatRef;
            }
            catch (COMException exc)
            {
                // Only COM failures are wrapped with the localised ErrorSpatialRef message. Other
                // exceptions, such as a null xyDomain, pass through unwrapped.
                throw new ApplicationException((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorSpatialRef"), exc);
            }
        }

        /// <summary>
        /// Sums geodesic lengths segment by segment in metres. The polyline is projected in place
        /// when its factory code differs, so the caller's geometry is changed.
        /// </summary>
        public static double CalculateGeographicDistance(IPolyline polyLine, CAProjectionEngWrapper projWrapper)
        {
            ISegmentCollection segColl;
            ISegment segment;
            double distMeters;
            double distance = 0;
            try
            {

                // Spatial references without a factory code both report 0, so two different custom
                // references count as equal and no projection happens.
                if (polyLine.SpatialReference.FactoryCode != projWrapper.SpatRef.FactoryCode)
                {
                    polyLine.Project(projWrapper.SpatRef);
                }

                segColl = (ISegmentCollection)polyLine;
                double radBear, radEndBear;
                for (int iInd = 0; iInd < segColl.SegmentCount; iInd++)
                {
                    segment = segColl.get_Segment(iInd);
                    // Only FromPoint and ToPoint are used, so a curved segment is measured as the
                    // geodesic between its two endpoints. The two bearings are discarded.
                    projWrapper.GeodesicDistance(segment.FromPoint, segment.ToPoint, out distMeters, out radBear, out radEndBear);
                    distance += distMeters;
                }
                return distance;
            }
            finally
            {
                segColl = null;
                segment = null;
            }
        }

        public static void ReleaseComObject(object comObject)
        {
            if(comObject != null)
            {
                // Marshal.ReleaseComObject throws ArgumentException for an object that is not a
                // COM wrapper, so only COM references should be passed.
                Marshal.ReleaseComObject(comObject);
            }
        }

        public static void ReleaseComObjects(params object[] comObjects)
        {
            foreach (object comObject in comObjects)
            {
                if (comObject != null)
                {
                    ReleaseComObject(comObject);
                }
            }
        }

        /// <summary>
        /// Colours from blue to red over 510 steps, stretched across two standard deviations of
        /// band 0. Any failure is written to the console and null is returned.
        /// </summary>
        public static IRasterRenderer StretchRenderer(IRasterDataset rasterDataset)
        {
            try
            {
                //Create a new color ramp
                IRgbColor fromColor = new RgbColorClass();
                fromColor.Red = 0;
                fromColor.Green = 0;
                fromColor.Blue = 255;
                IRgbColor toColor = new RgbColorClass();
                toColor.Red = 255;
                toColor.Green = 0;
                toColor.Blue = 0;
                IAlgorithmicColorRamp colorRamp = new AlgorithmicColorRampClass();
                // 510 colours spread evenly from the blue start to the red end.
                colorRamp.Size = 510;
                colorRamp.FromColor = fromColor;
                colorRamp.ToColor = toColor;
                bool succeeded;
                colorRamp.CreateRamp(out succeeded);

                //Create a rasterStretchColorRampRenderer
                IRasterStretchColorRampRenderer stretchRenderer = new RasterStretchColorRampRendererClass();
                IRasterRenderer rasterRenderer = (IRasterRenderer)stretchRenderer;
                rasterRenderer.Raster = rasterDataset.CreateDefaultRaster();
                // The renderer is bound to a default raster from the dataset and updated before
                // the band, ramp and stretch settings are applied.
                rasterRenderer.Update();

                stretchRenderer.BandIndex = 0;
                stretchRenderer.ColorRamp = colorRamp;
                IRasterStretch rasterStretch = (IRasterStretch)rasterRenderer;
                rasterStretch.StretchType = esriRasterStretchTypesEnum.esriRasterStretch_StandardDeviations;
                rasterStretch.StandardDeviationsParam = 2.0;

                return rasterRenderer;
            }
            catch (Exception exc)
            {
                // Errors are written only to the console, so no message box is shown.
                Console.WriteLine(exc.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the name with one more than the highest bracketed number on layers starting with
        /// the same text, ignoring case, for example "Hotspots (2)" present gives "Hotspots (3)".
        /// An empty map gives "(1)".
        /// </summary>
        public static string GetNextLayerName(ref IApplication application, string layerName)
        {
            IMxDocument document = null;
            IMap map = null;
            IEnumLayer mapLayers;
            ILayer layer;
            int incrementValue = 0;

            document = (IMxDocument)application.Document;
            map = document.FocusMap;
            // The base name is trimmed and upper-cased for comparison only; the returned text uses
            // layerName exactly as passed.
            string tmpLayerName = layerName.Trim().ToUpper();

            try
            {
                if (map.LayerCount == 0)
                {
                    incrementValue = 1;
                    return string.Format("{0} ({1})", layerName, incrementValue);
                }
                else
                {
                    mapLayers = map.get_Layers(null, true);
                    mapLayers.Reset();
                    layer = mapLayers.Next();
                    string lyrName = "";
                    int val = 0;
                    while (layer != null)
                    {
                        lyrName = layer.Name;
                        lyrName = lyrName.Trim().ToUpper();

                        // A prefix test, so "Hotspots Old (7)" also counts for "Hotspots" and
                        // pushes the result to "Hotspots (8)". Layers without a bracketed number
                        // leave the count unchanged, giving "(1)".
                        if (lyrName.StartsWith(tmpLayerName))
                        {
                            // Searching right to left takes the last bracketed number in the name.
                            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(lyrName, @"\([0-9]+\)", System.Text.RegularExpressions.RegexOptions.RightToLeft);  
                            if (match.Success)
                            {
                                lyrName = match.Value;
                                lyrName = lyrName.Replace("(", "");
                                lyrName = lyrName.Replace(")", "");
                                // A bracketed number too large for int fails TryParse and counts
                                // as 0.
                                if (!int.TryParse(lyrName, out val))
                                {
                                    val = 0;
                                }

                                if (val > incrementValue)
                                {
                                    incrementValue = val;
                                }
                            }
                        }
                        layer = mapLayers.Next();
                    }

                    incrementValue++;
                    return string.Format("{0} ({1})", layerName, incrementValue);
                }
            }
            finally
            {
                document = null;
                map = null;
                mapLayers = null;
                layer = null;
            }
        }

        /// <summary>
        /// Polygon classes are unioned into one polygon; any other shape type is unioned as a
        /// multipoint.
        /// </summary>
        public static IGeometry getAOI(IFeatureClass featureClass) 
        {
            IEnumGeometry enumGeometry;
            IEnumGeometryBind enumGeometryBind;
            ITopologicalOperator unionedPolygon;
            IGeometry geom = null, retVal;

            try
            {
                enumGeometry = new EnumFeatureGeometryClass();
                enumGeometryBind = (IEnumGeometryBind)enumGeometry;
                // A null filter binds every feature in the class as the geometry source.
                enumGeometryBind.BindGeometrySource(null, featureClass);

                if (featureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                {
                    unionedPolygon = new PolygonClass();
                }
                else
                {
                    unionedPolygon = new MultipointClass();
                }

                unionedPolygon.ConstructUnion(enumGeometry);
                geom = (IGeometry)unionedPolygon;
                retVal = geom;
                return retVal;
            }
            catch (Exception exc)
            {
                // The rethrown exception keeps only the message text; the original exception type
                // and stack are not passed on.
                throw new Exception(exc.Message);
            }
            finally
            {
                enumGeometry = null;
                enumGeometryBind = null;
                unionedPolygon = null;
                geom = null;
            }
        }

        public static IGeometry getAOI(ISelectionSet selectionSet)
        {
            IEnumGeometry enumGeometry;
            IEnumGeometryBind enumGeometryBind;
            ITopologicalOperator unionedPolygon;
            IGeometry geom = null;

            try
            {
                enumGeometry = new EnumFeatureGeometryClass();
                enumGeometryBind = (IEnumGeometryBind)enumGeometry;
                enumGeometryBind.BindGeometrySource(null, selectionSet);
                // Always unioned as a polygon, whatever the shape type of the selected features.
                unionedPolygon = new PolygonClass();
                unionedPolygon.ConstructUnion(enumGeometry);
                geom = (IGeometry)unionedPolygon;
                return geom;
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
            finally
            {
                enumGeometry = null;
                enumGeometryBind = null;
                unionedPolygon = null;
                geom = null;
            }
        }

        /// <summary>
        /// Containers get a caption but no tooltip; their children are handled recursively.
        /// </summary>
        private static void RecurseControls(ref Control ctl, ref ToolTip toolTip1, string resourceFormName)
        {
            SetCaption(ref ctl, resourceFormName);                           
            // Tab pages are Panels, so a TabControl's pages are recursed into as well, and
            // SetCaption gives each page its text.
            if ((ctl is TabControl) | (ctl is GroupBox) | (ctl is Panel))
            {
                for (int count = 0; count <= ctl.Controls.Count - 1; count++)
                {
                    Control tabCtl = ctl.Controls[count];
                    RecurseControls(ref tabCtl, ref toolTip1, resourceFormName);
                }

            }
            else
            {
                SetToolTip(ref ctl, ref toolTip1, resourceFormName);
            }
        }
    }
}
