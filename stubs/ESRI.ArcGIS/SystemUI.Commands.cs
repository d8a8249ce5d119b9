// Stand-in for ArcObjects esriSystemUI (ESRI.ArcGIS.SystemUI): the command and tool interfaces that
// buttons and tools implement, and the styles of toolbar items.
namespace ESRI.ArcGIS.SystemUI
{
    public partial interface ICommand
    {
        int Bitmap { get; }
        string Caption { get; }
        string Category { get; }
        bool Checked { get; }
        bool Enabled { get; }
        int HelpContextID { get; }
        string HelpFile { get; }
        string Message { get; }
        string Name { get; }
        string Tooltip { get; }
        void OnClick();
        void OnCreate(object hook);
    }

    public partial interface ITool
    {
        int Cursor { get; }
        bool Deactivate();
        bool OnContextMenu(int x, int y);
        void OnDblClick();
        void OnKeyDown(int keyCode, int shift);
        void OnKeyUp(int keyCode, int shift);
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseMove(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
        void Refresh(int hdc);
    }

    public enum esriCommandStyles
    {
        esriCommandStyleTextOnly = 1,
        esriCommandStyleIconOnly = 2,
        esriCommandStyleIconAndText = 3,
        esriCommandStyleMenuBar = 4
    }
}
