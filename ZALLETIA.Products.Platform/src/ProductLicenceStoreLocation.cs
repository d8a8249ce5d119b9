namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// A location within the <see cref="ProductLicenceStore"/>.
    /// </summary>
    public enum ProductLicenceStoreLocation
    {
        UserStore,
        AllUsersStore,
        CombinedStore
    }
}
