using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration;

namespace ArcMapHost
{
    /// <summary>
    /// Does ArcMap's part for the extension: the stand-in application with a map of the shapefiles
    /// named on the command line (its workbooks opened in Excel, see Workbooks), the extension started
    /// and enabled, the document events raised, its toolbar, menu and dockable windows shown, and the
    /// Customize menu offering the extension's commands that no bar holds.
    /// "--gp tool values..." runs one geoprocessing tool.
    /// </summary>
    public static class Host
    {
        public const string ToolbarID = "{ad529123-5cec-4ffa-911f-8b58b39c984f}";
        private static readonly string[] s_dockWindowIDs = { "{117a4fbd-47de-40c1-8b66-d3da38967299}", "{D486FDA5-1661-4438-921D-E5B7AB550186}" };

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "--gp") return GPHost.Run(args.Skip(1).ToArray());
            MxApplicationClass app = Setup(Workbooks.Open(args));
            CAExtension extension = Start(app);
            Application.EnableVisualStyles();
            Application.Run(new HostWindow(app));
            ((MxDocumentClass)app.Document).RaiseCloseDocument();
            extension.Shutdown();
            return 0;
        }

        /// <summary>Sets InstallDir (and ArcGIS's own install key, as the ArcGIS setup writes it) to
        /// this program's folder, registers the extension's classes as installing them does (each
        /// [ComRegisterFunction] called) and creates the application, its map holding one layer per
        /// shapefile (a network layer per street network .rs file).</summary>
        public static MxApplicationClass Setup(params string[] shapefiles)
        {
            string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZALLETIA\Tools\AnalystSuite"))
            {
                key.SetValue("InstallDir", folder);
            }
            string version = ESRI.ArcGIS.RuntimeManager.ActiveRuntime.Version;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ESRI\Desktop" + version))
            {
                key.SetValue("RealVersion", version);
                key.SetValue("InstallDir", folder);
            }
            foreach (Type t in typeof(CAExtension).Assembly.GetTypes())
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(typeof(ComRegisterFunctionAttribute), false)))
                    m.Invoke(null, new object[] { RegKey(t) });
            }
            MxApplicationClass app = new MxApplicationClass();
            IMap map = ((IMxDocument)app.Document).FocusMap;
            IWorkspaceFactory factory = new ShapefileWorkspaceFactoryClass();
            foreach (string file in shapefiles)
            {
                string path = Path.GetFullPath(file);
                if (path.EndsWith(".rs", StringComparison.OrdinalIgnoreCase))
                {
                    // A street network (SDC): a network layer, as ArcMap adds one for an .rs file.
                    map.AddLayer(new NetworkLayerClass { NetworkDataset = SDCNetworkDatasetClass.Open(path), Name = Path.GetFileNameWithoutExtension(path) });
                    continue;
                }
                IFeatureWorkspace workspace = (IFeatureWorkspace)factory.OpenFromFile(Path.GetDirectoryName(path), 0);
                IFeatureLayer layer = new FeatureLayerClass();
                layer.FeatureClass = workspace.OpenFeatureClass(Path.GetFileNameWithoutExtension(path));
                layer.Name = Path.GetFileNameWithoutExtension(path);
                map.AddLayer(layer);
            }
            return app;
        }

        /// <summary>ArcMap's start: the extension is created and started, its saved state (enabled) is
        /// set, the dockable windows and the toolbar are created, and the new document is announced;
        /// the Customize menu then offers each command registered in the extension's category that
        /// no bar holds, as ArcMap's Customize dialog lists it.</summary>
        public static CAExtension Start(MxApplicationClass app)
        {
            CAExtension extension = new CAExtension();
            app.AddExtension(extension);
            object initializationData = app;
            extension.Startup(ref initializationData);
            ((IExtensionConfig)extension).State = esriExtensionState.esriESEnabled;
            foreach (string id in s_dockWindowIDs)
            {
                app.GetDockableWindow(new UIDClass { Value = id });
            }
            CommandBarsClass bars = (CommandBarsClass)app.Document.CommandBars;
            bars.AddBar(ToolbarID);
            ((MxDocumentClass)app.Document).RaiseNewDocument();
            ICommandBar customize = (ICommandBar)bars.Find("esriArcMapUI.MxCustomizeMenu", false, true);
            object end = null;
            foreach (Type t in typeof(CAExtension).Assembly.GetTypes().Where(t => CategoryRegistrations.IsRegistered("ESRI Mx Commands", RegKey(t))))
            {
                UID id = new UIDClass { Value = t.GUID.ToString("B") };
                if (bars.Find(id, false, true) == null && bars.Find(id, false, false).Category == "Crime Analyst") customize.Add(id, ref end);
            }
            return extension;
        }

        /// <summary>The key RegAsm names a class by when it calls the class's registration functions.</summary>
        private static string RegKey(Type t)
        {
            return @"HKEY_CLASSES_ROOT\CLSID\" + t.GUID.ToString("B").ToUpperInvariant();
        }
    }
}
