using System;

namespace ZALLETIA.Products.Platform.Xml
{
    /// <summary>
    /// Marks a property that a <see cref="CustomDeserializingObject"/> fills from the child node
    /// named <see cref="XmlNodeName"/>, or from the node named as the property when that is null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class CustomSerializePropertyAttribute : Attribute
    {
        public CustomSerializePropertyAttribute()
        {
        }

        public string XmlNodeName { get; set; }
    }
}
