/*
 * Hosts the property page for a point cluster renderer: InitControls copies a renderer's settings
 * into private fields and onto the controls, the event handlers keep those fields in step with the
 * user's edits, and InitRenderer writes the fields back and asks the renderer to rebuild its
 * legend. Every edit goes through PageChangedResetApply, which notifies the hosting page site and
 * raises the dirty flag that InitControls clears at its end. Choosing graduated symbols may scan
 * the layer's display features under a progress dialog. The scan counts how many points share a
 * location, at their exact coordinates and at five rounding levels. The maxima are stored as a
 * tilde-separated string that travels back to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DisplayUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using CAProgressDialog = ZALLETIA.CrimeAnalyst.Core.CAProgressDialog;
using ZALLETIA.CrimeAnalyst.Tools;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class frmCAPointClusterRenderer : System.Windows.Forms.Form
    {
        /// <summary>
        /// Section name passed to the resource manager for this page's captions, tooltips, rounding
        /// entries, progress captions and messages.
        /// </summary>
        private const string c_resources = "ClusterRenderer";
        /// <summary>
        /// Section holding the context-help strings that the constructor attaches through
        /// helpProvider1.
        /// </summary>
        private const string c_helpResources = "PointClusterRendHelp";
        /// <summary>
        /// Created by GenerateRendererMaxValues; PointRendererRendererValues sets its range and
        /// FindMaxClusterSize steps it once per feature.
        /// </summary>
        private CAProgressDialog _caProgressDialog = null;
        private IMap m_pMap = null;
        /// <summary>
        /// Layer scanned when the renderer values are rebuilt; set by InitControls before any
        /// control assignment can trigger that scan.
        /// </summary>
        private IGeoFeatureLayer m_pCurrentLayer = null;

        /// <summary>
        /// Raised by PageChangedResetApply on every edit and cleared at the end of InitControls, so
        /// loading values into the controls does not count as a change.
        /// </summary>
        private bool m_PageIsDirty = false;
        /// <summary>
        /// Host site told about changes; it may stay null, in which case only the dirty flag is
        /// raised.
        /// </summary>
        private IComPropertyPageSite m_pSite = null;

        /// <summary>
        /// Tilde-separated summary built by PointRendererRendererValues: the layer's row count, the
        /// largest number of points sharing exact coordinates, then the largest counts for the five
        /// rounding levels.
        /// </summary>
        private string m_DatasetRendererValues = null;
        private ISymbol m_pMarkerSymbol = null;
        private ISymbol m_pNonClusterSymbol = null;
        private bool m_bDisplayNonClusters = true;
        /// <summary>
        /// These two flags mirror the two radio buttons and are both written back to the renderer.
        /// </summary>
        private bool m_SymbolSingle = true;
        private bool m_SymbolGraduated = false;
        private double m_SymbolSizeMin = 1;
        private double m_SymbolSizeMax = 50;
        private int m_NumberOfClasses = 5;
        private bool m_RoundLocationToNearest = false;
        /// <summary>
        /// Kept between -4 and 0: it equals the rounding combo index minus 4, so the last entry
        /// gives 0 and the first gives -4.
        /// </summary>
        private int m_RoundingSignificantDigits = 0;
        private bool m_DisplayLabels = false;
        /// <summary>
        /// Created only when the font editor's selection changes; InitRenderer reads its Name as
        /// the label font.
        /// </summary>
        private System.Drawing.Font m_SystemFont = null;
        /// <summary>
        /// Loaded from the renderer and shown in the font editor, with Arial used when it is empty;
        /// InitRenderer sends m_SystemFont's name rather than this field.
        /// </summary>
        private string m_TextFontName = null;
        private double m_TextSize = 10;
        /// <summary>
        /// Label colour; InitControls and btnColour_Click_2 replace a null value with black, and
        /// the text-style handlers read its components without checking for null.
        /// </summary>
        private IRgbColor m_pRGBColor = null;
        private bool m_TextBold = false;
        private bool m_TextItalic = false;
        private bool m_TextUnderscore = false;
        private bool m_DisplayLabelsNonCluster = false;

        public frmCAPointClusterRenderer()
        {
            // Builds the controls, then loads captions and help text and fills the rounding list;
            // the order of the rounding entries is what maps a combo index onto
            // m_RoundingSignificantDigits.
            InitializeComponent();

            //ToolTip and rest of the captions from resource
            System.Windows.Forms.Form form = this;
            // The form goes through a local variable because the helper takes it by ref, and this
            // cannot be passed by ref inside a class.
            CAUtility.SetToolTipAndCaptions(c_resources, ref form, ref this.toolTip);

            //Fill in font combo boxes with default font
            cboFontEdit.EditValue = "Arial";

            //Fill in Rounding Combo Box
            cboRounding.Items.Add(_resourceManager.GetResource(c_resources, "10Kilo"));
            cboRounding.Items.Add(_resourceManager.GetResource(c_resources, "Kilo"));
            cboRounding.Items.Add(_resourceManager.GetResource(c_resources, "100Metre"));
            cboRounding.Items.Add(_resourceManager.GetResource(c_resources, "10Metre"));
            // Index 0 holds the first entry added above and index 4 this last one;
            // cboRounding_SelectedIndexChanged subtracts 4, giving offsets -4 through 0.
            cboRounding.Items.Add(_resourceManager.GetResource(c_resources, "Metre"));

            //Initial state to false.
            m_DisplayLabels = false;
            // Label controls start disabled; this also disables and unchecks the non-cluster label
            // checkbox.
            LabelGroupActivate(m_DisplayLabels);

            // Set up helpful tooltips
            helpProvider1.HelpNamespace = _resourceManager.GetResource("CrimeAnalyst", "Helpfile");
            // Help text for each control comes from the help resource section; cboRounding and
            // chkRoundLocationToNearest share one entry, as do grpNonCluster and
            // btnNonClusterSymbol.
            helpProvider1.SetHelpString(radSingleSymbol, _resourceManager.GetResource(c_helpResources, "FixedSizeSymbol"));
            helpProvider1.SetHelpString(radGraduatedSymbol, _resourceManager.GetResource(c_helpResources, "GraduatedSymbol"));
            helpProvider1.SetHelpString(nudSymbolSizeMin, _resourceManager.GetResource(c_helpResources, "SymbolSizeFrom"));
            helpProvider1.SetHelpString(nudSymbolSizeMax, _resourceManager.GetResource(c_helpResources, "To"));
            helpProvider1.SetHelpString(nudNumberOfClasses, _resourceManager.GetResource(c_helpResources, "NumberOfClasses"));
            helpProvider1.SetHelpString(chkDisplayNonClusters, _resourceManager.GetResource(c_helpResources, "DisplayNonClusters"));
            helpProvider1.SetHelpString(chkRoundLocationToNearest, _resourceManager.GetResource(c_helpResources, "RoundLocationsToNearest"));
            helpProvider1.SetHelpString(cboRounding, _resourceManager.GetResource(c_helpResources, "RoundLocationsToNearest"));
            helpProvider1.SetHelpString(btnSymbolSelect, _resourceManager.GetResource(c_helpResources, "TemplateButton"));
            helpProvider1.SetHelpString(btnNonClusterSymbol, _resourceManager.GetResource(c_helpResources, "NonClustersButton"));
            helpProvider1.SetHelpString(chkShowLabels, _resourceManager.GetResource(c_helpResources, "ShowLabels"));
            helpProvider1.SetHelpString(cboFontEdit, _resourceManager.GetResource(c_helpResources, "Font"));
            helpProvider1.SetHelpString(nudTextSize, _resourceManager.GetResource(c_helpResources, "Size"));
            helpProvider1.SetHelpString(chkBold, _resourceManager.GetResource(c_helpResources, "Bold"));
            helpProvider1.SetHelpString(chkUnderscore, _resourceManager.GetResource(c_helpResources, "Underscore"));
            helpProvider1.SetHelpString(chkItalic, _resourceManager.GetResource(c_helpResources, "Italic"));
            helpProvider1.SetHelpString(btnColour, _resourceManager.GetResource(c_helpResources, "ColourButton"));
            helpProvider1.SetHelpString(chkNonClusterDisplayLabels, _resourceManager.GetResource(c_helpResources, "DisplayLabelsForNonC"));
            helpProvider1.SetHelpString(grpNonCluster, _resourceManager.GetResource(c_helpResources, "NonClustersButton"));
            helpProvider1.SetHelpString(grpLabel, _resourceManager.GetResource(c_helpResources, "Label"));
            helpProvider1.SetHelpString(grpSymbol, _resourceManager.GetResource(c_helpResources, "Symbol"));
        }

        // protected overrides use the base set
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //Method to initialse the renderer with the settings
        public void InitRenderer(ICAPointClusterRenderer pCAPointClusterRenderer)
        {
            // Copies every field onto the renderer. TextFontName comes from m_SystemFont, which
            // only cboFontEdit_SelectedIndexChanged assigns, so that handler must have run before
            // this is called.
            pCAPointClusterRenderer.DatasetRendererValues = m_DatasetRendererValues;
            pCAPointClusterRenderer.MarkerSymbol = m_pMarkerSymbol;
            pCAPointClusterRenderer.NonClusterSymbol = m_pNonClusterSymbol;
            pCAPointClusterRenderer.DisplayNonClusters = m_bDisplayNonClusters;
            pCAPointClusterRenderer.SymbolSingle = m_SymbolSingle;
            pCAPointClusterRenderer.SymbolGraduated = m_SymbolGraduated;
            pCAPointClusterRenderer.SymbolSizeMin = m_SymbolSizeMin;
            pCAPointClusterRenderer.SymbolSizeMax = m_SymbolSizeMax;
            pCAPointClusterRenderer.NumberOfClasses = m_NumberOfClasses;
            pCAPointClusterRenderer.RoundLocationToNearest = m_RoundLocationToNearest;
            pCAPointClusterRenderer.RoundingSignificantDigits = m_RoundingSignificantDigits;
            pCAPointClusterRenderer.DisplayLabels = m_DisplayLabels;
            pCAPointClusterRenderer.TextFontName = m_SystemFont.Name;
            pCAPointClusterRenderer.TextSize = m_TextSize;
            pCAPointClusterRenderer.TextBold = m_TextBold;
            pCAPointClusterRenderer.TextItalic = m_TextItalic;
            pCAPointClusterRenderer.TextUnderscore = m_TextUnderscore;
            pCAPointClusterRenderer.DisplayLabelsNonCluster = m_DisplayLabelsNonCluster;
            pCAPointClusterRenderer.RGBColor = m_pRGBColor;
            // Called after all properties are assigned so the legend is built from the new
            // settings.
            pCAPointClusterRenderer.CreateLegend();
        }

        /// <summary>
        /// Enables or disables the size range and class count together; the radio handlers turn
        /// them on only for graduated symbols.
        /// </summary>
        private void SymbolGroupActivate(bool enabledStatus)
        {
            nudSymbolSizeMin.Enabled = enabledStatus;
            nudSymbolSizeMax.Enabled = enabledStatus;
            nudNumberOfClasses.Enabled = enabledStatus;
        }

        //Method to initialse the controls with the settings
        public void InitControls(ICAPointClusterRenderer pCAPointClusterRenderer, IMap pMap, IGeoFeatureLayer pGeoLayer)
        {
            // Map, layer and renderer values are stored first because setting radGraduatedSymbol
            // below can raise its handler, which scans m_pCurrentLayer through
            // GenerateRendererMaxValues.
            m_pMap = pMap;
            m_pCurrentLayer = pGeoLayer;
            m_DatasetRendererValues = pCAPointClusterRenderer.DatasetRendererValues;
            m_pMarkerSymbol = pCAPointClusterRenderer.MarkerSymbol;
            m_pNonClusterSymbol = pCAPointClusterRenderer.NonClusterSymbol;
            m_bDisplayNonClusters = pCAPointClusterRenderer.DisplayNonClusters;
            m_SymbolSingle = pCAPointClusterRenderer.SymbolSingle;
            m_SymbolGraduated = pCAPointClusterRenderer.SymbolGraduated;
            m_SymbolSizeMin = pCAPointClusterRenderer.SymbolSizeMin;
            m_SymbolSizeMax = pCAPointClusterRenderer.SymbolSizeMax;
            m_NumberOfClasses = pCAPointClusterRenderer.NumberOfClasses;
            m_RoundLocationToNearest = pCAPointClusterRenderer.RoundLocationToNearest;
            m_RoundingSignificantDigits = pCAPointClusterRenderer.RoundingSignificantDigits;
            m_DisplayLabels = pCAPointClusterRenderer.DisplayLabels;
            m_TextFontName = pCAPointClusterRenderer.TextFontName;
            m_TextSize = pCAPointClusterRenderer.TextSize;
            m_TextBold = pCAPointClusterRenderer.TextBold;
            m_TextItalic = pCAPointClusterRenderer.TextItalic;
            m_TextUnderscore = pCAPointClusterRenderer.TextUnderscore;
            m_DisplayLabelsNonCluster = pCAPointClusterRenderer.DisplayLabelsNonCluster;
            m_pRGBColor = pCAPointClusterRenderer.RGBColor;

            // A missing colour defaults to black, so the colour button and the text-style handlers
            // always have a colour to draw with.
            if (m_pRGBColor == null)
            {
                m_pRGBColor = new RgbColorClass();
                m_pRGBColor.Red = 0;
                m_pRGBColor.Blue = 0;
                m_pRGBColor.Green = 0;
            }

            if (m_bDisplayNonClusters == true)
            {
                chkDisplayNonClusters.Checked = true;
                grpNonCluster.Enabled = true;
            }
            else
            {
                chkDisplayNonClusters.Checked = false;
                grpNonCluster.Enabled = false;
            }


            // Each assignment to a control from here on can raise its change handler, which writes
            // the field back and marks the page dirty; that is why m_PageIsDirty is reset at the
            // end.
            if (m_SymbolSingle == true)
            {
                radSingleSymbol.Checked = true;
                SymbolGroupActivate(false);
            }
            else
            {
                radSingleSymbol.Checked = false;
                SymbolGroupActivate(true);
            }

            // Because this block always calls SymbolGroupActivate after the single-symbol block,
            // m_SymbolGraduated alone decides the final enabled state of the size and class
            // controls.
            if (m_SymbolGraduated == true)
            {
                radGraduatedSymbol.Checked = true;
                SymbolGroupActivate(true);
            }
            else
            {
                radGraduatedSymbol.Checked = false;
                SymbolGroupActivate(false);
            }

            // Fractional sizes switch the control to two decimal places, so a stored 2.5 is shown
            // as 2.50 instead of being rounded in the display.
            nudSymbolSizeMin.Value = (decimal)m_SymbolSizeMin;
            if (nudSymbolSizeMin.Value % 1 != 0)
            {
                nudSymbolSizeMin.DecimalPlaces = 2;
            }
            nudSymbolSizeMax.Value = (decimal)m_SymbolSizeMax;
            if (nudSymbolSizeMax.Value % 1 != 0)
            {
                nudSymbolSizeMax.DecimalPlaces = 2;
            }

            nudNumberOfClasses.Value = (decimal)m_NumberOfClasses;

            // Inverse of cboRounding_SelectedIndexChanged: an offset of -2 selects index 2, while
            // an offset outside -4 to 0 would point past the five entries.
            cboRounding.SelectedIndex = 4 + m_RoundingSignificantDigits;

            // Checking the box raises chkRoundLocationToNearest_CheckedChanged, which shows a
            // message and reverts the option when the map units are not metres.
            if (m_RoundLocationToNearest == true)
            {
                chkRoundLocationToNearest.Checked = true;
                cboRounding.Enabled = true;
            }
            else
            {
                chkRoundLocationToNearest.Checked = false;
                cboRounding.Enabled = false;
            }

            // LabelGroupActivate also sets the enabled state of the non-cluster label checkbox,
            // which depends on chkDisplayNonClusters having been set above.
            if (m_DisplayLabels == true)
            {
                chkShowLabels.Checked = true;
                LabelGroupActivate(true);
            }
            else
            {
                chkShowLabels.Checked = false;
                LabelGroupActivate(false);
            }

            nudTextSize.Value = (decimal)m_TextSize;

            if (m_TextBold == true)
            {
                chkBold.Checked = true;
            }
            else
            {
                chkBold.Checked = false;
            }
            if (m_TextItalic == true)
            {
                chkItalic.Checked = true;
            }
            else
            {
                chkItalic.Checked = false;
            }
            if (m_TextUnderscore == true)
            {
                chkUnderscore.Checked = true;
            }
            else
            {
                chkUnderscore.Checked = false;
            }
            if (m_DisplayLabelsNonCluster == true)
            {
                chkNonClusterDisplayLabels.Checked = true;
            }
            else
            {
                chkNonClusterDisplayLabels.Checked = false;
            }
            if (m_pRGBColor != null)
            {
                UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), false);
            }

            // An empty font name falls back to Arial, the same default the constructor puts in the
            // editor.
            if (!string.IsNullOrEmpty(m_TextFontName))
            {
                cboFontEdit.EditValue = m_TextFontName;
            }
            else
            {
                m_TextFontName = "Arial";
                cboFontEdit.EditValue = m_TextFontName;
            }

            // A missing symbol is replaced by a default simple marker so the button preview and a
            // later symbol selector both have a symbol to start from.
            if (m_pMarkerSymbol == null)
            {
                ISimpleMarkerSymbol pMarkerSymbol = new SimpleMarkerSymbolClass();
                m_pMarkerSymbol = pMarkerSymbol as ISymbol;
            }
            UpdateSelectSymbolButtonImage(btnSymbolSelect, m_pMarkerSymbol);

            if (m_pNonClusterSymbol == null)
            {
                ISimpleMarkerSymbol pMarkerSymbol = new SimpleMarkerSymbolClass();
                m_pNonClusterSymbol = pMarkerSymbol as ISymbol;
            }
            UpdateSelectSymbolButtonImage(btnNonClusterSymbol, m_pNonClusterSymbol);

            // Cleared last because the control assignments above raise change handlers that set
            // the flag.
            m_PageIsDirty = false;
        }

        /// <summary>
        /// The page is dirty if values have been changed
        /// </summary>
        public bool IsDirty
        {
            get { return m_PageIsDirty; }
        }

        /// <summary>
        /// Assign the site from the addin wrapper code
        /// </summary>
        public IComPropertyPageSite PageSite
        {
            // May stay unset; PageChangedResetApply checks for null before using it.
            set { m_pSite = value; }
        }

        /// <summary>
        /// Calls events accordingly and set the IsDirty flag to true
        /// </summary>
        private void PageChangedResetApply()
        {
            // Every edit handler ends here: the site is told the page changed and the flag read
            // through IsDirty is raised.
            if (m_pSite != null)
            {
                m_pSite.PageChanged();
            }
            m_PageIsDirty = true;
        }

        // events

        private void nud_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Shared by all numeric boxes, so any key typed into one marks the page changed even
            // before ValueChanged fires for the typed value.
            PageChangedResetApply();
        }

        private void btnNonClusterSymbol_Click(object sender, EventArgs e)
        {
            // The selector is seeded with a new simple marker when no symbol exists yet, otherwise
            // with the current one. The field is replaced only when SelectSymbol(0) returns true,
            // but the page is marked changed either way.
            if (m_pNonClusterSymbol == null)
            {
                ISymbolSelector pSymbolSelector = new SymbolSelectorClass();
                ISimpleMarkerSymbol pMarkerSymbol = new SimpleMarkerSymbolClass();
                if (pSymbolSelector.AddSymbol(pMarkerSymbol as ISymbol))
                {
                    if (pSymbolSelector.SelectSymbol(0))
                    {
                        m_pNonClusterSymbol = pSymbolSelector.GetSymbolAt(0);
                    }
                }
            }
            else
            {
                ISymbolSelector pSymbolSelector = new SymbolSelectorClass();
                if (pSymbolSelector.AddSymbol(m_pNonClusterSymbol))
                {
                    if (pSymbolSelector.SelectSymbol(0))
                    {
                        m_pNonClusterSymbol = pSymbolSelector.GetSymbolAt(0);
                    }
                }
            }

            PageChangedResetApply();
            UpdateSelectSymbolButtonImage(btnNonClusterSymbol, m_pNonClusterSymbol);
        }

        private void chkDisplayNonClusters_CheckedChanged(object sender, EventArgs e)
        {
            // Hiding non-clusters also unchecks and disables their label option; showing them
            // re-enables it only when labels are on, the same rule LabelGroupActivate applies.
            if (chkDisplayNonClusters.Checked == true)
            {
                m_bDisplayNonClusters = true;
                grpNonCluster.Enabled = true;
                if (chkShowLabels.Checked == true)
                {
                    chkNonClusterDisplayLabels.Enabled = true;
                }
            }
            else
            {
                m_bDisplayNonClusters = false;
                grpNonCluster.Enabled = false;
                chkNonClusterDisplayLabels.Checked = false;
                chkNonClusterDisplayLabels.Enabled = false;
            }
            PageChangedResetApply();
        }

        private void btnSymbolSelect_Click(object sender, EventArgs e)
        {
            // Same flow as btnNonClusterSymbol_Click, applied to the cluster marker symbol shown
            // on btnSymbolSelect.
            if (m_pMarkerSymbol == null)
            {
                ISymbolSelector pSymbolSelector = new SymbolSelectorClass();
                ISimpleMarkerSymbol pMarkerSymbol = new SimpleMarkerSymbolClass();
                if (pSymbolSelector.AddSymbol(pMarkerSymbol as ISymbol))
                {
                    if (pSymbolSelector.SelectSymbol(0))
                    {
                        m_pMarkerSymbol = pSymbolSelector.GetSymbolAt(0);
                    }
                }
            }
            else
            {
                ISymbolSelector pSymbolSelector = new SymbolSelectorClass();
                if (pSymbolSelector.AddSymbol(m_pMarkerSymbol))
                {
                    if (pSymbolSelector.SelectSymbol(0))
                    {
                        m_pMarkerSymbol = pSymbolSelector.GetSymbolAt(0);
                    }
                }
            }

            PageChangedResetApply();
            UpdateSelectSymbolButtonImage(btnSymbolSelect, m_pMarkerSymbol);
        }

        private void chkRoundLocationToNearest_CheckedChanged(object sender, EventArgs e)
        {
            // Units are read before the branch, although only the checked case uses them.
            esriUnits myUnits = CAUtility.GetDataframeMapUnits();
            if (this.chkRoundLocationToNearest.CheckState == CheckState.Checked)
            {
                m_RoundLocationToNearest = true;
                cboRounding.Enabled = true;

                //Warn user if current dataframe units are not metres but this option is set.
                if (myUnits != esriUnits.esriMeters)
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "MapUnitsNotMetres")
                          , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle")
                          , MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Reverting to Unchecked raises this handler again, which runs the unchecked
                    // branch, so PageChangedResetApply runs twice on this path.
                    m_RoundLocationToNearest = false;
                    cboRounding.Enabled = false;
                    chkRoundLocationToNearest.CheckState = CheckState.Unchecked;

                }
            }
            else
            {
                m_RoundLocationToNearest = false;
                cboRounding.Enabled = false;
            }
            PageChangedResetApply();
        }

        private void cboRounding_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 4 gives 0 and index 0 gives -4; for example, choosing index 1 stores -3.
            m_RoundingSignificantDigits = cboRounding.SelectedIndex - 4;
            PageChangedResetApply();
        }

        private void btnColour_Click_2(object sender, EventArgs e)
        {
            // The palette pops up against the button, so its screen rectangle is copied into the
            // tagRECT that TrackPopupMenu takes.
            System.Drawing.Rectangle Sourcerect = btnColour.RectangleToScreen(btnColour.ClientRectangle);
            tagRECT bRect;
            bRect = new tagRECT();
            bRect.left = Sourcerect.Left;
            bRect.top = Sourcerect.Top;
            bRect.bottom = Sourcerect.Bottom;
            bRect.right = Sourcerect.Right;

            // Black is the starting colour offered when none is set.
            if (m_pRGBColor == null)
            {
                m_pRGBColor = new RgbColorClass();
                m_pRGBColor.Red = 0;
                m_pRGBColor.Blue = 0;
                m_pRGBColor.Green = 0;
            }
            IColorPalette pColorPalette = new ColorPaletteClass();
            pColorPalette.TrackPopupMenu(ref bRect, (IColor)m_pRGBColor, false, 0);
            // A null palette colour means nothing was picked, so the method returns without
            // redrawing or marking the page changed.
            if (pColorPalette.Color == null)
            {
                return;
            }
            m_pRGBColor = (IRgbColor)pColorPalette.Color;
            // Drawn with the dotted frame to show a fresh pick; the text-style handlers later
            // redraw it without the frame.
            UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), true);
            PageChangedResetApply();

        }

        private void cboFontEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The font is built from the editor's name and the current text size; InitRenderer
            // reads only its Name, so later size changes do not require a new font here.
            m_SystemFont = new System.Drawing.Font(cboFontEdit.EditValue.ToString(), (float)m_TextSize);
            PageChangedResetApply();
            if (m_pRGBColor != null)
            {
                UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), false);
            }
        }

        private void nudTextSize_ValueChanged(object sender, EventArgs e)
        {
            m_TextSize = (double)nudTextSize.Value;
            PageChangedResetApply();
            // Redraws the colour button without the dotted frame; m_pRGBColor must already be set,
            // which InitControls guarantees.
            UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), false);
        }

        private void LabelGroupActivate(bool enabledStatus)
        {
            // Enables or disables all text settings together. The non-cluster label option stays
            // usable only when labels are on and non-clusters are shown. Otherwise it is disabled
            // and unchecked. If it was checked, unchecking raises its handler, which clears
            // m_DisplayLabelsNonCluster and marks the page changed.
            cboFontEdit.Enabled = enabledStatus;
            nudTextSize.Enabled = enabledStatus;
            btnColour.Enabled = enabledStatus;
            chkBold.Enabled = enabledStatus;
            chkItalic.Enabled = enabledStatus;
            chkUnderscore.Enabled = enabledStatus;
            if (chkDisplayNonClusters.Checked == true & enabledStatus == true)
            {
                chkNonClusterDisplayLabels.Enabled = true;
            }
            else
            {
                chkNonClusterDisplayLabels.Enabled = false;
                chkNonClusterDisplayLabels.Checked = false;
            }
        }

        private void chkShowLabels_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkShowLabels.CheckState == CheckState.Checked)
            {
                m_DisplayLabels = true;
                LabelGroupActivate(m_DisplayLabels);
            }
            else
            {
                m_DisplayLabels = false;
                LabelGroupActivate(m_DisplayLabels);
            }
            PageChangedResetApply();
        }

        private void chkBold_CheckedChanged(object sender, EventArgs e)
        {
            // Each text-style handler stores its flag, marks the page changed and redraws the
            // colour button without the dotted selection frame.
            if (this.chkBold.CheckState == CheckState.Checked)
            {
                m_TextBold = true;
            }
            else
            {
                m_TextBold = false;
            }
            PageChangedResetApply();
            UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), false);
        }

        private void chkItalic_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkItalic.CheckState == CheckState.Checked)
            {
                m_TextItalic = true;
            }
            else
            {
                m_TextItalic = false;
            }
            PageChangedResetApply();
            UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), false);
        }

        private void chkUnderscore_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkUnderscore.CheckState == CheckState.Checked)
            {
                m_TextUnderscore = true;
            }
            else
            {
                m_TextUnderscore = false;
            }
            PageChangedResetApply();
            UpdateSelectColourButtonImage(btnColour, System.Drawing.Color.FromArgb(m_pRGBColor.Red, m_pRGBColor.Green, m_pRGBColor.Blue), false);
        }

        private void chkNonClusterDisplayLabels_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkNonClusterDisplayLabels.CheckState == CheckState.Checked)
            {
                m_DisplayLabelsNonCluster = true;
            }
            else
            {
                m_DisplayLabelsNonCluster = false;
            }
            PageChangedResetApply();
        }

        private void nudNumberOfClasses_ValueChanged(object sender, EventArgs e)
        {
            // The designer minimum of 1 keeps the class count positive; the decimal is converted
            // to int by truncation.
            m_NumberOfClasses = (int)nudNumberOfClasses.Value;
            PageChangedResetApply();
        }

        private void nudSymbolSizeMin_ValueChanged(object sender, EventArgs e)
        {
            // Decimal places are normalised before the value is read, so the stored size matches
            // the control's rounded value.
            NumericUpDownChangeDecimal(sender);
            m_SymbolSizeMin = (double)nudSymbolSizeMin.Value;
            PageChangedResetApply();
        }

        private void nudSymbolSizeMax_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDownChangeDecimal(sender);
            m_SymbolSizeMax = (double)nudSymbolSizeMax.Value;
            PageChangedResetApply();

        }

        private void NumericUpDownChangeDecimal(object sender)
        {
            // Compares the box's text with its value. A gap of at least one increment switches the
            // box to whole numbers: with an increment of 1, text 2.25 and value 3.25 differ by 1,
            // so the value becomes 3. Otherwise a fractional value keeps two decimals, for example
            // 7.456 becomes 7.46. The text is parsed as a decimal in the current culture.
            NumericUpDown nud = sender as NumericUpDown;

            decimal enteredValue = Convert.ToDecimal(nud.Text);

            if (Math.Abs(nud.Value - enteredValue) >= nud.Increment)
            {
                nud.DecimalPlaces = 0;
                nud.Value = Math.Round(nud.Value, 0);
            }
            else
            {
                if (nud.Value % 1 != 0)
                {
                    nud.DecimalPlaces = 2;
                    nud.Value = Math.Round(nud.Value, 2);
                }
            }
        }

        private void radSingleSymbol_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons sit in grpSymbol, so checking one unchecks the other and both
            // handlers run.
            if (radSingleSymbol.Checked == true)
            {
                m_SymbolSingle = true;
                SymbolGroupActivate(false);
            }
            else
            {
                m_SymbolSingle = false;
                SymbolGroupActivate(true);
            }
            PageChangedResetApply();
        }

        private void radGraduatedSymbol_CheckedChanged(object sender, EventArgs e)
        {
            if (radGraduatedSymbol.Checked == true)
            {
                m_SymbolGraduated = true;
                SymbolGroupActivate(true);
                // The maxima are rebuilt only when needed; GenerateRendererMaxValues decides
                // whether a rescan is required.
                GenerateRendererMaxValues(false);
            }
            else
            {
                m_SymbolGraduated = false;
                SymbolGroupActivate(false);
            }
            PageChangedResetApply();
        }

        private void GenerateRendererMaxValues(bool forceRebuild)
        {
            int myTotMembers = 0;
            int myNumberOfMembers = 0;
            string myRendererValues = string.Empty;
            string myCaption = string.Empty;
            string myMessage = string.Empty;

            // Work is skipped unless forceRebuild is set or the layer's row count differs from the
            // value CADataUtility reads at position 2 of m_DatasetRendererValues. Otherwise it
            // shows a progress dialog, scans the layer, and replaces m_DatasetRendererValues with
            // the new summary.
            myTotMembers = CADataUtility.GetValueFromRendererValues(m_DatasetRendererValues, 2);
            myNumberOfMembers = CAUtility.GetRowCount(m_pCurrentLayer, null);
            if ((!forceRebuild) && (myNumberOfMembers == myTotMembers))
            {
                return;
            }

            myCaption = _resourceManager.GetResource(c_resources, "FindMaxValuesCaption");
            myMessage = _resourceManager.GetResource(c_resources, "FindMaxValuesMessage");
            _caProgressDialog = new CAProgressDialog(myCaption, 1, this, false);
            _caProgressDialog.Message(myMessage);

            myRendererValues = PointRendererRendererValues(m_pCurrentLayer);

            m_DatasetRendererValues = myRendererValues;

            _caProgressDialog.UpdateProgressBarMessage("Done", true);
        }

        private void UpdateSelectColourButtonImage(System.Windows.Forms.Button button, System.Drawing.Color selectedColour, bool statusEnabled)
        {
            System.Drawing.Image image;
            System.Drawing.Bitmap buttonBitmap;
            // Draws a 40x22 image: a colour swatch inside either a dotted black frame
            // (statusEnabled) or a solid dark-grey border, then a two-pixel separator at x 25 and
            // 26 and a small drop-down arrow.
            buttonBitmap = new System.Drawing.Bitmap(40, 22);
            System.Drawing.Graphics graphics;
            graphics = System.Drawing.Graphics.FromImage(buttonBitmap);
            graphics.Clear(button.BackColor);
            if (statusEnabled == true)
            {
                // Dots on every second pixel: x 2 to 22 along y 1, and x 1 to 21 along y 18.
                for (int i = 2; i < 24; i = i + 2)
                {
                    graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), i, 1, 1, 1);
                    graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), i - 1, 18, 1, 1);
                }
                // Dots at x 1 for y 2 to 18 and at x 22 for y 1 to 17, closing the frame's sides.
                for (int i = 2; i < 20; i = i + 2)
                {
                    graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 1, i, 1, 1);
                    graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 22, i - 1, 1, 1);
                }
            }
            else
            {
                graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.DarkGray), 2, 2, 20, 16);
            }
            // The 18x14 swatch at (3,3) sits inside the frame, leaving a one-pixel dark-grey
            // border in the non-dotted style.
            graphics.FillRectangle(new System.Drawing.SolidBrush(selectedColour), 3, 3, 18, 14);
            graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.DarkGray), 25, 2, 1, 16);
            graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 26, 2, 1, 16);
            // Rows of 5, 3 and 1 pixels centred on x 32 form a downward-pointing arrow.
            graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 30, 9, 5, 1);
            graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 31, 10, 3, 1);
            graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 32, 11, 1, 1);
            image = buttonBitmap;
            button.Image = image;
            buttonBitmap = null;
        }

        private static int[] FindMaxClusterSize(IGeoFeatureLayer pGeoFeaturelayer, CAProgressDialog progDlg)
        {
            // Walks the layer's display features once and counts each non-empty point under six
            // keys. Tables 0 to 4 use CAUtility.RoundToNearest with offsets 0 to -4, matching the
            // range of m_RoundingSignificantDigits, and table 5 uses the exact coordinates.
            // Returns the largest count per table; a table that never gets a key yields 0.
            int numberOfMembers = 0;
            IFeatureCursor pFeatureCursor = null;
            IFeature pFeature = null;
            List<Hashtable> tripPointHashTable = new List<Hashtable>();
            int i;
            for (i = 0; i < 6; i++)
            {
                Hashtable pHashtable = new Hashtable();
                tripPointHashTable.Add(pHashtable);
            }
            string pIndexValue = string.Empty;
            IPoint pPoint = null;

            pFeatureCursor = pGeoFeaturelayer.SearchDisplayFeatures(null, false);
            pFeature = pFeatureCursor.NextFeature();
            while (pFeature != null)
            {
                numberOfMembers++;
                pPoint = pFeature.Shape as IPoint;
                if (!pPoint.IsEmpty)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        // X and Y are joined with '|' so each point maps to a single composite key
                        // per level.
                        pIndexValue = CAUtility.RoundToNearest(pPoint.X, -j) + "|" + CAUtility.RoundToNearest(pPoint.Y, -j);
                        if (tripPointHashTable[j].ContainsKey(pIndexValue) == false)
                        {
                            tripPointHashTable[j].Add(pIndexValue, 1);
                        }
                        else
                        {
                            tripPointHashTable[j][pIndexValue] = (int)tripPointHashTable[j][pIndexValue] + 1;
                        }
                    }

                    // Exact coordinates use default ToString formatting; two features at (1000.5,
                    // 2000.25) and one at (1003, 2001) give counts 2 and 1, so table 5 reports 2.
                    pIndexValue = pPoint.X.ToString() + "|" + pPoint.Y.ToString();
                    if (tripPointHashTable[5].ContainsKey(pIndexValue) == false)
                    {
                        tripPointHashTable[5].Add(pIndexValue, 1);
                    }
                    else
                    {
                        tripPointHashTable[5][pIndexValue] = (int)tripPointHashTable[5][pIndexValue] + 1;
                    }
                }
                // The dialog is stepped for every feature, including empty points, so progress
                // tracks the row count used for its range.
                if (progDlg != null)
                    progDlg.Step();
                pFeature = pFeatureCursor.NextFeature();
            }

            int[] myArray = new int[6];
            for (i = 0; i < 6; i++)
            {
                int myMax = 0;
                foreach (DictionaryEntry de in tripPointHashTable[i])
                {
                    int myCount = (int)de.Value;
                    if (myCount > myMax)
                    {
                        myMax = myCount;
                    }
                }
                myArray[i] = myMax;
            }

            return myArray;

        }

        private string PointRendererRendererValues(IGeoFeatureLayer pGeoFeaturelayer)
        {
            // Builds the summary as the row count, the exact maximum, then the five rounded maxima
            // in table order. For example, 120 rows with maxima [5, 8, 12, 20, 40, 3] give
            // "120~3~5~8~12~20~40".
            string rendererValues = string.Empty;
            int numberOfMembers = 0;
            int[] myMaxArray = new int[6];

            numberOfMembers = CAUtility.GetRowCount(pGeoFeaturelayer, null);

            if (_caProgressDialog != null)
            {
                // The range is the row count plus one, while FindMaxClusterSize steps once per
                // feature.
                _caProgressDialog.ProgressorMaxRange = numberOfMembers + 1;
            }

            myMaxArray = FindMaxClusterSize(pGeoFeaturelayer, _caProgressDialog);

            rendererValues = string.Format("{0}", numberOfMembers);
            // Index 5, the exact-coordinate maximum, comes second, ahead of rounding levels 0 to
            // 4.
            rendererValues = rendererValues + string.Format("~{0}", myMaxArray[5]);
            for (int i = 0; i < 5; i++)
            {
                rendererValues = rendererValues + string.Format("~{0}", myMaxArray[i]);
            }

            return rendererValues;
        }
    }
}
