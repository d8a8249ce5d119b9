namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// A structure used to define the UK specific defaults for journey to crime
    /// </summary>
    public struct JourneyDefaults
    {
        /// <summary>
        /// Indicates whether the user has selected for a single layer to be used.
        /// </summary>
        public bool oneLayer;
        /// <summary>
        /// Default layer
        /// </summary>
        public string layer;
        /// <summary>
        /// The original/home/incident data layer
        /// </summary>
        public string layer1;
        /// <summary>
        /// Default target/offender layer
        /// </summary>
        public string layer2;
        /// <summary>
        /// xcoordinate fieldname
        /// </summary>
        public string xcoord;
        /// <summary>
        /// ycoordinate fieldname
        /// </summary>
        public string yCoord;
        /// <summary>
        /// Default join on field 1
        /// </summary>
        public string join1;
        /// <summary>
        /// Default join on field 2
        /// </summary>
        public string join2;
        /// <summary>
        /// Default keep index
        /// </summary>
        public byte keep;
        /// <summary>
        /// Default field to keep
        /// </summary>
        public string keepThis;
        /// <summary>
        /// Indicates whether an infinitive line (straight line) is to be drawn between the journey end-points. True = draw the infinitive line. False = Do not draw the straight line.
        /// </summary>
        public bool straightLine;
        /// <summary>
        /// Whether routing is to be performed.
        /// </summary>
        public bool routing;
        /// <summary>
        /// Whether route length is to be calculated
        /// </summary>
        public bool routeLength;
    }
}
