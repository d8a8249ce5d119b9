// Stand-in for the ArcObjects event interfaces (the *_Event interfaces and their delegates) of the
// map and page layout (IActiveViewEvents), the map document (IDocumentEvents), feature layer
// selections (IFeatureLayerSelectionEvents) and element selections (ISelectionEvents). The objects
// keep their handlers; the Raise* methods fire them as ArcMap would.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Carto
{
    public delegate void IActiveViewEvents_AfterDrawEventHandler(IDisplay Display, esriViewDrawPhase phase);
    public delegate void IActiveViewEvents_ContentsChangedEventHandler();
    public delegate void IActiveViewEvents_ContentsClearedEventHandler();
    public delegate void IActiveViewEvents_FocusMapChangedEventHandler();
    public delegate void IActiveViewEvents_ItemAddedEventHandler(object Item);
    public delegate void IActiveViewEvents_ItemDeletedEventHandler(object Item);
    public delegate void IActiveViewEvents_SelectionChangedEventHandler();
    public delegate void IFeatureLayerSelectionEvents_FeatureLayerSelectionChangedEventHandler();
    public delegate void ISelectionEvents_SelectionChangedEventHandler();

    public partial interface IActiveViewEvents_Event
    {
        /// <summary>
        /// ArcObjects' IActiveViewEvents_Event also declares AfterItemDraw, ItemReordered,
        /// SpatialReferenceChanged and ViewRefreshed. This stub declares none of them, so a handler
        /// for any of those will not compile against it.
        /// </summary>
        event IActiveViewEvents_AfterDrawEventHandler AfterDraw;
        event IActiveViewEvents_ContentsChangedEventHandler ContentsChanged;
        event IActiveViewEvents_ContentsClearedEventHandler ContentsCleared;
        event IActiveViewEvents_FocusMapChangedEventHandler FocusMapChanged;
        event IActiveViewEvents_ItemAddedEventHandler ItemAdded;
        event IActiveViewEvents_ItemDeletedEventHandler ItemDeleted;
        event IActiveViewEvents_SelectionChangedEventHandler SelectionChanged;
    }

    public partial interface IFeatureLayerSelectionEvents_Event
    {
        event IFeatureLayerSelectionEvents_FeatureLayerSelectionChangedEventHandler FeatureLayerSelectionChanged;
    }

    public partial interface ISelectionEvents_Event
    {
        event ISelectionEvents_SelectionChangedEventHandler SelectionChanged;
    }

    /// <summary>The handlers of one active view (map or page layout).</summary>
    public sealed class ActiveViewEventsHelper
    {
        public IActiveViewEvents_AfterDrawEventHandler AfterDraw;
        public IActiveViewEvents_ContentsChangedEventHandler ContentsChanged;
        public IActiveViewEvents_ContentsClearedEventHandler ContentsCleared;
        public IActiveViewEvents_FocusMapChangedEventHandler FocusMapChanged;
        public IActiveViewEvents_ItemAddedEventHandler ItemAdded;
        public IActiveViewEvents_ItemDeletedEventHandler ItemDeleted;
        public IActiveViewEvents_SelectionChangedEventHandler SelectionChanged;
    }

    public partial class MapClass : IActiveViewEvents_Event
    {
        private readonly ActiveViewEventsHelper m_events = new ActiveViewEventsHelper();

        event IActiveViewEvents_AfterDrawEventHandler IActiveViewEvents_Event.AfterDraw { add { m_events.AfterDraw += value; } remove { m_events.AfterDraw -= value; } }
        event IActiveViewEvents_ContentsChangedEventHandler IActiveViewEvents_Event.ContentsChanged { add { m_events.ContentsChanged += value; } remove { m_events.ContentsChanged -= value; } }
        event IActiveViewEvents_ContentsClearedEventHandler IActiveViewEvents_Event.ContentsCleared { add { m_events.ContentsCleared += value; } remove { m_events.ContentsCleared -= value; } }
        event IActiveViewEvents_FocusMapChangedEventHandler IActiveViewEvents_Event.FocusMapChanged { add { m_events.FocusMapChanged += value; } remove { m_events.FocusMapChanged -= value; } }
        event IActiveViewEvents_ItemAddedEventHandler IActiveViewEvents_Event.ItemAdded { add { m_events.ItemAdded += value; } remove { m_events.ItemAdded -= value; } }
        event IActiveViewEvents_ItemDeletedEventHandler IActiveViewEvents_Event.ItemDeleted { add { m_events.ItemDeleted += value; } remove { m_events.ItemDeleted -= value; } }
        event IActiveViewEvents_SelectionChangedEventHandler IActiveViewEvents_Event.SelectionChanged { add { m_events.SelectionChanged += value; } remove { m_events.SelectionChanged -= value; } }

        /// <summary>The registered view event handlers (the Raise* methods of ArcMap).</summary>
        public ActiveViewEventsHelper ViewEvents { get { return m_events; } }
        public void RaiseItemAdded(object item) { if (m_events.ItemAdded != null) m_events.ItemAdded(item); }
        public void RaiseItemDeleted(object item) { if (m_events.ItemDeleted != null) m_events.ItemDeleted(item); }
        public void RaiseContentsChanged() { if (m_events.ContentsChanged != null) m_events.ContentsChanged(); }
        public void RaiseSelectionChanged() { if (m_events.SelectionChanged != null) m_events.SelectionChanged(); }
        public void RaiseAfterDraw(IDisplay display, esriViewDrawPhase phase) { if (m_events.AfterDraw != null) m_events.AfterDraw(display, phase); }
    }

    public partial class PageLayoutClass : IActiveViewEvents_Event, ISelectionEvents_Event
    {
        private readonly ActiveViewEventsHelper m_events = new ActiveViewEventsHelper();
        private ISelectionEvents_SelectionChangedEventHandler m_elementSelectionChanged;

        event IActiveViewEvents_AfterDrawEventHandler IActiveViewEvents_Event.AfterDraw { add { m_events.AfterDraw += value; } remove { m_events.AfterDraw -= value; } }
        event IActiveViewEvents_ContentsChangedEventHandler IActiveViewEvents_Event.ContentsChanged { add { m_events.ContentsChanged += value; } remove { m_events.ContentsChanged -= value; } }
        event IActiveViewEvents_ContentsClearedEventHandler IActiveViewEvents_Event.ContentsCleared { add { m_events.ContentsCleared += value; } remove { m_events.ContentsCleared -= value; } }
        event IActiveViewEvents_FocusMapChangedEventHandler IActiveViewEvents_Event.FocusMapChanged { add { m_events.FocusMapChanged += value; } remove { m_events.FocusMapChanged -= value; } }
        event IActiveViewEvents_ItemAddedEventHandler IActiveViewEvents_Event.ItemAdded { add { m_events.ItemAdded += value; } remove { m_events.ItemAdded -= value; } }
        event IActiveViewEvents_ItemDeletedEventHandler IActiveViewEvents_Event.ItemDeleted { add { m_events.ItemDeleted += value; } remove { m_events.ItemDeleted -= value; } }
        event IActiveViewEvents_SelectionChangedEventHandler IActiveViewEvents_Event.SelectionChanged { add { m_events.SelectionChanged += value; } remove { m_events.SelectionChanged -= value; } }
        event ISelectionEvents_SelectionChangedEventHandler ISelectionEvents_Event.SelectionChanged { add { m_elementSelectionChanged += value; } remove { m_elementSelectionChanged -= value; } }

        public ActiveViewEventsHelper ViewEvents { get { return m_events; } }
        public void RaiseAfterDraw(IDisplay display, esriViewDrawPhase phase) { if (m_events.AfterDraw != null) m_events.AfterDraw(display, phase); }
        /// <summary>Fires the element selection's SelectionChanged.</summary>
        public void RaiseElementSelectionChanged() { if (m_elementSelectionChanged != null) m_elementSelectionChanged(); }
    }

    public partial class FeatureLayerClass : IFeatureLayerSelectionEvents_Event
    {
        private IFeatureLayerSelectionEvents_FeatureLayerSelectionChangedEventHandler m_selectionChanged;

        event IFeatureLayerSelectionEvents_FeatureLayerSelectionChangedEventHandler IFeatureLayerSelectionEvents_Event.FeatureLayerSelectionChanged { add { m_selectionChanged += value; } remove { m_selectionChanged -= value; } }

        public void RaiseFeatureLayerSelectionChanged() { if (m_selectionChanged != null) m_selectionChanged(); }
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    public delegate void IDocumentEvents_ActiveViewChangedEventHandler();
    public delegate bool IDocumentEvents_BeforeCloseDocumentEventHandler();
    public delegate void IDocumentEvents_CloseDocumentEventHandler();
    public delegate void IDocumentEvents_MapsChangedEventHandler();
    public delegate void IDocumentEvents_NewDocumentEventHandler();
    public delegate bool IDocumentEvents_OpenDocumentEventHandler();

    public partial interface IDocumentEvents_Event
    {
        /// <summary>
        /// The ArcObjects IDocumentEvents_Event also has OnContextMenu, which this stub leaves out.
        /// </summary>
        event IDocumentEvents_ActiveViewChangedEventHandler ActiveViewChanged;
        event IDocumentEvents_BeforeCloseDocumentEventHandler BeforeCloseDocument;
        event IDocumentEvents_CloseDocumentEventHandler CloseDocument;
        event IDocumentEvents_MapsChangedEventHandler MapsChanged;
        event IDocumentEvents_NewDocumentEventHandler NewDocument;
        event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
    }

    public partial class MxDocumentClass : IDocumentEvents_Event
    {
        public event IDocumentEvents_ActiveViewChangedEventHandler ActiveViewChanged;
        public event IDocumentEvents_BeforeCloseDocumentEventHandler BeforeCloseDocument;
        public event IDocumentEvents_CloseDocumentEventHandler CloseDocument;
        public event IDocumentEvents_MapsChangedEventHandler MapsChanged;
        public event IDocumentEvents_NewDocumentEventHandler NewDocument;
        public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;

        public void RaiseNewDocument() { if (NewDocument != null) NewDocument(); }
        public void RaiseOpenDocument() { if (OpenDocument != null) OpenDocument(); }
        public void RaiseActiveViewChanged() { if (ActiveViewChanged != null) ActiveViewChanged(); }
        public void RaiseMapsChanged() { if (MapsChanged != null) MapsChanged(); }

        /// <summary>BeforeCloseDocument (any handler returning true cancels), then CloseDocument.</summary>
        public bool RaiseCloseDocument()
        {
            if (BeforeCloseDocument != null)
            {
                foreach (IDocumentEvents_BeforeCloseDocumentEventHandler h in BeforeCloseDocument.GetInvocationList())
                {
                    if (h()) return false;
                }
            }
            if (CloseDocument != null) CloseDocument();
            return true;
        }
    }
}
