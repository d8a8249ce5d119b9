namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// Class used for passing and retrieving a formatted log message from the LogStringBuilder class
    /// </summary>
    internal class LogStringFormatItem
    {
        /// <summary>
        /// Holds the format string for a single item returned by LogStringBuilder.Next.
        /// </summary>
        private string m_FormatString;

        /// <summary>
        /// Constructs an item from the format string
        /// </summary>
        /// <param name="formatString"></param>
        internal LogStringFormatItem(string formatString)
        {
            // The string is stored as given; null is not checked.
            m_FormatString = formatString;
        }

        internal string FormatString
        {
            get { return m_FormatString; }
        }
    }
}
