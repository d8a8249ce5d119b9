namespace ZALLETIA.Products.Platform.OsMasterMap.Osgml
{
    /// <summary>
    /// The OS MasterMap GML member types. The value indexes the member counts of
    /// <see cref="OsgmlMemberFactory"/>, with Unknown at 0.
    /// </summary>
    public enum OsgmlMemberType
    {
        Unknown = 0,
        AddressPoint = 1,
        Boundary = 2,
        Cartographic = 3,
        Network = 4,
        Road = 5,
        RoadInformation = 6,
        Topographic = 7
    }
}
