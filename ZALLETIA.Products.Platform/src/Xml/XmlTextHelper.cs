using System.Security;

namespace ZALLETIA.Products.Platform.Xml
{
    /// <summary>
    /// Helpers for text written into XML.
    /// </summary>
    public static class XmlTextHelper
    {
        /// <summary>
        /// Replaces the XML special characters (&amp; &lt; &gt; &quot; &apos;) with their entities.
        /// </summary>
        public static string ConvertSpecialCharacters(string text)
        {
            return text == null ? null : SecurityElement.Escape(text);
        }
    }
}
