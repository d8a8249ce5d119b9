namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// A structure used to define the UK specific defaults for Near Repeat Analysis
    /// </summary>
    public struct RepeatDefaults
    {
        /// <summary>
        /// Default selection method
        /// </summary>
        public byte method;
        /// <summary>
        /// Default layer selected
        /// </summary>
        public string layer;
        /// <summary>
        /// Default combination layer selected
        /// </summary>
        public string geoLayer;
        /// <summary>
        /// Default field in string mode
        /// </summary>
        public string singleField;
        /// <summary>
        /// Option to exclude field selected for string mode
        /// </summary>
        public bool singleExclude;
        /// <summary>
        /// First field in array mode
        /// </summary>
        public string multipleField1;
        /// <summary>
        /// First exclude field in array mode
        /// </summary>
        public bool multiExclude1;
        /// <summary>
        /// Second field in array mode
        /// </summary>
        public string multipleField2;
        /// <summary>
        /// Second exclude field in array mode
        /// </summary>
        public bool multiExclude2;
        /// <summary>
        /// Third field in array mode
        /// </summary>
        public string multipleField3;
        /// <summary>
        /// Third exclude field in array mode
        /// </summary>
        public bool multiExclude3;
        /// <summary>
        /// Default sampling method for local layer files
        /// </summary>
        public byte selMethod;
        /// <summary>
        /// Default value for number of records to analyse per group in local layer files
        /// </summary>
        public decimal records;
        /// <summary>
        /// Default value for percentage of records to analyse per group in local layer files
        /// </summary>
        public decimal percent;
        /// <summary>
        /// Indicates whether or not the layer is a analysis layer to be added to the map or a 'system layer' which is not visible on the map
        /// </summary>
        public bool addLayer;
        /// <summary>
        /// Indicates whether or not the analysis layer should be a combination layer containing all the source layer attributes
        /// </summary>
        public bool include;
        /// <summary>
        /// Default rounding value
        /// </summary>
        public string rounding;
    }
}
