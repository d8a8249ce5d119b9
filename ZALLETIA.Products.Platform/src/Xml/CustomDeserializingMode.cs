namespace ZALLETIA.Products.Platform.Xml
{
    /// <summary>
    /// When a <see cref="CustomDeserializingObject"/> deserializes its XmlNode.
    /// </summary>
    public enum CustomDeserializingMode
    {
        DeserializeNever,
        DeserializeOnCreate,
        DeserializeOnDemand
    }
}
