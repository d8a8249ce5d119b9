namespace ZALLETIA.CrimeAnalyst.Desktop.UI.CrimeCounts
{
    /// <summary>
    /// A structure used to define the UK specific defaults for Crime Count
    /// </summary>
    public struct CrimeCountsDefaults
    {
        /// <summary>
        /// Default point layer selected
        /// </summary>
        public string pointslayer;
        /// <summary>
        /// Default crimecount analysis result to use for mapping
        /// </summary>
        public byte method;
        /// <summary>
        /// Default classification field for crime count analysis
        /// </summary>
        public string classfield;
        /// <summary>
        /// Default partition method
        /// </summary>
        public string template;
        /// <summary>
        /// Default layer to use for join
        /// </summary>
        public string adminareas;
        /// <summary>
        /// Default ixdenfifying field to use for join
        /// </summary>
        public string IDField;
    }
}
