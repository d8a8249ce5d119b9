namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// Provides basic access to the value of an argument.
    /// </summary>
    /// <remarks>
    /// An argument is of the form '-key:value'.
    /// Note: values with whitespace need to be wrapped in double quotes.
    /// </remarks>
    public class Argument
    {
        #region Fields

        private string m_Key;
        private string m_Value;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        protected internal Argument(string key)
        {
            // Leaves the value null, so an instance built from only a key reports IsFlag and not
            // HasValue.
            m_Key = key;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        protected internal Argument(string key, string value)
        {
            // Key and value are fixed here; the class has no setters, so an instance cannot change
            // after construction.
            m_Key = key;
            m_Value = value;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get { return m_Key; }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get { return m_Value; }
        }

        /// <summary>
        /// Gets a value indicating whether this argument has been assigned a value.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has value; otherwise, <c>false</c>.
        /// </value>
        public bool HasValue
        {
            // HasValue and IsFlag are exact opposites. An empty string still counts as a value, so
            // only null makes a flag.
            get { return m_Value != null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a flag.
        /// </summary>
        /// <value><c>true</c> if this instance is a flag; otherwise, <c>false</c>.</value>
        public bool IsFlag
        {
            get { return m_Value == null; }
        }

        #endregion Public Properties

        #region Overrides

        /// <summary>
        /// ToStrings this instance.
        /// </summary>
        /// <returns>A string representation of this instance.</returns>
        public override string ToString()
        {
            string result = string.Empty;
            // The format depends on HasValue. For example, key "n" with value "x" gives "Param: -n
            // Value: x", and with no value gives "Flag:  -n".
            if (HasValue)
            {
                result = string.Format("Param: -{0}  Value: {1}", Key, Value);
            }
            else
            {
                result = string.Format("Flag:  -{0}", Key, Value);
            }
            return result;
        }

        #endregion Overrides
    }
}
