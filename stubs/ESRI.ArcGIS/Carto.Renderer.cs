// Stand-in for the ArcObjects members a custom feature renderer and its property page implement or
// use (esriCarto, esriCartoUI, esriDisplay, esriFramework, esriSystem): the draw phases a renderer
// draws in, legend groups built class by class, feature ID sets, text alignment and balloon callouts,
// drawing text on a display (recorded, like the other display drawing calls), and the COM property page
// interfaces ArcMap's layer properties dialog calls. The objects hold what is set on them.
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriDrawPhase
    {
        esriDPGeography = 1,
        esriDPAnnotation = 2,
        esriDPSelection = 4
    }
}

namespace ESRI.ArcGIS.Display
{
    public enum esriTextHorizontalAlignment { esriTHALeft = 0, esriTHACenter = 1, esriTHARight = 2, esriTHAFull = 3 }

    public enum esriTextVerticalAlignment { esriTVATop = 0, esriTVACenter = 1, esriTVABaseline = 2, esriTVABottom = 3 }

    public enum esriBalloonCalloutStyle { esriBCSRectangle = 0, esriBCSRoundedRectangle = 1, esriBCSOval = 2 }

    public partial interface ITextSymbol
    {
        esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        esriTextVerticalAlignment VerticalAlignment { get; set; }
    }

    public partial class TextSymbolClass
    {
        public esriTextHorizontalAlignment HorizontalAlignment { get; set; } = esriTextHorizontalAlignment.esriTHACenter;
        public esriTextVerticalAlignment VerticalAlignment { get; set; } = esriTextVerticalAlignment.esriTVABaseline;
    }

    public partial interface IBalloonCallout
    {
        double LeaderTolerance { get; set; }
        esriBalloonCalloutStyle Style { get; set; }
        IFillSymbol Symbol { get; set; }
    }

    public partial class BalloonCalloutClass : StandInObject, IBalloonCallout
    {
        public double LeaderTolerance { get; set; }
        public esriBalloonCalloutStyle Style { get; set; }
        public IFillSymbol Symbol { get; set; }
    }

    public partial interface IDisplay
    {
        void DrawText(Geometry.IGeometry Geometry, string Text);
    }

    public partial class ScreenDisplayClass
    {
        public void DrawText(Geometry.IGeometry Geometry, string Text) { Record("Text", Geometry, Text); }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface IFeatureRenderer
    {
        bool get_RenderPhase(esriDrawPhase DrawPhase);
    }

    /// <summary>The stand-in renderers draw their features in the geography phase.</summary>
    public partial class ClassBreaksRendererClass { public bool get_RenderPhase(esriDrawPhase DrawPhase) { return DrawPhase == esriDrawPhase.esriDPGeography; } }
    public partial class SimpleRendererClass { public bool get_RenderPhase(esriDrawPhase DrawPhase) { return DrawPhase == esriDrawPhase.esriDPGeography; } }
    public partial class UniqueValueRendererClass { public bool get_RenderPhase(esriDrawPhase DrawPhase) { return DrawPhase == esriDrawPhase.esriDPGeography; } }

    public partial interface ILegendGroup
    {
        void AddClass(ILegendClass LegendClass);
    }

    /// <summary>A group's own classes (a class-breaks renderer's group lists the renderer's classes).</summary>
    public partial class LegendGroupClass
    {
        private readonly List<ILegendClass> m_classes = new List<ILegendClass>();
        public void AddClass(ILegendClass LegendClass) { m_classes.Add(LegendClass); }
    }

    public partial interface ILegendGroups
    {
        int Count { get; }
        ILegendGroup get_Element(int Index);
        void Add(ILegendGroup LegendGroup);
    }

    public partial class LegendGroupsClass : StandInObject, ILegendGroups
    {
        private readonly List<ILegendGroup> m_groups = new List<ILegendGroup>();
        public int Count { get { return m_groups.Count; } }
        public ILegendGroup get_Element(int Index) { return m_groups[Index]; }
        public void Add(ILegendGroup LegendGroup) { m_groups.Add(LegendGroup); }
    }

    // ----- feature ID sets -----

    public partial interface IFeatureIDSet
    {
        int Count { get; }
        object Members { get; }
        void Add(int ID);
        void Remove(int ID);
        bool Contains(int ID);
    }

    /// <summary>A set of IDs in the order they were added (each once); Members is an int array.</summary>
    public partial class FeatureIDSetClass : StandInObject, IFeatureIDSet
    {
        private readonly List<int> m_ids = new List<int>();
        private readonly HashSet<int> m_seen = new HashSet<int>();
        public int Count { get { return m_ids.Count; } }
        public object Members { get { return m_ids.ToArray(); } }
        public void Add(int ID) { if (m_seen.Add(ID)) m_ids.Add(ID); }
        public void Remove(int ID) { if (m_seen.Remove(ID)) m_ids.Remove(ID); }
        public bool Contains(int ID) { return m_seen.Contains(ID); }
    }

}

namespace ESRI.ArcGIS.CartoUI
{
    public partial interface IRendererPropertyPage
    {
        UID ClassID { get; }
        string Name { get; }
        string Description { get; }
        bool CanEdit(Carto.IFeatureRenderer renderer);
    }
}

namespace ESRI.ArcGIS.Framework
{
    public partial interface IComPropertyPage
    {
        int Height { get; }
        int Width { get; }
        string HelpFile { get; }
        bool IsPageDirty { get; }
        IComPropertyPageSite PageSite { set; }
        int Priority { get; set; }
        string Title { get; set; }
        int Activate();
        bool Applies(ISet objects);
        void Apply();
        void Cancel();
        void Deactivate();
        int get_HelpContextID(int controlID);
        void Hide();
        void SetObjects(ISet objects);
        void Show();
    }

    public partial interface IComEmbeddedPropertyPage
    {
        object CreateCompatibleObject(object kind);
        void QueryObject(object theObject);
    }
}
