namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// A structure used to define the UK specific defaults for hotspot analysis
    /// </summary>
    public struct HotspotDefaults
    {
        /// <summary>
        /// Default layer selection
        /// </summary>
        public string layer;
        /// <summary>
        /// Default search band width
        /// </summary>
        public decimal bandWidth;
        /// <summary>
        /// Default cell spacing
        /// </summary>
        public decimal cellsize;
        /// <summary>
        /// Indicates whether computation should use adavanced mode
        /// </summary>
        public bool advanced;
        /// <summary>
        /// Default weighted variable
        /// </summary>
        public string weightfield;
        /// <summary>
        ///  Determines whether to exclude data/records with a null weight
        /// </summary>
        public bool exclude;
        /// <summary>
        /// Default area sampled for analysis
        /// </summary>
        public string analysisarea;
    }
}
