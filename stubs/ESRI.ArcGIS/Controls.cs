// Stand-in for the ArcObjects WinForms controls (ESRI.ArcGIS.Controls): AxPageLayoutControl holds a
// page layout (map frames, graphics) and answers for its active view; drawing is plain.
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Controls
{
    public partial class AxPageLayoutControl : Control
    {
        private PageLayoutClass m_pageLayout = new PageLayoutClass();

        static AxPageLayoutControl()
        {
            ComRuntime.Install();
        }

        public AxPageLayoutControl()
        {
            m_pageLayout.FocusMap = new MapClass();
            MapFrameDisplayTransformation.Attach(m_pageLayout);
        }

        public IActiveView ActiveView { get { return m_pageLayout; } }
        public IGraphicsContainer GraphicsContainer { get { return m_pageLayout; } }
        public IPageLayout PageLayout { get { return m_pageLayout; } set { m_pageLayout = (PageLayoutClass)value; } }
        public IMap FocusMap { get { return m_pageLayout.FocusMap; } }
        public void Refresh(esriViewDrawPhase phase, object data, object envelope) { Invalidate(); }
    }
}
