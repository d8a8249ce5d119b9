/*
 * Lets the user edit the text elements selected in the page layout in one property sheet. It walks
 * the active view's selected elements and collects the text elements into an ESRI set. If there
 * are any, it opens a COM property sheet on them, titled with the command caption. When the sheet
 * applies its changes, CACmdDCElementProperties_OnApply runs. Any exception is caught and shown in
 * a message box built from resource strings.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    public partial class CACmdDCElementProps
    {
        /// <summary>
        /// Opens the property sheet of the selected text elements of the layout and redraws the
        /// graphics when the changes are applied.
        /// </summary>
        private void OpenElementProperties()
        {
            IGraphicsContainerSelect container = null;
            IEnumElement enumElem = null;
            IElement elem = null;
            ISet objects = null;
            IComPropertySheet propertySheet = null;
            try
            {
                container = (IGraphicsContainerSelect)m_pageLayout.ActiveView;
                objects = new SetClass();
                enumElem = container.SelectedElements;
                enumElem.Reset();
                elem = enumElem.Next();
                while (elem != null)
                {
                    // Non-text graphics are skipped, so a selection of only other graphics leaves
                    // the set empty.
                    if (elem is ITextElement) objects.Add(elem);
                    elem = enumElem.Next();
                }
                // An empty set returns before a sheet is created, so no dialog opens and OnApply
                // is not called.
                if (objects.Count == 0) return;
                propertySheet = new ComPropertySheetClass();
                propertySheet.Title = Caption;
                // The && short-circuits: the modal EditProperties runs only if CanEdit accepts the
                // set. OnApply runs only when EditProperties returns true. The layout's window
                // handle is passed as the sheet's parent.
                if (propertySheet.CanEdit(objects) && propertySheet.EditProperties(objects, m_pageLayout.Handle.ToInt32()))
                {
                    CACmdDCElementProperties_OnApply();
                }
            }
            catch (Exception ex)
            {
                // The text reads "ErrorMessage ShortTitle." followed by the full exception on a
                // new line, and the ShortTitle resource is the caption.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                container = null;
                enumElem = null;
                elem = null;
                objects = null;
                propertySheet = null;
            }
        }
    }
}
