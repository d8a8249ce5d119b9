namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// The support bindings of a product, held by its <see cref="ProductSettingsBase"/>.
    /// </summary>
    public class SupportBindings
    {
    }
}
