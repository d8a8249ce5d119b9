using ESRI.ArcGIS.ArcMapUI;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.TemporalSlider
{
    public partial class CATemporalSliderDockWin
    {
        /// <summary>
        /// Hooks the document's new and open events, so the slider shows the layers of the new map.
        /// </summary>
        private void SetupEvents()
        {
            DNewDocE = new IDocumentEvents_NewDocumentEventHandler(OnNewOpenDoc);
            DOpenDocE = new IDocumentEvents_OpenDocumentEventHandler(OnOpenDoc);
            _mxDocument.NewDocument += DNewDocE;
            _mxDocument.OpenDocument += DOpenDocE;
        }

        private bool OnOpenDoc()
        {
            OnNewOpenDoc();
            return false;
        }
    }
}
