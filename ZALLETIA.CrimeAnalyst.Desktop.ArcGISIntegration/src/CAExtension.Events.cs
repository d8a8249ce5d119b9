/*
 * Subscribes the extension to the document's new, open and close events and to the focus map's
 * AfterDraw. Each delegate is kept in a field, because removing a handler with -= needs the same
 * delegate instance.
 */
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
    public partial class CAExtension
    {
        /// <summary>
        /// Hooks the document's new, open and close events and the focus map's after-draw event.
        /// </summary>
        private void SetupEvents()
        {
            newDocE = new IDocumentEvents_NewDocumentEventHandler(OnNewOpenDoc);
            openDocE = new IDocumentEvents_OpenDocumentEventHandler(OnOpenDoc);
            closeDocE = new IDocumentEvents_CloseDocumentEventHandler(OnCloseDoc);
            afterDrawE = new IActiveViewEvents_AfterDrawEventHandler(OnAfterDraw);
            mxDocument.NewDocument += newDocE;
            mxDocument.OpenDocument += openDocE;
            mxDocument.CloseDocument += closeDocE;
            ((IActiveViewEvents_Event)map).AfterDraw += afterDrawE;
        }

        /// <summary>
        /// Routes the open event to the same handler as a new document, then returns false to the
        /// event source.
        /// </summary>
        private bool OnOpenDoc()
        {
            OnNewOpenDoc();
            return false;
        }
    }
}
