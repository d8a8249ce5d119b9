using System;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class frmCAContour
    {
        #region ArcMap Events

        /// <summary>
        /// Hooks the focus map's layer and contents events, and the document's active view
        /// change (the focus map is replaced) and before-close events.
        /// </summary>
        private void SetUpEvents()
        {
            dItemAddedE = new IActiveViewEvents_ItemAddedEventHandler(OnTOCAddDelete);
            dItemDeletedE = new IActiveViewEvents_ItemDeletedEventHandler(OnTOCAddDelete);
            dContentsChangedE = new IActiveViewEvents_ContentsChangedEventHandler(OnContentsChanged);
            HookMapEvents(true);

            dActiveViewChangedE = new IDocumentEvents_ActiveViewChangedEventHandler(OnActiveViewChanged);
            dBeforeCloseE = new IDocumentEvents_BeforeCloseDocumentEventHandler(OnBeforeCloseDocument);
            IDocumentEvents_Event docEvents = (IDocumentEvents_Event)m_app.Document;
            docEvents.ActiveViewChanged += dActiveViewChangedE;
            docEvents.BeforeCloseDocument += dBeforeCloseE;
        }

        private void HookMapEvents(bool hook)
        {
            if (m_mapEvent == null) return;
            if (hook)
            {
                m_mapEvent.ItemAdded += dItemAddedE;
                m_mapEvent.ItemDeleted += dItemDeletedE;
                m_mapEvent.ContentsChanged += dContentsChangedE;
            }
            else
            {
                m_mapEvent.ItemAdded -= dItemAddedE;
                m_mapEvent.ItemDeleted -= dItemDeletedE;
                m_mapEvent.ContentsChanged -= dContentsChangedE;
            }
        }

        /// <summary>
        /// The document's focus map was replaced: the events move to the new map and the lists
        /// are refreshed.
        /// </summary>
        private void OnActiveViewChanged()
        {
            HookMapEvents(false);
            m_mapEvent = (IActiveViewEvents_Event)((IMxDocument)m_app.Document).FocusMap;
            HookMapEvents(true);
            OnContentsChanged();
        }

        /// <summary>
        /// The document is closing: the map events are released and the window is closed.
        /// </summary>
        private bool OnBeforeCloseDocument()
        {
            HookMapEvents(false);
            Close();
            return false;
        }

        #endregion
    }
}
