namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// The type of a <see cref="ProductLicence"/>, read from the LicenceType node with spaces removed.
    /// </summary>
    public enum ProductLicenceType
    {
        Unknown,
        Network,
        Standalone
    }
}
