using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// Settings contract for a renderer that groups nearby points into cluster symbols, with
    /// optional labels and a separate symbol for points left unclustered.
    /// </summary>
    public interface ICAPointClusterRenderer
    {
        /// <summary>
        /// Ramp Colours to use as String
        /// </summary>
        string DatasetRendererValues { get; set; }

        /// <summary>
        /// "Single" MarkerSymbol Used to create Clusters
        /// "Graduated" MarkerSymbol includes Graduated size for each class
        /// </summary>
        ISymbol MarkerSymbol { get; set; }

        /// <summary>
        /// Symbol used to display non-clustered features when weighting is greater than 1
        /// </summary>
        ISymbol NonClusterSymbol { get; set; }

        /// <summary>
        /// Holds Boolean flag used to indicate if Non Clustered Symbol should be display 
        /// when weighting is set to a value greated than 1
        /// </summary>
        bool DisplayNonClusters { get; set; }

        /// <summary>
        /// Holds the Single values for the Point Cluster Symbol type
        /// </summary>
        bool SymbolSingle { get; set; }

        /// <summary>
        /// Holds the Graduated values for the Point Cluster Symbol type
        /// </summary>
        bool SymbolGraduated { get; set; }

        /// <summary>
        /// Holds the minimum symbol size to use when creating the 
        /// graduated symbols for feature classificaiton
        /// </summary>
        double SymbolSizeMin { get; set; }

        /// <summary>
        /// Holds the maximum symbol size to use when creating the 
        /// graduated symbols for feature classificaiton
        /// </summary>
        double SymbolSizeMax { get; set; }
        
        /// <summary>
        /// Holds the number of classes for the symbol
        /// </summary>
        int NumberOfClasses { get; set; }

        /// <summary>
        /// Holds Flag indicating whether to round Incidents weighting
        /// </summary>
        bool RoundLocationToNearest { get; set; }

        /// <summary>
        /// Holds the number if digits to use when rounding incident weighting
        /// </summary>
        int RoundingSignificantDigits { get; set; }

        /// <summary>
        /// Holds Boolean flag used to indicate if Labels should be display 
        /// when Clusters are created
        /// </summary>
        bool DisplayLabels { get; set; }

        /// <summary>
        /// Holds the font name to use when the labels are displayed, used 
        /// only when the DisplayLabels is set to true
        /// </summary>
        string TextFontName { get; set; }

        /// <summary>
        /// Holds the font size to use when the labels are displayed, used 
        /// only when the DisplayLabels is set to true
        /// </summary>
        double TextSize { get; set; }

        /// <summary>
        /// Holds the font rgbcolour to use when the labels are displayed, used 
        /// only when the DisplayLabels is set to true
        /// </summary>
        IRgbColor RGBColor { get; set; }

        /// <summary>
        /// Holds the font bold state to use when the labels are displayed, used 
        /// only when the DisplayLabels is set to true
        /// </summary>
        bool TextBold { get; set; }

        /// <summary>
        /// Holds the font italic state to use when the labels are displayed, used 
        /// only when the DisplayLabels is set to true
        /// </summary>
        bool TextItalic { get; set; }

        /// <summary>
        /// Holds the font underscore state to use when the labels are displayed, used 
        /// only when the DisplayLabels is set to true
        /// </summary>
        bool TextUnderscore { get; set; }

        /// <summary>
        /// Holds Boolean flag to display labels next to NonClusterd symbology used when weigting is set
        /// greater than 1
        /// </summary>
        bool DisplayLabelsNonCluster { get; set; }


        /// <summary>
        /// Creates the legend for the cluster symbology
        /// </summary>
        void CreateLegend();
    }
}
