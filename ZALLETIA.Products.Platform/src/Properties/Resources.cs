/*
 * Looks up localized strings from the assembly's embedded resources, with one property per
 * resource name.
 */
namespace ZALLETIA.Products.Platform.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings (Properties/Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and reused afterwards; the check takes no lock, so
                // concurrent first calls may each create one.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZALLETIA.Products.Platform.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            // While this is null, lookups use the current UI culture.
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Result:.
        /// </summary>
        internal static string DescriptiveResult_ResultMessage
        {
            // Returns null when no resource by this name exists.
            get { return ResourceManager.GetString("DescriptiveResult_ResultMessage", resourceCulture); }
        }
    }
}
