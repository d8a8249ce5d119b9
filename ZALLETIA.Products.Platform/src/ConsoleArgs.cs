using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// A class to allow simple console argument handling.
    /// </summary>
    /// <remarks>
    /// Use as a base class to console argument classes decorated with a ConsoleArgsAttribute.
    /// </remarks>
    public abstract class ConsoleArgs
    {
        #region Fields

        /// <summary>
        /// Each message is formatted with the raw token as typed, prefix included. A leading value
        /// with no flag formats with null, which shows as empty.
        /// </summary>
        private const string UnexpectedArgError = " Unexpected String:            {0}";
        private const string UnrecognisedArgError = " Unrecongnised Option or Flag: {0}";
        private const string InvalidFormatArgError = " Unable to convert {0} to a {1}";
        private const string FlagArgError = " {0} should be followed by a string";

        private List<string> m_ArguementErrors;
        private bool m_UsageRequested;
        private ConsoleArgsAttribute m_ConsoleArgsAttribute;
        private List<ConsoleUsageAttribute> m_ConsoleUsageAttribues;
        private Dictionary<PropertyInfo, ConsoleParameterAttribute> m_ConsoleParameterAttributes;
        private Dictionary<string, PropertyInfo> m_PropertyDictionary;
        private PropertyInfo m_DefaultProperty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleArgs"/> class.
        /// </summary>
        /// <param name="args">The string array received as arguments.</param>
        protected ConsoleArgs(string[] args)
        {
            // The attribute is read from the concrete type without inheritance, so each derived
            // class must carry it itself. It is checked before LoadArgs because LoadArgs needs its
            // Prefix.
            if (ConsoleArgsAttribute == null)
            {
                throw new ApplicationException("ConsoleArgsAttribute not found");
            }
            LoadArgs(args);
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <value>The errors.</value>
        public List<string> ArguementErrors
        {
            get
            {
                // Created on first use, so HasArguementErrors and WriteArguementErrors work even
                // when no error was ever recorded.
                if (m_ArguementErrors == null)
                {
                    m_ArguementErrors = new List<string>();
                }
                return m_ArguementErrors;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value><c>true</c> if this instance has errors; otherwise, <c>false</c>.</value>
        public bool HasArguementErrors
        {
            get { return ArguementErrors.Count > 0; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [usage requested].
        /// </summary>
        /// <value><c>true</c> if [usage requested]; otherwise, <c>false</c>.</value>
        public bool UsageRequested
        {
            get { return m_UsageRequested; }
            private set { m_UsageRequested = value; }
        }

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Writes the header.
        /// </summary>
        public void WriteHeader()
        {
            Console.WriteLine(ConsoleArgsAttribute.Name);
            if (ConsoleArgsAttribute.Description != null) Console.WriteLine(" {0}", ConsoleArgsAttribute.Description);
        }

        /// <summary>
        /// Writes the usage.
        /// </summary>
        public void WriteUsage()
        {
            Console.WriteLine("Usage:");
            foreach (ConsoleUsageAttribute consoleUsage in ConsoleUsageAttribues)
            {
                if (consoleUsage.Description != null)
                    Console.WriteLine(" {0} - {1}", consoleUsage.Usage, consoleUsage.Description);
                else
                    Console.WriteLine(" {0}", consoleUsage.Usage);
            }
            Console.WriteLine("Parameters:");
            foreach (KeyValuePair<PropertyInfo, ConsoleParameterAttribute> attributes in ConsoleParameterAttributes)
            {
                // Left-aligns the flag in a 10-character column; a longer flag pushes its
                // description further right.
                Console.WriteLine(" {0,-10}{1}", attributes.Value.Flag, attributes.Value.Description);
            }
        }

        /// <summary>
        /// Writes the errors.
        /// </summary>
        public void WriteArguementErrors()
        {
            if (HasArguementErrors)
            {
                Console.WriteLine("Arguement Errors:");
                foreach (string error in ArguementErrors)
                {
                    Console.WriteLine(" {0}", error);
                }
            }
        }

        #endregion Public methods

        #region Arguement Processing

        /// <summary>
        /// Loads the args from the array received from the command line shell.
        /// </summary>
        /// <param name="args">The args.</param>
        private void LoadArgs(string[] args)
        {
            // The help flag is the prefix followed by "h", e.g. "-h" for '-'. Asking for help
            // skips all parsing, so no properties are set and no errors are recorded.
            string prefix = ConsoleArgsAttribute.Prefix.ToString();
            List<string> lstArgs = new List<string>(args ?? new string[0]);
            // A null or empty argument array is treated the same as asking for help.
            if (args == null || args.GetLength(0) == 0 || lstArgs.Contains(prefix + "h"))
            {
                UsageRequested = true;
                return;
            }
            // Tokens before the first prefixed token have no flag, so they go to the default
            // property.
            string param = null;
            string flag = null;
            foreach (string arg in args)
            {
                // A prefixed token starts a new flag, so the pending flag and value are loaded
                // first. For example, "-a -b 5" loads "-a" with no value and then "-b" with "5".
                if (arg.StartsWith(prefix))
                {
                    if (flag != null || param != null)
                    {
                        LoadParameter(flag, param);
                        param = null;
                    }
                    flag = arg;
                }
                else if (param != null)
                {
                    // Consecutive plain tokens are joined with single spaces, e.g. "-n My Product"
                    // gives the value "My Product". The shell has already removed any quotes.
                    param = string.Format("{0} {1}", param, arg);
                }
                else
                {
                    param = arg;
                }
            }
            // Loads the last pending flag or value, which the loop never reaches.
            if (flag != null || param != null)
            {
                LoadParameter(flag, param);
            }
        }


        /// <summary>
        /// Loads the parameter.
        /// </summary>
        /// <param name="flag">The flag.</param>
        /// <param name="value">The value.</param>
        private void LoadParameter(string flag, string value)
        {
            PropertyInfo thisProperty = null;
            if (flag != null)
            {
                // The whole token, prefix included, is looked up case-sensitively. A
                // ConsoleParameterAttribute flag must therefore include the prefix, e.g. "-n", to
                // ever match.
                PropertyDictionary.TryGetValue(flag, out thisProperty);
            }
            else if (DefaultProperty != null)
            {
                thisProperty = DefaultProperty;
            }
            if (thisProperty != null)
            {
                // A flag with no value is only accepted for bool properties, which it sets to
                // true. Any other type records an error.
                if (value == null)
                {
                    if (thisProperty.PropertyType == typeof(bool))
                    {
                        thisProperty.SetValue(this, true, null);
                    }
                    else
                    {
                        ArguementErrors.Add(string.Format(FlagArgError, flag));
                    }
                }
                else
                {
                    // Only string, int and double properties can take a value; any other property
                    // type records an error.
                    if (thisProperty.PropertyType == typeof(string))
                    {
                        thisProperty.SetValue(this, value, null);
                    }
                    else if (thisProperty.PropertyType == typeof(int))
                    {
                        LoadInt(value, thisProperty, flag);
                    }
                    else if (thisProperty.PropertyType == typeof(double))
                    {
                        LoadDouble(value, thisProperty, flag);
                    }
                    else
                    {
                        ArguementErrors.Add(string.Format(InvalidFormatArgError, flag, thisProperty.PropertyType.ToString()));
                    }
                }
            }
            else
            {
                // Reached for an unknown flag, and for leading values when no property is marked
                // Default.
                ArguementErrors.Add(string.Format(UnrecognisedArgError, flag));
            }
        }

        /// <summary>
        /// Loads the double.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="flag">The flag.</param>
        private void LoadDouble(string value, PropertyInfo propertyInfo, string flag)
        {
            double result = 0;
            // Parsed with the current culture, so the accepted decimal separator depends on the
            // machine's locale.
            if (double.TryParse(value, out result))
            {
                propertyInfo.SetValue(this, result, null);
            }
            else
            {
                ArguementErrors.Add(string.Format(InvalidFormatArgError, flag, "double"));
            }
        }

        /// <summary>
        /// Loads the int.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="flag">The flag.</param>
        private void LoadInt(string value, PropertyInfo propertyInfo, string flag)
        {
            int result = 0;
            // Values outside the int range fail to parse and are recorded as an error, e.g.
            // "3000000000".
            if (int.TryParse(value, out result))
            {
                propertyInfo.SetValue(this, result, null);
            }
            else
            {
                ArguementErrors.Add(string.Format(InvalidFormatArgError, flag, "int"));
            }
        }

        #endregion Arguement Processing

        #region Metadata

        /// <summary>
        /// Builds the dictonary of properties, and their flag matches.
        /// </summary>
        private void BuildDictonaries()
        {
            // Both dictionaries are built together, and either lazy getter triggers the build. Add
            // throws if two properties share the same flag.
            PropertyDictionary = new Dictionary<string, PropertyInfo>();
            ConsoleParameterAttributes = new Dictionary<PropertyInfo, ConsoleParameterAttribute>();
            // Only public properties are scanned. If several are marked Default, the last one in
            // reflection order wins.
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                object[] attributes = property.GetCustomAttributes(typeof(ConsoleParameterAttribute), true);
                if (attributes != null && attributes.GetLength(0) > 0)
                {
                    // AllowMultiple is false, so at most one attribute is found per property.
                    ConsoleParameterAttribute consoleParam = attributes[0] as ConsoleParameterAttribute;
                    PropertyDictionary.Add(consoleParam.Flag, property);
                    ConsoleParameterAttributes.Add(property, consoleParam);
                    if (consoleParam.Default)
                    {
                        DefaultProperty = property;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the console args attribute.
        /// </summary>
        /// <value>The console args attribute.</value>
        private ConsoleArgsAttribute ConsoleArgsAttribute
        {
            get
            {
                if (m_ConsoleArgsAttribute == null)
                {
                    // No inheritance lookup: a base class's attribute is not seen, and a missing
                    // attribute leaves this null.
                    object[] attributes = GetType().GetCustomAttributes(typeof(ConsoleArgsAttribute), false);
                    if (attributes.GetLength(0) > 0)
                    {
                        m_ConsoleArgsAttribute = attributes[0] as ConsoleArgsAttribute;
                    }
                }
                return m_ConsoleArgsAttribute;
            }
        }

        /// <summary>
        /// Gets the console usage attribues.
        /// </summary>
        /// <value>The console usage attribues.</value>
        private List<ConsoleUsageAttribute> ConsoleUsageAttribues
        {
            get
            {
                if (m_ConsoleUsageAttribues == null)
                {
                    ConsoleUsageAttribues = new List<ConsoleUsageAttribute>();
                    object[] attributes = GetType().GetCustomAttributes(typeof(ConsoleUsageAttribute), false);
                    // Reflection does not guarantee attribute order, so usage lines may not print
                    // in declaration order.
                    foreach (ConsoleUsageAttribute usage in attributes)
                    {
                        ConsoleUsageAttribues.Add(usage);
                    }
                }
                return m_ConsoleUsageAttribues;
            }
            set { m_ConsoleUsageAttribues = value; }
        }

        /// <summary>
        /// Gets or sets the console parameter attributes.
        /// </summary>
        /// <value>The console parameter attributes.</value>
        private Dictionary<PropertyInfo, ConsoleParameterAttribute> ConsoleParameterAttributes
        {
            get
            {
                if (m_ConsoleParameterAttributes == null)
                {
                    BuildDictonaries();
                }
                return m_ConsoleParameterAttributes;
            }
            set { m_ConsoleParameterAttributes = value; }
        }

        /// <summary>
        /// Gets or sets the property dictionary.
        /// </summary>
        /// <value>The property dictionary.</value>
        private Dictionary<string, PropertyInfo> PropertyDictionary
        {
            get
            {
                if (m_PropertyDictionary == null)
                {
                    BuildDictonaries();
                }
                return m_PropertyDictionary;
            }
            set { m_PropertyDictionary = value; }
        }

        /// <summary>
        /// Gets and sets the default property.
        /// </summary>
        /// <value>The default property.</value>
        private PropertyInfo DefaultProperty
        {
            get
            {
                // Reading PropertyDictionary forces BuildDictonaries, which sets
                // m_DefaultProperty; without this read the field could be returned before it is
                // filled.
                if (PropertyDictionary != null)
                    return m_DefaultProperty;
                else
                {
                    return m_DefaultProperty;
                }
            }
            set { m_DefaultProperty = value; }
        }

        #endregion Metadata
    }

    #region Metadata Attributes

    /// <summary>
    /// Allocates name and prefix attribute to a console args class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ConsoleArgsAttribute : Attribute
    {
        readonly char m_Prefix;
        readonly string m_Name;
        string m_Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleArgsAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="prefix">The prefix.</param>
        public ConsoleArgsAttribute(string name, char prefix)
        {
            m_Name = name;
            m_Prefix = prefix;
        }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        /// <value>The prefix.</value>
        public char Prefix
        {
            get { return m_Prefix; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
    }

    /// <summary>
    /// Allocates a usage line to a console args class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class ConsoleUsageAttribute : Attribute
    {
        readonly string m_Usage;
        string m_Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleUsageAttribute"/> class.
        /// </summary>
        /// <param name="usage">The usage.</param>
        public ConsoleUsageAttribute(string usage)
        {
            m_Usage = usage;
        }

        /// <summary>
        /// Gets a the usage text.
        /// </summary>
        /// <value>The usage.</value>
        public string Usage
        {
            get { return m_Usage; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
    }

    /// <summary>
    /// Allocates a command line flag to a property of a console args class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class ConsoleParameterAttribute : Attribute
    {
        readonly string m_Flag;
        string m_Description;
        bool m_Default;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleParameterAttribute"/> class.
        /// </summary>
        /// <param name="flag">The flag.</param>
        public ConsoleParameterAttribute(string flag)
        {
            m_Flag = flag;
        }

        /// <summary>
        /// Gets the flag.
        /// </summary>
        /// <value>The flag.</value>
        public string Flag
        {
            get { return m_Flag; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ConsoleParameterAttribute"/> is default.
        /// </summary>
        /// <value><c>true</c> if default; otherwise, <c>false</c>.</value>
        public bool Default
        {
            get { return m_Default; }
            set { m_Default = value; }
        }
    }
    #endregion Metadata Attributes
}
