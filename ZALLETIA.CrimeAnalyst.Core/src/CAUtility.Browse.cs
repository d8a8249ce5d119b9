/*
 * Shows catalog dialogs for choosing where to save feature classes, tables and rasters, and for
 * picking an Excel table or a spatial database connection. Each public method builds a dialog,
 * shows it modally against the given window handle, reads the chosen location and name back, and
 * releases the dialog in a finally block. Feature class and table saving share one helper, which
 * sorts the chosen location into a data type by its path and checks whether a dataset of that name
 * already exists there. A cancelled dialog returns "", null, or the path built from the references
 * passed in, depending on the method.
 */
using System;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.DataSourcesGDB;

namespace ZALLETIA.CrimeAnalyst.Core
{
    public partial class CAUtility
    {
        /// <summary>
        /// The data type of a save location: a .gdb folder or .mdb file is a geodatabase, a folder
        /// inside one is a feature dataset, a connection (.sde or under "Database Connections") is
        /// SDE, anything else a shapefile folder.
        /// </summary>
        private static CADataTypes GetLocationType(string location)
        {
            // Trailing separators are trimmed so that a folder given as "C:\data\city.gdb\" still
            // ends in ".gdb" and its parent is computed from the right path. A null location
            // becomes "".
            string path = (location ?? "").TrimEnd('\\', '/');
            // GetDirectoryName gives null for a root path, and "" lets the parent checks below
            // call EndsWith.
            string parent = Path.GetDirectoryName(path) ?? "";
            if (path.EndsWith(".sde", StringComparison.OrdinalIgnoreCase) || path.StartsWith("Database Connections", StringComparison.OrdinalIgnoreCase))
            {
                return CADataTypes.CASDEDatabase;
            }
            // A folder directly inside a .sde connection is a dataset. For example,
            // "C:\conn\a.sde\ds" misses both tests above, and its parent "C:\conn\a.sde" ends with
            // .sde.
            if (parent.EndsWith(".sde", StringComparison.OrdinalIgnoreCase))
            {
                return CADataTypes.CASDEDataset;
            }
            if (path.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase))
            {
                return CADataTypes.CAPGDB;
            }
            // For example, "C:\data\city.gdb\Crimes" has the parent "C:\data\city.gdb", so it is a
            // geodatabase dataset.
            if (parent.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) || parent.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase))
            {
                return CADataTypes.CAPGDBDataset;
            }
            // Any other path, such as "C:\data\shapes", is taken as a shapefile folder.
            return CADataTypes.CAShapefile;
        }

        /// <summary>
        /// True when a dataset of that name already exists at the location; a location that cannot
        /// be opened holds nothing.
        /// </summary>
        private static bool DatasetExistsAt(string location, CADataTypes type, string name)
        {
            try
            {
                IDataset dataset;
                IWorkspace ws = OpenWorkspace(location, type, out dataset);
                // A workspace that opens as null also counts as holding no dataset of that name.
                return ws != null && CheckFCExists(ws, name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The default filter is added as the selected one and the others as extra choices.
        /// workspacePath and outName change only on OK, while replacing and dataType are set either
        /// way.
        /// </summary>
        private static string BrowseToSave(int hWnd, string name, ref string workspacePath, ref string outName, out bool replacing, out CADataTypes dataType, bool useSDE, out bool okPressed, IGxObjectFilter defaultFilter, params IGxObjectFilter[] otherFilters)
        {
            IGxDialog dialog = new GxDialogClass();
            IGxObjectFilterCollection filters = (IGxObjectFilterCollection)dialog;
            try
            {
                filters.AddFilter(defaultFilter, true);
                foreach (IGxObjectFilter filter in otherFilters)
                {
                    filters.AddFilter(filter, false);
                }
                dialog.Name = name;
                // When SDE is wanted and no path is given, the dialog opens at the database
                // connections folder; otherwise it opens at the path passed in.
                dialog.StartingLocation = (useSDE && string.IsNullOrEmpty(workspacePath)) ? "Database Connections" : workspacePath;
                dialog.AllowMultiSelect = false;
                okPressed = dialog.DoModalSave(hWnd);
                if (okPressed)
                {
                    workspacePath = dialog.FinalLocation.FullName;
                    outName = dialog.Name;
                }
                // This runs after the OK check, so a cancelled dialog still reports the type of
                // the original path.
                dataType = GetLocationType(workspacePath);
                // On OK, the dialog's own replace flag or an existing dataset marks the save as
                // replacing. On cancel only the existence check applies, so the caller still
                // learns whether the original target is taken.
                replacing = okPressed ? (dialog.ReplacingObject || DatasetExistsAt(workspacePath, dataType, outName)) : DatasetExistsAt(workspacePath, dataType, outName);
                // Location and name are joined even when cancelled, so a caller that ignores
                // okPressed gets the path it passed in.
                return EnsureBackSlash(workspacePath) + outName;
            }
            finally
            {
                // Releasing in finally frees the COM dialog even when showing it or the existence
                // check throws.
                ReleaseComObjects(dialog);
                dialog = null;
                filters = null;
            }
        }

        /// <summary>
        /// Lets the user choose where a new feature class goes. Cancelling keeps the path and name
        /// passed in; the result is always "location\name".
        /// </summary>
        public static string BrowseToSaveFeatureClass(int hWnd, string name, ref string workspacePath, ref string outName, out bool replacing, out CADataTypes dataType, bool useSDE, out bool okPressed)
        {
            // Shapefiles are the default filter, and feature classes are offered as the other
            // choice.
            return BrowseToSave(hWnd, name, ref workspacePath, ref outName, out replacing, out dataType, useSDE, out okPressed, new GxFilterShapefilesClass(), new GxFilterFeatureClassesClass());
        }

        public static string BrowseToSaveFeatureClass(int hWnd, string name, ref string workspacePath, ref string outName, out bool replacing, out CADataTypes dataType, bool useSDE)
        {
            // okPressed is discarded here, so callers of this overload cannot tell OK from cancel
            // directly.
            bool okPressed;
            return BrowseToSaveFeatureClass(hWnd, name, ref workspacePath, ref outName, out replacing, out dataType, useSDE, out okPressed);
        }

        public static string BrowseToSaveTable(int hWnd, string name, ref string workspacePath, ref string outName, out bool replacing, out CADataTypes dataType, bool useSDE)
        {
            bool okPressed;
            // Only the tables filter is offered.
            return BrowseToSave(hWnd, name, ref workspacePath, ref outName, out replacing, out dataType, useSDE, out okPressed, new GxFilterTablesClass());
        }

        /// <summary>
        /// Lets the user choose a folder and name for a raster. The format follows the extension
        /// typed (none gives "GRID"). Returns "" when cancelled, leaving the references unchanged.
        /// </summary>
        public static string BrowseToSaveGRID(int hWnd, string name, ref string folder, ref string gridName, out bool replacing, out string format)
        {
            IGxDialog dialog = new GxDialogClass();
            try
            {
                dialog.ObjectFilter = new GxFilterRasterDatasetsClass();
                dialog.Name = name;
                dialog.StartingLocation = folder;
                // Defaults are set before the dialog is shown so that both out parameters are
                // assigned on the cancel path too.
                replacing = false;
                format = "GRID";
                if (!dialog.DoModalSave(hWnd))
                {
                    return "";
                }
                folder = dialog.FinalLocation.FullName;
                gridName = dialog.Name;
                // The extension is compared in lower case, so ".TIF" also gives TIFF, while an
                // unlisted one such as ".png" keeps "GRID". The extension stays part of gridName.
                switch (Path.GetExtension(gridName).ToLower())
                {
                    case ".tif":
                        format = "TIFF";
                        break;
                    case ".img":
                        format = "IMAGINE Image";
                        break;
                    case ".jpg":
                        format = "JPG";
                        break;
                    case ".bmp":
                        format = "BMP";
                        break;
                }
                // Only the dialog's own replace flag is used here, with no separate existence
                // check as for feature classes.
                replacing = dialog.ReplacingObject;
                return EnsureBackSlash(folder) + gridName;
            }
            finally
            {
                ReleaseComObjects(dialog);
                dialog = null;
            }
        }

        /// <summary>
        /// Lets the user pick an Excel table; null when cancelled.
        /// </summary>
        public static IGxObject BrowseToExcelTable(int hWnd, string title)
        {
            IGxDialog dialog = new GxDialogClass();
            IEnumGxObject selection;
            try
            {
                dialog.ObjectFilter = new GxFilterExcelTablesClass();
                dialog.AllowMultiSelect = false;
                if (!string.IsNullOrEmpty(title))
                {
                    dialog.Title = title;
                }
                // DoModalOpen returns false when the user cancels.
                if (!dialog.DoModalOpen(hWnd, out selection))
                {
                    return null;
                }
                // With multi-select off, Reset and then Next return the single chosen object.
                selection.Reset();
                return selection.Next();
            }
            finally
            {
                ReleaseComObjects(dialog);
                dialog = null;
            }
        }

        /// <summary>
        /// Lets the user pick a spatial database connection. Returns its full name, or "" when
        /// cancelled; server and instance come from the connection when it can be read.
        /// </summary>
        public static string BrowseToSDEDatabase(int hWnd, string database, ref string server, ref string instance)
        {
            IGxDialog dialog = new GxDialogClass();
            IEnumGxObject selection;
            IGxObject connection;
            try
            {
                dialog.ObjectFilter = new GxFilterSpatialDatabaseConnectionsClass();
                dialog.StartingLocation = "Database Connections";
                dialog.Name = database;
                if (!dialog.DoModalOpen(hWnd, out selection))
                {
                    return "";
                }
                selection.Reset();
                connection = selection.Next();
                // An empty selection also gives "".
                if (connection == null)
                {
                    return "";
                }
                try
                {
                    IPropertySet props = new SdeWorkspaceFactoryClass().ReadConnectionPropertiesFromFile(connection.FullName);
                    // Convert.ToString turns a missing property value into "" rather than null.
                    server = Convert.ToString(props.GetProperty("SERVER"));
                    instance = Convert.ToString(props.GetProperty("INSTANCE"));
                }
                catch (Exception)
                {
                    // A connection that cannot be read keeps the server and instance given.
                }
                // The connection name is returned even when its properties could not be read.
                return connection.FullName;
            }
            finally
            {
                ReleaseComObjects(dialog);
                dialog = null;
            }
        }
    }
}
