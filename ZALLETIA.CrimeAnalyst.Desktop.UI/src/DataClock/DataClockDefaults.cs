namespace ZALLETIA.CrimeAnalyst.Desktop.UI.DataClock
{
    /// <summary>
    /// A structure that holds the UK specific defaults for the Data Clock Wizard
    /// </summary>
    public struct DataClockDefaults
    {
        /// <summary>
        /// Default layer
        /// </summary>
        public string layer;
        /// <summary>
        /// Datestamp flag
        /// </summary>
        public bool dateFormatStamp;
        /// <summary>
        /// dates are recorded as a single date or a date range
        /// </summary>
        public bool dateRecordingSingle;
        /// <summary>
        /// start date
        /// </summary>
        public string startDate;
        /// <summary>
        /// end date
        /// </summary>
        public string endDate;
        /// <summary>
        /// start time
        /// </summary>
        public string fromTime;
        /// <summary>
        /// end time
        /// </summary>
        public string toTime;
        /// <summary>
        /// Total classes
        /// </summary>
        public decimal classes;
        /// <summary>
        /// Title text for the plot
        /// </summary>
        public string title;
        /// <summary>
        /// Whether to display 24hr time
        /// </summary>
        public bool Hour24;
        /// <summary>
        /// Whether to display a rectangular data clock or a circular one
        /// </summary>
        public bool Rect;
        /// <summary>
        /// Whether the clock is to be by Year
        /// </summary>
        public bool ByYear;
    }
}
