// Stand-in for the geoprocessor's own environment settings (esriGeoprocessing GPEnvironmentManager):
// a run starts with the system environments the tools read, at their defaults; the geodatabase
// configuration keyword ("configKeyword") is an empty string unless set.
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
}
