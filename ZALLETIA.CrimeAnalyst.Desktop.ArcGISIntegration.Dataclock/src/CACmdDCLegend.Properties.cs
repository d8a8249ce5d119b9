/*
 * Lets the user edit the data clock legend through a COM property sheet. It looks up the layout
 * element named m_legendName and puts the map surround held by that frame into a set. It then
 * opens the sheet on that set and calls CACmdDCLegend_OnApply once the changes are applied.
 * Errors, including a failed cast, go to a message box.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    public partial class CACmdDCLegend
    {
        /// <summary>
        /// Opens the property sheet of the data clock legend (the layout element named after the
        /// legend caption) and refreshes the legend when the changes are applied.
        /// </summary>
        private void OpenLegendProperties()
        {
            IElement element = null;
            ISet objects = null;
            IComPropertySheet propertySheet = null;
            try
            {
                element = m_pageLayout.FindElementByName(m_legendName, 1);
                // If no element has that name, the method returns quietly without showing any
                // dialog.
                if (element == null) return;
                objects = new SetClass();
                // The frame's MapSurround goes into the set, not the frame itself, so the sheet
                // edits the legend object. An element that is not an IMapSurroundFrame throws here
                // and lands in the catch.
                objects.Add(((IMapSurroundFrame)element).MapSurround);
                propertySheet = new ComPropertySheetClass();
                propertySheet.Title = Caption;
                if (propertySheet.CanEdit(objects) && propertySheet.EditProperties(objects, m_pageLayout.Handle.ToInt32()))
                {
                    // This runs only if CanEdit accepted the set and EditProperties returned true.
                    CACmdDCLegend_OnApply();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n"
                    + exc.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                element = null;
                objects = null;
                propertySheet = null;
            }
        }
    }
}
