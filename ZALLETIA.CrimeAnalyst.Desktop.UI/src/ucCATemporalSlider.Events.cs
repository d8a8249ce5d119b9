using System;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class ucCATemporalSlider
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
            IDocumentEvents_Event docEvents = (IDocumentEvents_Event)_app.Document;
            docEvents.ActiveViewChanged += dActiveViewChangedE;
            docEvents.BeforeCloseDocument += dBeforeCloseE;
        }

        private void HookMapEvents(bool hook)
        {
            if (_mapEvent == null) return;
            if (hook)
            {
                _mapEvent.ItemAdded += dItemAddedE;
                _mapEvent.ItemDeleted += dItemDeletedE;
                _mapEvent.ContentsChanged += dContentsChangedE;
            }
            else
            {
                _mapEvent.ItemAdded -= dItemAddedE;
                _mapEvent.ItemDeleted -= dItemDeletedE;
                _mapEvent.ContentsChanged -= dContentsChangedE;
            }
        }

        /// <summary>
        /// The document's focus map was replaced: the events move to the new map and the lists
        /// are refreshed.
        /// </summary>
        private void OnActiveViewChanged()
        {
            HookMapEvents(false);
            _mapEvent = (IActiveViewEvents_Event)((IMxDocument)_app.Document).FocusMap;
            HookMapEvents(true);
            OnContentsChanged();
        }

        /// <summary>
        /// The document is closing: the map events are released.
        /// </summary>
        private bool OnBeforeCloseDocument()
        {
            HookMapEvents(false);
            return false;
        }

        #endregion
    }
}
