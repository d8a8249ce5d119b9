using ESRI.ArcGIS.ArcMapUI;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.QueryManager
{
    public partial class CADockWinQuery
    {
        /// <summary>
        /// Hooks the document's new and open events, so the window shows the datasets of the new map.
        /// </summary>
        private void SetupEvents()
        {
            DNewDocE = new IDocumentEvents_NewDocumentEventHandler(OnNewOpenDoc);
            DOpenDocE = new IDocumentEvents_OpenDocumentEventHandler(OnOpenDoc);
            m_mxDocument.NewDocument += DNewDocE;
            m_mxDocument.OpenDocument += DOpenDocE;
        }

        private bool OnOpenDoc()
        {
            OnNewOpenDoc();
            return false;
        }
    }
}
