// Stand-in for ArcObjects esriSystemUI (ESRI.ArcGIS.SystemUI): the toolbar and menu definitions an
// extension hands to the application, and the item definition the application passes to GetItemInfo
// (it holds what is set on it).
namespace ESRI.ArcGIS.SystemUI
{
    public partial interface IItemDef
    {
        bool Group { set; }
        string ID { set; }
        int SubType { set; }
    }

    public partial interface IToolBarDef
    {
        string Caption { get; }
        string Name { get; }
        int ItemCount { get; }
        void GetItemInfo(int pos, IItemDef itemDef);
    }

    public partial interface IMenuDef
    {
        string Caption { get; }
        string Name { get; }
        int ItemCount { get; }
        void GetItemInfo(int pos, IItemDef itemDef);
    }

    /// <summary>Marks a menu that may stand on the main menu bar.</summary>
    public partial interface IRootLevelMenu { }

    /// <summary>One item of a toolbar or menu definition, as GetItemInfo fills it.</summary>
    public partial class ItemDefClass : StandInObject, IItemDef
    {
        public bool Group { get; set; }
        public string ID { get; set; }
        public int SubType { get; set; }
    }
}
