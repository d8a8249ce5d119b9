// Stand-in for ArcObjects esriGeoDatabaseUI (ESRI.ArcGIS.GeoDatabaseUI): the table control of a table
// window (records the refresh requests; there is no grid on screen).
using System;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.GeoDatabaseUI
{
    public partial interface ITableControl
    {
        void RereadFIDs(ISelectionSet selSet);
        void RemoveAndReloadCache();
        void Redraw();
    }

    public partial class TableControlClass : StandInObject, ITableControl
    {
        public ISelectionSet LastReread { get; private set; }
        public int ReloadCount { get; private set; }
        public void RereadFIDs(ISelectionSet selSet) { LastReread = selSet; }
        public void RemoveAndReloadCache() { ReloadCount++; }
        public void Redraw() { }
    }
}
