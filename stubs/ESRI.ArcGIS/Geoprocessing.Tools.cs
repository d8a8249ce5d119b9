// Stand-in for the geoprocessor's own environment settings (esriGeoprocessing GPEnvironmentManager):
// a run starts with the system environments the tools read, at their defaults; the geodatabase
// configuration keyword ("configKeyword") is an empty string unless set. Also the workspace
// (esriGeoDatabase Workspace) naming rule for new datasets in a shapefile folder, and the table view
// type's values made from text (a feature layer or feature class is taken as a feature layer).
using System.IO;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    public partial class GPEnvironmentManagerClass
    {
        public GPEnvironmentManagerClass()
        {
            m_environments.Add(new GPEnvironmentClass { Category = "Geodatabase Settings", Name = "configKeyword", DisplayName = "Output CONFIG Keyword", DataType = new GPStringTypeClass(), Value = new GPStringClass() });
        }
    }

    public partial class GPTableViewTypeClass
    {
        /// <summary>A feature layer of the map, or a feature class path, gives a feature layer value; other text a table view.</summary>
        public override IGPValue CreateValue(string text)
        {
            GPFeatureLayerClass layer = new GPFeatureLayerClass();
            layer.SetAsText(text);
            return layer.Layer() != null ? layer : base.CreateValue(text);
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class WorkspaceClass
    {
        /// <summary>The name a new dataset takes: in a shapefile folder a name given with its file
        /// extension (a tool's output path "out.shp" or "out.dbf") names the dataset "out".</summary>
        internal string DatasetName(string name)
        {
            string ext = Kind == WorkspaceKind.Shapefile && name != null ? Path.GetExtension(name).ToLowerInvariant() : "";
            return ext == ".shp" || ext == ".dbf" ? Path.GetFileNameWithoutExtension(name) : name;
        }
    }
}
