/*
 * Declares the types shared by crime-count processing: a field description struct and the
 * interface that a processor implements. The interface takes its options through set-only
 * properties such as the worker, cancel tracker, classification field, Simple and UseSelection. It
 * runs through ProcessCrimeCounts and CreateOutputClass, and exposes results as an output feature
 * class or table and an unmatched count.
 */
using System.Collections.Generic;

using System.Windows.Forms;

using ESRI.ArcGIS.Output;
namespace ZALLETIA.CrimeAnalyst.Tools
{
    public struct CrimeCountsField
    {
        public string alias;
        public string searchValues;
        public string actualName;

    }

    /// <summary>
    /// Options have setters only, so callers cannot read them back through this interface.
    /// </summary>
    public interface ICACrimeCountsProcessor
    {
        void CreateOutputClass();
        System.ComponentModel.BackgroundWorker Bgw { set; }
        ESRI.ArcGIS.esriSystem.ITrackCancel CancelTracker { set; }
        List<CarryField> CarryFields { get; }
        string[] ShowValuesUnMatched(ESRI.ArcGIS.Carto.IFeatureSelection fSel, object pointsLayer);
        string ClassificationField { set; }
        ZALLETIA.CrimeAnalyst.Core.CAUtility.CADataTypes DBTypeFC { get; }
        ESRI.ArcGIS.Geodatabase.IFeatureClass OutFeatureClass { get; }
        ESRI.ArcGIS.Geodatabase.ITable OutTable { get; }
        long TotalUnmatched { get; }
        void ProcessCrimeCounts(object pointsLayer);
        List<CrimeCountsField> OutFieldNames { get; set; }
        bool Simple { set; }
        bool UseSelection { set; }
        ESRI.ArcGIS.Geodatabase.IFields CreateFieldsForTable(object polygonLayerFields);
        ESRI.ArcGIS.Geodatabase.IFields CreateFieldsForFeatureclass(object polygonLayerFields, ESRI.ArcGIS.Geometry.ISpatialReference spatRef, double spatialIndexSize);
    }
}
