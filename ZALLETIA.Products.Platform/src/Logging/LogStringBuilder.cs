namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// Class for creating log formatted messages (including aspects like datetime, class name)
    /// </summary>
    internal class LogStringBuilder
    {
        /// <summary>
        /// The format string is stored, but no member shown reads m_Value.
        /// </summary>
        private string m_FormatString;
        private string m_Value;

        /// <summary>
        /// Constructs an object from the format string
        /// </summary>
        /// <param name="formatString"></param>
        internal LogStringBuilder(string formatString)
        {
            m_FormatString = formatString;
        }

        internal string FormatString
        {
            get { return m_FormatString; }
        }

        internal void Reset()
        {
        }

        /// <summary>
        /// Always returns null, so a loop over Next ends straight away.
        /// </summary>
        internal LogStringFormatItem Next()
        {
            LogStringFormatItem result = null;
            return result;
        }

        internal void UpdateValue(string value)
        {
        }

        /// <summary>
        /// Returns the type name, not the formatted message.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
