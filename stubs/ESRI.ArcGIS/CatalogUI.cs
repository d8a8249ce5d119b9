// Stand-in for ArcObjects esriCatalogUI (ESRI.ArcGIS.CatalogUI): GxDialog on the standard WinForms
// file dialogs. The object filters decide the file types shown; the chosen file or folder comes back
// as catalog objects (Catalog.GxObjectClass), with FinalLocation, Name and ReplacingObject for saves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.CatalogUI
{
    public partial interface IGxDialog
    {
        bool AllowMultiSelect { get; set; }
        string ButtonCaption { get; set; }
        string Title { get; set; }
        string Name { get; set; }
        IGxObjectFilter ObjectFilter { get; set; }
        object StartingLocation { get; set; }
        IGxObject FinalLocation { get; }
        bool ReplacingObject { get; }
        bool RememberLocation { get; set; }
        IGxCatalog InternalCatalog { get; }
        bool DoModalOpen(int parentWindow, out IEnumGxObject Selection);
        bool DoModalSave(int parentWindow);
    }

    public partial class GxDialogClass : StandInObject, IGxDialog, IGxObjectFilterCollection
    {
        private readonly List<IGxObjectFilter> m_filters = new List<IGxObjectFilter>();
        private int m_default;
        private readonly GxCatalogClass m_catalog = new GxCatalogClass();

        public bool AllowMultiSelect { get; set; }
        /// <summary>
        /// ButtonCaption is stored but never used by this stub's dialogs. In ArcObjects it sets the
        /// caption of the dialog's open or save button.
        /// </summary>
        public string ButtonCaption { get; set; }
        public string Title { get; set; }
        public string Name { get; set; } = "";
        public object StartingLocation { get; set; }
        public IGxObject FinalLocation { get; private set; }
        public bool ReplacingObject { get; private set; }
        /// <summary>
        /// RememberLocation is stored but ignored here. In ArcObjects it makes the dialog remember
        /// the last location visited.
        /// </summary>
        public bool RememberLocation { get; set; }
        public IGxCatalog InternalCatalog { get { return m_catalog; } }

        public IGxObjectFilter ObjectFilter
        {
            get { return m_filters.Count == 0 ? null : m_filters[m_default]; }
            set { m_filters.Clear(); if (value != null) m_filters.Add(value); m_default = 0; }
        }

        public void AddFilter(IGxObjectFilter filter, bool defaultFilter)
        {
            m_filters.Add(filter);
            if (defaultFilter) m_default = m_filters.Count - 1;
        }

        public void RemoveAllFilters() { m_filters.Clear(); m_default = 0; }

        private string Filter()
        {
            List<string> lines = m_filters.OfType<GxFilterBase>().Select(f => f.FileDialogFilter).ToList();
            lines.Add("All files (*.*)|*.*");
            return string.Join("|", lines);
        }

        private string StartDir()
        {
            string s = StartingLocation as string;
            if (s == null && StartingLocation is IGxObject) s = ((IGxObject)StartingLocation).FullName;
            s = WorkspaceClass.LocalPath(s);
            return !string.IsNullOrEmpty(s) && Directory.Exists(s) ? s : null;
        }

        private static IWin32Window Owner(int hWnd)
        {
            return hWnd == 0 ? null : Control.FromHandle(new IntPtr(hWnd));
        }

        public bool DoModalOpen(int parentWindow, out IEnumGxObject Selection)
        {
            using (OpenFileDialog d = new OpenFileDialog())
            {
                d.Title = Title ?? "Open";
                d.Filter = Filter();
                d.FilterIndex = m_default + 1;
                d.Multiselect = AllowMultiSelect;
                d.InitialDirectory = StartDir();
                if (d.ShowDialog(Owner(parentWindow)) != DialogResult.OK)
                {
                    Selection = null;
                    return false;
                }
                List<IGxObject> chosen = d.FileNames.Select(f => Chosen(f, parentWindow)).ToList();
                Selection = chosen.Contains(null) ? null : new EnumGxObjectClass(chosen);
                if (Selection == null) return false;
                FinalLocation = GxObjectClass.ForPath(Path.GetDirectoryName(d.FileName));
                return true;
            }
        }

        public bool DoModalSave(int parentWindow)
        {
            using (SaveFileDialog d = new SaveFileDialog())
            {
                d.Title = Title ?? "Save";
                d.Filter = Filter();
                d.FilterIndex = m_default + 1;
                d.FileName = Name;
                d.InitialDirectory = StartDir();
                d.OverwritePrompt = false;
                if (d.ShowDialog(Owner(parentWindow)) != DialogResult.OK) return false;
                // The location comes back in the form ArcMap gives (backslashes); the name keeps an
                // extension other than the filter's own (a raster saved as "hot.tif").
                string dir = Path.GetDirectoryName(d.FileName).Replace('/', '\\');
                IGxObjectFilter f = ObjectFilter;
                bool own = f is GxFilterBase && ((GxFilterBase)f).Extensions.Contains(Path.GetExtension(d.FileName), StringComparer.OrdinalIgnoreCase);
                Name = own ? Path.GetFileNameWithoutExtension(d.FileName) : Path.GetFileName(d.FileName);
                FinalLocation = GxObjectClass.ForPath(dir);
                bool exists = false;
                if (f != null) f.CanSaveObject(FinalLocation, Name, ref exists);
                else exists = File.Exists(d.FileName);
                ReplacingObject = exists;
                return true;
            }
        }
    }
}
