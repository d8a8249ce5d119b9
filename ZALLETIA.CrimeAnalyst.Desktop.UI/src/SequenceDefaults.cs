namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// A structure used to define the UK specific defaults for Sequence Analysis
    /// </summary>
    public struct SequenceDefaults
    {
        /// <summary>
        /// Default layer selection
        /// </summary>
        public string layer;
        /// <summary>
        /// Default datestamp format value
        /// </summary>
        public bool dateFormatStamp;
        /// <summary>
        /// Default field to use in date value
        /// </summary>
        public string date;
        /// <summary>
        /// Default field to use in time value
        /// </summary>
        public string time;
        /// <summary>
        /// Default field for grouping
        /// </summary>
        public string  group;
        /// <summary>
        /// Whether to add an analytic layer containing the sequence
        /// </summary>
        public bool addSequence;
        /// <summary>
        /// Whether to drawn link lines
        /// </summary>
        public bool createLinkLines;
        /// <summary>
        /// Default field to use for ordering of sequences
        /// </summary>
        public byte fields;
        /// <summary>
        /// Default method of travel for routing
        /// </summary>
        public byte routing;
    }
}
