// Stand-in for the ArcObjects export dialog (ESRI.ArcGIS.OutputUI ExportFileDialog): DoModal asks
// for the output file with a plain save dialog; the exporter is chosen by the picked file type and
// takes the given pixel bounds and resolution.
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;

namespace ESRI.ArcGIS.OutputUI
{
    public enum esriClip2GraphExtType
    {
        esriClip2GraphExtNone = 0,
        esriClip2GraphExtOutput = 1,
        esriClipMapFrameBounds = 2
    }

    public partial interface IExportFileDialog
    {
        esriClip2GraphExtType ClipToGraphicsExtentOption { get; set; }
        string DocumentName { get; set; }
        IExport Export { get; }
        bool DoModal(IEnvelope PixelBounds, IEnvelope DocumentSize, IEnvelope VisibleBounds, double Resolution);
    }

    public partial interface ExportFileDialog : IExportFileDialog { }

    public partial class ExportFileDialogClass : StandInObject, ExportFileDialog
    {
        private static readonly Func<IExport>[] s_exporters =
        {
            () => new ExportTIFFClass(), () => new ExportPNGClass(), () => new ExportJPEGClass(), () => new ExportBMPClass(),
            () => new ExportGIFClass(), () => new ExportEMFClass(), () => new ExportPDFClass(), () => new ExportSVGClass()
        };

        public esriClip2GraphExtType ClipToGraphicsExtentOption { get; set; }
        public string DocumentName { get; set; } = "";
        public IExport Export { get; private set; }

        /// <summary>
        /// A plain save dialog stands in for the ArcGIS export dialog and its format options;
        /// DocumentSize, VisibleBounds and the clip option are ignored.
        /// </summary>
        public bool DoModal(IEnvelope PixelBounds, IEnvelope DocumentSize, IEnvelope VisibleBounds, double Resolution)
        {
            IExport[] exporters = Array.ConvertAll(s_exporters, f => f());
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "Export";
                dlg.Filter = string.Join("|", Array.ConvertAll(exporters, e => e.Filter));
                dlg.FileName = DocumentName;
                dlg.OverwritePrompt = true;
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                IExport export = exporters[Math.Max(0, Math.Min(exporters.Length - 1, dlg.FilterIndex - 1))];
                export.ExportFileName = dlg.FileName;
                export.Resolution = Resolution;
                export.PixelBounds = PixelBounds == null ? null : (IEnvelope)((IClone)PixelBounds).Clone();
                Export = export;
                return true;
            }
        }
    }
}
