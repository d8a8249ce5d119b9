/*
 * Lets the user pick two raster layers from the focus map and an arithmetic operator, then writes
 * a new single-band float GRID that combines them cell by cell and adds it to the map with the
 * configured symbology. The constructor localises the controls and fills the operator list, Load
 * fills the two raster lists, and the selection handlers enable Calculate only while both rasters
 * are chosen. btnCalculate_Click hands the chosen names to Calculate, which resolves the layers
 * and cell sizes, checks the spatial reference and the overlap, and then runs PixelBlockCalc.
 * PixelBlockCalc clips and resamples the inputs, walks three raster cursors in step to fill the
 * output, puts the inputs back, and builds a renderer through SetRasterSymbology. The raster
 * fields set by Calculate must be in place before PixelBlockCalc or the extent helpers run, and
 * rasterOperator must stay in step with the operator list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoAnalyst;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class frmCARasterCalculator : Form
    {
        #region Fields

        /// <summary>
        /// Resource section for this dialog's own strings; the shared messages come from the
        /// "CrimeAnalyst" and "CrimeAnalyst2" sections instead.
        /// </summary>
        const string c_resources = "RasterCalculator";
        private CAResourceManager _resManager = CAResourceManager.Instance;
        private CAApplicationSettings m_AppSettings;

        private IApplication m_app;
        /// <summary>
        /// Static, so numbering carries on across every instance of this form in the process;
        /// MakeUniqueName pre-increments it, so the first name it tries ends in 000002.
        /// </summary>
        private static int fileSeq = 1;
        /// <summary>
        /// Holds one of "-", "+", "÷" or "*"; PixelBlockCalc switches on exactly these symbols and
        /// also puts the symbol in the new layer's name and description.
        /// </summary>
        private string rasterOperator;
        /// <summary>
        /// Display text of the selected combo items, used as layer names when the rasters are
        /// looked up.
        /// </summary>
        private string raster1;
        private string raster2;
        private IMxDocument m_mxDoc;
        private IMap m_map;
        /// <summary>
        /// Set by Calculate and read by the helper methods; PixelBlockCalc changes the props'
        /// extent and size for a time and restores them at the end.
        /// </summary>
        private IRaster MyRaster1;
        private IRaster MyRaster2;
        private IRasterLayer MyRasterLayer1;
        private IRasterLayer MyRasterLayer2;
        private IRasterProps MyRasterProps1;
        private IRasterProps MyRasterProps2;


        /// <summary>
        /// Created for each click in btnCalculate_Click and read by Calculate, so Calculate must
        /// not run without it.
        /// </summary>
        CAProgressDialog m_progDlg;
        /// <summary>
        /// Cell sizes in map units, each taken as the extent width divided by the column count.
        /// </summary>
        private double outCellSize;
        private double inCellSize1;
        private double inCellSize2;
        
        #endregion

        public frmCARasterCalculator(IApplication app)
        {
            InitializeComponent();
            try
            {
                m_app = app;
                m_AppSettings = new CAApplicationSettings();
                //Localise
                this.btnCancel.Text = _resManager.GetResource("CrimeAnalyst", "Cancel");
                this.btnCalculate.Text = _resManager.GetResource(c_resources, "btnCalculate");
                this.btnShowHelp.Text = _resManager.GetResource(c_resources, "btnShowHelp");
                this.lblInputRaster1.Text = _resManager.GetResource(c_resources, "lblInputRaster1");
                this.lblInputRaster2.Text = _resManager.GetResource(c_resources, "lblInputRaster2");
                this.Text = _resManager.GetResource(c_resources, "Caption");
                this.Icon = _resManager.GetResource(c_resources, "FunctionIcon");
                this.picBranding.Image = _resManager.GetBranding();
                // Items are added in the order Minus, Plus, Divide, Times;
                // cboOperator_SelectedIndexChanged maps indexes 0 to 3 in this same order.
                this.cboOperator.Items.Add(_resManager.GetResource(c_resources, "Minus"));
                this.cboOperator.Items.Add(_resManager.GetResource(c_resources, "Plus"));
                this.cboOperator.Items.Add(_resManager.GetResource(c_resources, "Divide"));
                this.cboOperator.Items.Add(_resManager.GetResource(c_resources, "Times"));
                // The handler is already wired by InitializeComponent, so this assignment fires it
                // and sets rasterOperator to "-".
                cboOperator.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Any failure while localising is only reported, and the form is still built.
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resManager.GetResource(c_resources, "Caption"));
            }
        }

        private void frmCARasterCalculator_Load(object sender, EventArgs e)
        {
            // Both lists are filled the same way, so the same layer can be chosen twice.
            CAUtility.PopulateComboWithRLayers(cboRaster1, m_app);
            CAUtility.PopulateComboWithRLayers(cboRaster2, m_app);
            // Clearing the selections fires both selection handlers, which leave Calculate
            // disabled until the user chooses two rasters.
            cboRaster1.SelectedIndex = -1;
            cboRaster2.SelectedIndex = -1;
            this.btnCalculate.Enabled = false;

            // Matches index 0 of the operator list, which the constructor selected.
            rasterOperator = "-";
        }

        private void btnCalculate_Click(object sender, EventArgs e)
        {
            // Calculate is only enabled while both lists have a selection, so SelectedItem has a
            // value here.
            raster1 = cboRaster1.SelectedItem.ToString();
            raster2 = cboRaster2.SelectedItem.ToString();

            IMouseCursor pMouseCursor = new MouseCursorClass();
            // Must exist before Calculate runs, because Calculate calls CheckCancel and
            // UpdateProgressBarMessage on it.
            m_progDlg = new CAProgressDialog(_resManager.GetResource(c_resources, "Caption"), 1000, this);
            try
            {
                // The dialog is hidden during the run; the paths in Calculate and PixelBlockCalc
                // that end the run close it.
                this.Hide();
                pMouseCursor.SetCursor(2);
                m_progDlg.UpdateProgressBarMessage(_resManager.GetResource(c_resources, "Prog_Calculating"), false);
                Calculate(rasterOperator, raster1, raster2);
            }
            catch (Exception ex)
            {
                // Failures inside Calculate, such as a layer name that is no longer in the map,
                // are reported here.
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                               _resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // The finally block restores the cursor and finishes the progress dialog whether
                // or not the calculation threw.
                pMouseCursor.SetCursor(0);
                m_progDlg.UpdateProgressBarMessage(_resManager.GetResource(c_resources, "Prog_Finishing"), true);
                // Cleared so that the next click creates a fresh progress dialog.
                m_progDlg = null;
                pMouseCursor = null;
            }
        }

        private void cboOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any other index, such as -1, leaves the previous operator in place.
            switch (this.cboOperator.SelectedIndex)
            {
                case 0:
                    rasterOperator = "-";
                    break;
                case 1:
                    rasterOperator = "+";
                    break;
                case 2:
                    rasterOperator = "÷";
                    break;
                case 3:
                    rasterOperator = "*";
                    break;
            }
        }

        private void cboRaster1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Calculate is enabled only when both raster lists have a selection; clearing either
            // one disables it.
            if (this.cboRaster1.SelectedIndex < 0)
            {
                this.btnCalculate.Enabled = false;
                return;
            }
            if (this.cboRaster2.SelectedIndex > -1)
                this.btnCalculate.Enabled = true;
            else
                this.btnCalculate.Enabled = false;
        }

        private void cboRaster2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same rule as cboRaster1_SelectedIndexChanged, checked from the other list's side.
            if (this.cboRaster2.SelectedIndex < 0)
            {
                this.btnCalculate.Enabled = false;
                return;
            }
            if (this.cboRaster1.SelectedIndex > -1)
                this.btnCalculate.Enabled = true;
            else
                this.btnCalculate.Enabled = false;
        }

        private void btnShowHelp_Click(object sender, EventArgs e)
        {
            // Opens help for this dialog's fixed topic number, owned by this window's handle.
            CAUtility.ShowHelp(this.Handle.ToInt32(), 2063);
        }

        private void Calculate(string RasterOperator, string Raster1, string Raster2)
        {
            // The map is read again on each run, so layers added after the dialog opened can still
            // be found by name.
            m_mxDoc = (IMxDocument)m_app.Document;
            m_map = m_mxDoc.FocusMap;

            // Reloaded so that SameSpatialReference compares against the current saved spatial
            // reference.
            m_AppSettings.LoadAppSettings();
            
            //Assign rasters to be used in the calculation
            MyRasterLayer1 = GetLayerByName(m_map, Raster1);
            // GetLayerByName returns null when no layer has this name, and the Raster access on
            // the next line then throws into the click handler's catch.
            MyRasterLayer2 = GetLayerByName(m_map, Raster2);
            MyRaster1 = MyRasterLayer1.Raster;
            MyRaster2 = MyRasterLayer2.Raster;
            // The IRasterProps views are the ones whose extent and size PixelBlockCalc later clips
            // and restores.
            MyRasterProps1 = (IRasterProps)MyRaster1;
            MyRasterProps2 = (IRasterProps)MyRaster2;

            //Calculate input raster cell sizes
            inCellSize1 = Math.Round((MyRasterProps1.Extent.XMax - MyRasterProps1.Extent.XMin) / MyRasterProps1.Width, 2);
            // Example: an extent from 0 to 1000 with 300 columns gives 3.333…, stored as 3.33.
            inCellSize2 = Math.Round((MyRasterProps2.Extent.XMax - MyRasterProps2.Extent.XMin) / MyRasterProps2.Width, 2);

            // Only raster 1's spatial reference decides this; for data that is not projected,
            // two-decimal rounding could turn a cell size such as 0.0025 into 0, so the unrounded
            // values are used.
            if (!(MyRasterProps1.SpatialReference is ProjectedCoordinateSystem))
            {
                // revert to old way of doing things if dealing with geographic data set
                inCellSize1 = (MyRasterProps1.Extent.XMax - MyRasterProps1.Extent.XMin) / MyRasterProps1.Width;
                inCellSize2 = (MyRasterProps2.Extent.XMax - MyRasterProps2.Extent.XMin) / MyRasterProps2.Width;
            }
            //Determine the output cell size to use
            outCellSize = GetGridSize();

            // 0 means the names match and the factory code equals the saved setting; 1 means the
            // names differ and nothing is computed; 2 means they match but differ from the
            // setting, so a warning is shown and the calculation still runs. The method only reads
            // fields, so each repeated call returns the same code.
            if (SameSpatialReference() == 0)
            {
                // Rasters with no area in common are refused before any output dataset is created.
                if (RastersIntersect())
                {
                    PixelBlockCalc();
                }
                else
                {
                    MessageBox.Show(_resManager.GetResource("CrimeAnalyst2", "RastersDoNotIntersect"), _resManager.GetResource(c_resources, "Caption"));
                    this.Close();
                }
            }
            else if (SameSpatialReference() == 1)
            {
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst2", "NoSharedSpatialReference"), _resManager.GetResource(c_resources, "Caption"));
                this.Close();
            }
            else if (SameSpatialReference() == 2)
            {
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst2", "NoSharedSpatialReferenceWithOutput"), _resManager.GetResource(c_resources, "Caption"));
                PixelBlockCalc();
                this.Close();
            }

            // When CheckCancel returns false the method returns before the last progress message
            // is set.
            if (!m_progDlg.CheckCancel())
                return;
            m_progDlg.UpdateProgressBarMessage(_resManager.GetResource(c_resources, "Prog_Calculating"), false);
        }
        
        private void ResampleSmallerGrid(IRaster rasterToChange, double newCellSize)
        {
            // pRaster ends up referring to the caller's raster, so the resample acts on that
            // raster object.
            IRaster pRaster = new RasterClass();
            pRaster = rasterToChange;
            // Nearest neighbour keeps original cell values instead of blending them, which suits
            // the arithmetic that follows.
            IRasterGeometryProc pRasGeomProc = new RasterGeometryProcClass();
            //nearest neighbour
            pRasGeomProc.Resample(rstResamplingTypes.RSP_NearestNeighbor, newCellSize, pRaster);
        }

        /// <summary>
        /// The two rasters are compared only by spatial reference name, so two references that
        /// share a name count as the same.
        /// </summary>
        private int SameSpatialReference()
        {
            //Check if input rasters have identical spatial reference, if not the raster calculator will take the first one selected (Arc Bug)
            if (MyRasterProps1.SpatialReference.Name == MyRasterProps2.SpatialReference.Name)
            {

                // Only raster 1's factory code is compared with the saved spatial reference, which
                // is enough once the names match.
                if (MyRasterProps1.SpatialReference.FactoryCode == m_AppSettings.SpatialReference)
                {
                    return 0;
                }
                else
                {
                    return 2;
                }
            }
            else
            {

                return 1;
            }
        }

        private bool RastersIntersect()
        {
            // Envelopes that only touch along an edge are not disjoint, so they count as
            // intersecting.
            IRelationalOperator pRelOp = (IRelationalOperator)MyRasterProps1.Extent;
            if (pRelOp.Disjoint(MyRasterProps2.Extent))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the coarser cell size; for example 2.5 and 5 give 5, and equal sizes return
        /// inCellSize2.
        /// </summary>
        private double GetGridSize()
        {
            // work out what the new cell size is so that they are the same
            if (inCellSize1 > inCellSize2)
            {
                return inCellSize1;
            }
            else
            {
                return inCellSize2;
            }
        }

        private IRasterLayer GetLayerByName(IMap map, string layerName)
        {
            // Returns null when no layer matches; when several share the name, the first one met
            // wins.
            IRasterLayer layerGetByName = null;
            // The UID filters get_Layers down to one kind of layer, and the recursive flag also
            // reaches layers inside group layers.
            UID pUID = new UIDClass();
            pUID.Value = "{D02371C7-35F7-11D2-B1F2-00C04F8EDEFF}";

            // get all the layers...
            IEnumLayer pLayers = map.get_Layers(pUID, true);

            // iterate through enum...stop at the first instance we find...
            pLayers.Reset();
            // Every item is cast to IRasterLayer, which depends on the UID filter returning only
            // layers that support that interface.
            IRasterLayer pLayer = (IRasterLayer)pLayers.Next();
            while (pLayer != null)
            {
                // The comparison is exact and case-sensitive.
                if (pLayer.Name == layerName)
                {
                    layerGetByName = pLayer;
                    break;
                }
                pLayer = (IRasterLayer)pLayers.Next();
            }
            return layerGetByName;
        }

        private void PixelBlockCalc()
        {
            IRasterWorkspace2 outRWS;
            IWorkspace workspace = null;
            IRasterProps pRasterProps;
            IRasterBandCollection rasterBandCol;
            IRasterBand rasterBand;
            IRasterDataset outRDataset;
            IDataset dataset;
            XYDomain analysisSpatialExtent;
            IEnvelope analysisExtent;

            // The original extents and sizes are saved here so that RestoreInputs can undo what
            // clipRaster changes.
            IEnvelope r1Extent = new EnvelopeClass();
            IEnvelope r2Extent = new EnvelopeClass();

            r1Extent = MyRasterProps1.Extent;
            r2Extent = MyRasterProps2.Extent;

            int r1Width = MyRasterProps1.Width;
            int r2Width = MyRasterProps2.Width;
            int r1Height = MyRasterProps1.Height;
            int r2Height = MyRasterProps2.Height;
            // Puts both inputs back to their own extent and size once they have been clipped.
            void RestoreInputs()
            {
                MyRasterProps1.Extent = r1Extent;
                MyRasterProps2.Extent = r2Extent;
                MyRasterProps1.Width = r1Width;
                MyRasterProps1.Height = r1Height;
                MyRasterProps2.Width = r2Width;
                MyRasterProps2.Height = r2Height;
            }
            
            // Reloaded for the output folder and the alternate spatial reference string.
            m_AppSettings.LoadAppSettings();
            //Get Saved folder & name for output raster
            workspace = CAUtility.OpenWorkspace(m_AppSettings.DefaultRasterLocation, CAUtility.CADataTypes.Raster, out dataset);
            // The raster workspace interface is needed both to create the dataset and to open it
            // again for display.
            outRWS = (IRasterWorkspace2)workspace;
            
            //Work out the extent shared by the two rasters, the calculation only covers that area
            analysisSpatialExtent = calculateSpatialExtent(out analysisExtent);
            // Holds the lower-left origin for the new dataset.
            IPoint cellCentre = new PointClass();
            
            // The origin passed to CreateRasterDataset is the lower-left corner of the shared extent.
            cellCentre.PutCoords(analysisSpatialExtent.XMin, analysisSpatialExtent.YMin);
            // The counts are truncated; a shared width of 1003 with 5-unit cells gives 200.6,
            // stored as 200, so a part-cell strip is dropped.
            int nOutColumns = (int)(analysisExtent.Width / outCellSize);
            int nOutRows = (int)(analysisExtent.Height / outCellSize);

            //check size
            if (nOutColumns * nOutRows > (25000000))
            {
                // Shown when the product of columns and rows exceeds 25,000,000, for example 6000
                // by 5000; answering No returns before any dataset is created and leaves the form
                // hidden.
                DialogResult myDialogResult = MessageBox.Show(_resManager.GetResource(c_resources, "SizeWarningMessage"), _resManager.GetResource(c_resources, "Caption"), MessageBoxButtons.YesNo);
                if (myDialogResult == DialogResult.No)
                    return;
            }

            // The output takes raster 1's factory code, bounded to the shared extent.
            ISpatialReference arSpatRef = CAUtility.CreateSpatialRefFromFactoryCode(MyRasterProps1.SpatialReference.FactoryCode, analysisSpatialExtent, m_AppSettings.AlternateSpatialReferenceString);

            //we need a unique name

            string fileName = _resManager.GetResource(c_resources, "DefaultRasterName") + "_";
            // Produces the default name from resources, an underscore and a six-digit number, with
            // spaces turned into underscores.
            string pName = MakeUniqueName(workspace, fileName);
            // Creates a permanent GRID with one band of float pixels, square cells of outCellSize,
            // and the computed column and row counts.
            outRDataset = outRWS.CreateRasterDataset(pName, "GRID", cellCentre, nOutColumns, nOutRows, outCellSize, outCellSize, 1, rstPixelType.PT_FLOAT, arSpatRef, true);

            IGeoDatasetSchemaEdit2 pSchemaEdit = (IGeoDatasetSchemaEdit2)outRDataset;

            // The spatial reference is only altered when the dataset allows it.
            if (pSchemaEdit.CanAlterSpatialReference)
            {
                pSchemaEdit.AlterSpatialReference(arSpatRef);
            };

            rasterBandCol = (IRasterBandCollection)outRDataset;
            rasterBand = rasterBandCol.Item(0);
            pRasterProps = (IRasterProps)rasterBand;
            // The output band's NoData value is also the marker tested on the input cells below;
            // any input cell equal to it produces NoData in the output.
            float nodataVal = (float)pRasterProps.NoDataValue;

            // get a raster cursor to write the output raster and handle the resampling too.
            IRaster output = outRDataset.CreateDefaultRaster();
            // The edit interface writes each finished pixel block back to the output raster.
            IRasterEdit outputEdit = (IRasterEdit)output;

            //Clip both rasters to the analysis extent
            if (!MyRasterProps1.Equals(MyRasterProps2))
            {
                // Both inputs are reset to the shared extent at the output cell size, so their
                // grids line up with the output grid; when the props are equal the clip is
                // skipped.
                clipRaster(ref MyRasterProps1, outCellSize, analysisExtent);
                clipRaster(ref MyRasterProps2, outCellSize, analysisExtent);
            }

            //get a pnt for the cursors to use
            IPnt bl = new PntClass();

            // The finer input is resampled to the coarser cell size, so equal sizes need no
            // resampling.
            if (inCellSize1 < inCellSize2)
            {
                ResampleSmallerGrid(MyRaster1, inCellSize2);
            }
            else if (inCellSize2 < inCellSize1)
            {
                ResampleSmallerGrid(MyRaster2, inCellSize1);
            }

            IPixelBlock3 pPxBlock1;
            IPixelBlock3 pPxBlock2;
            IPixelBlock3 pPxBlock3;
            System.Array pix1;
            System.Array pix2;
            System.Array pix3;
            
            //Now loop through the cursors and do the calc

            IRasterCursor rc1 = MyRaster1.CreateCursor();
            // The three cursors are created after the clip and the resample so that they read the
            // adjusted rasters; they are then advanced together, one block each per pass.
            IRasterCursor rc2 = MyRaster2.CreateCursor();
            IRasterCursor rc3 = output.CreateCursor();

            // cols1 and rows1 end up holding the smallest block width and height of the three;
            // cols3 and rows3 are scratch values.
            long cols1 = 0, rows1 = 0, cols3 = 0, rows3 = 0;
            float v1 = 0;
            float v2 = 0;
            long[] col = new long[3];
            long[] row = new long[3];
            do
            {
                // Each pass takes the current block from each of the three cursors.
                pPxBlock1 = (IPixelBlock3)rc1.PixelBlock;
                pPxBlock2 = (IPixelBlock3)rc2.PixelBlock;
                pPxBlock3 = (IPixelBlock3)rc3.PixelBlock;

                // Example: widths 128, 100 and 128 leave cols1 at 100, so the loops below stay
                // inside every block.
                cols1 = pPxBlock1.Width;
                rows1 = pPxBlock1.Height;
                col[0] = pPxBlock1.Width;
                col[1] = pPxBlock2.Width;
                col[2] = pPxBlock3.Width;
                foreach (long c in col)
                {
                    cols3 = c;
                    if (cols3 < cols1)
                    {
                        cols1 = c;
                    }
                }
                // The height is narrowed in the same way as the width above.
                row[0] = pPxBlock1.Height;
                row[1] = pPxBlock2.Height;
                row[2] = pPxBlock3.Height;
                foreach (long r in row)
                {
                    rows3 = r;
                    if (rows3 < rows1)
                    {
                        rows1 = r;
                    }
                }

                switch (rasterOperator)
                {
                    case "+":
                        // Band 0 of each block is read as a two-dimensional array indexed by
                        // column and then row.
                        pix1 = (System.Array)pPxBlock1.get_PixelDataByRef(0);
                        pix2 = (System.Array)pPxBlock2.get_PixelDataByRef(0);
                        pix3 = (System.Array)pPxBlock3.get_PixelDataByRef(0);
                        for (long i = 0; i < cols1; i++)
                        {
                            for (long j = 0; j < rows1; j++)
                            {
                                v1 = Convert.ToSingle(pix1.GetValue(i, j));
                                v2 = Convert.ToSingle(pix2.GetValue(i, j));
                                // NoData in either input gives NoData in the output cell.
                                if (v1 == nodataVal || v2 == nodataVal)
                                {
                                    pix3.SetValue(nodataVal, i, j);
                                }
                                else
                                {
                                    pix3.SetValue(Convert.ToSingle(v1 + v2), i, j);
                                }
                            }
                        }
                        // Writes the filled array back into the output block before that block is
                        // written to the raster.
                        pPxBlock3.set_PixelData(0, pix3);
                        break;
                    case "-":
                        pix1 = (System.Array)pPxBlock1.get_PixelDataByRef(0);
                        pix2 = (System.Array)pPxBlock2.get_PixelDataByRef(0);
                        pix3 = (System.Array)pPxBlock3.get_PixelDataByRef(0);
                        for (long i = 0; i < cols1; i++)
                        {
                            for (long j = 0; j < rows1; j++)
                            {
                                v1 = Convert.ToSingle(pix1.GetValue(i, j));
                                v2 = Convert.ToSingle(pix2.GetValue(i, j));
                                if (v1 == nodataVal || v2 == nodataVal)
                                {
                                    pix3.SetValue(nodataVal, i, j);
                                }
                                else
                                {
                                    // The result is raster 1 minus raster 2, so the order of the
                                    // two lists matters here and for division.
                                    pix3.SetValue(Convert.ToSingle(v1 - v2), i, j);
                                }
                            }
                        }
                        pPxBlock3.set_PixelData(0, pix3);
                        break;
                    case "*":
                        pix1 = (System.Array)pPxBlock1.get_PixelDataByRef(0);
                        pix2 = (System.Array)pPxBlock2.get_PixelDataByRef(0);
                        pix3 = (System.Array)pPxBlock3.get_PixelDataByRef(0);
                        for (long i = 0; i < cols1; i++)
                        {
                            for (long j = 0; j < rows1; j++)
                            {
                                v1 = Convert.ToSingle(pix1.GetValue(i, j));
                                v2 = Convert.ToSingle(pix2.GetValue(i, j));
                                if (v1 == nodataVal || v2 == nodataVal)
                                {
                                    pix3.SetValue(nodataVal, i, j);
                                }
                                else
                                {
                                    // The product of the two cells is stored as a float.
                                    pix3.SetValue(Convert.ToSingle(v1 * v2), i, j);
                                }
                            }
                        }
                        pPxBlock3.set_PixelData(0, pix3);
                        break;
                    case "÷":
                        pix1 = (System.Array)pPxBlock1.get_PixelDataByRef(0);
                        pix2 = (System.Array)pPxBlock2.get_PixelDataByRef(0);
                        pix3 = (System.Array)pPxBlock3.get_PixelDataByRef(0);
                        for (long i = 0; i < cols1; i++)
                        {
                            for (long j = 0; j < rows1; j++)
                            {
                                v1 = Convert.ToSingle(pix1.GetValue(i, j));
                                v2 = Convert.ToSingle(pix2.GetValue(i, j));
                                if (v1 == nodataVal || v2 == nodataVal)
                                {
                                    pix3.SetValue(nodataVal, i, j);
                                }
                                else if (v2 != 0)
                                {
                                    pix3.SetValue(Convert.ToSingle(v1 / v2), i, j);
                                }
                                else
                                {
                                    // The first valid cell with a zero divisor ends the whole run.
                                    // The dataset created above keeps only the blocks written so
                                    // far, statistics are not recalculated and no layer is added;
                                    // the inputs are put back to their own extent and size.
                                    MessageBox.Show(_resManager.GetResource("CrimeAnalyst2", "DevideByZero"), _resManager.GetResource(c_resources, "Caption"));
                                    RestoreInputs();
                                    Close();
                                    return;
                                }
                            }
                        }
                        pPxBlock3.set_PixelData(0, pix3);
                        break;
                    // Any other operator ends the run with nothing written, no restore and no
                    // close.
                    default:
                        return;
                }
                // offset block for writting
                bl = rc3.TopLeft;
                outputEdit.Write(bl, (IPixelBlock)pPxBlock3);
                // refresh output
                outputEdit.Refresh();

                // NEXT cycle (loop) through the pixel blocks of the input rasters
                rc1.Next();
                // The input cursors are moved on with their results ignored, and the loop ends
                // when the output cursor runs out of blocks.
                rc2.Next();
            } while (rc3.Next()); // stop when the output raster runs out of pixel blocks

            //Cleanup
            IRasterStatistics rasterStats;
            // Statistics are recalculated once all blocks are written, so that renderers built
            // later can use them.
            rasterStats = rasterBand.Statistics;
            rasterStats.Recalculate();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(outputEdit);// Release the output raster so it writes to disk
            System.Runtime.InteropServices.Marshal.ReleaseComObject(outRDataset);// Release the output Dataset so it writes to disk
            
            //Make sure the input rasters are Back to the original spatial & cell size
            RestoreInputs();

            // Display output in ArcMap
            outRDataset = outRWS.OpenRasterDataset(pName);
            // The dataset is reopened by name after its release, so the layer reads the data
            // written to disk.
            output = outRDataset.CreateDefaultRaster();
            IRasterRenderer pRasterRenderer = SetRasterSymbology(output);
            IRasterLayer pRasterLayer = new RasterLayerClass();
            pRasterLayer.CreateFromDataset(outRDataset);
            ILayerGeneralProperties pLayer = (ILayerGeneralProperties)pRasterLayer;
            // The name and description become a resource prefix followed by "layer1 op layer2",
            // for example "A - B".
            pLayer.LayerDescription = _resManager.GetResource(c_resources, "LayerDescription") + MyRasterLayer1.Name + " " + rasterOperator + " " + MyRasterLayer2.Name; ;
            pRasterLayer.Name = _resManager.GetResource(c_resources, "LayerName") + MyRasterLayer1.Name + " " + rasterOperator + " " + MyRasterLayer2.Name; ;
            pRasterLayer.Renderer = pRasterRenderer;
            // Adds the layer to the focus map, redraws only the shared extent, and refreshes the
            // table of contents.
            m_mxDoc.ActiveView.FocusMap.AddLayer(pRasterLayer);
            m_mxDoc.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, pRasterLayer, analysisExtent);
            m_mxDoc.UpdateContents();
            this.Close();


        }

        private void clipRaster(ref IRasterProps rasterProps, double cellsize, IEnvelope analysisExtent)
        {
            // Truncates as in PixelBlockCalc; for example, a width of 1003 with cell size 5 gives
            // 200 columns, so the effective cell width becomes 1003 / 200 = 5.015.
            int columns = (int)(analysisExtent.Width / cellsize);
            int rows = (int)(analysisExtent.Height / cellsize);

            //set the new extent
            rasterProps.Extent = analysisExtent;

            rasterProps.Height = rows;
            rasterProps.Width = columns;
        }

        private string MakeUniqueName(IWorkspace wks, string basename)
        {
            string cname;
            string path;

            for (; ; )
            {
                // With fileSeq at 1, a basename "X_" first yields "X_000002"; each name that is
                // already taken moves the shared counter on by one.
                cname = string.Format("{0}{1:D6}", basename, ++fileSeq);
                cname = cname.Replace(' ', '_');
                path = System.IO.Path.Combine(wks.PathName, cname);

                // A name counts as taken when a file or a directory of that name exists in the
                // workspace folder, and the loop ends at the first free name.
                if (!(System.IO.File.Exists(path) || System.IO.Directory.Exists(path)))
                    break;
            }

            return cname;
        }

        private XYDomain calculateSpatialExtent(out IEnvelope analysisExtent)
        {
            XYDomain newExtent = new XYDomain();
            // Inputs with equal props use raster 1's whole extent; otherwise the extent is
            // narrowed to the overlap.
            if (MyRasterProps1.Equals(MyRasterProps2))
            {
                analysisExtent = MyRasterProps1.Extent;
                newExtent.XMin = analysisExtent.XMin;
                newExtent.XMax = analysisExtent.XMax;
                newExtent.YMin = analysisExtent.YMin;
                newExtent.YMax = analysisExtent.YMax;
            }
            else
            {
                analysisExtent = MyRasterProps1.Extent;
                IEnvelope extent2 = MyRasterProps2.Extent;
                // Example: x ranges of 0–1000 and 500–1500 intersect to 500–1000, and the same
                // applies to y.
                analysisExtent.Intersect(extent2);
                extent2 = analysisExtent;
                // The returned domain and the out envelope carry the same bounds; the domain sets
                // the spatial reference bounds and the envelope sets the clipping and cell counts.
                newExtent.XMin = analysisExtent.XMin;
                newExtent.XMax = analysisExtent.XMax;
                newExtent.YMin = analysisExtent.YMin;
                newExtent.YMax = analysisExtent.YMax;
            }

            return newExtent;
        }

        #region Symbology

        private IRasterRenderer CreateStretchedRenderer(IRaster raster, IColorRamp colourRamp, bool inverted, string colourRampName)
        {
            IRasterStretchColorRampRenderer rasterColourRampRender = new RasterStretchColorRampRendererClass();
            IRasterRenderer rasterRenderer;
            IRasterStretch stretch;
            try
            {
                //Create Raster Renderer
                rasterRenderer = (IRasterRenderer)rasterColourRampRender;

                // The raster is bound and updated before the band, ramp and labels are set, and
                // Update runs again after the stretch settings so they take effect.
                rasterRenderer.Raster = raster;
                rasterRenderer.Update();

                //Generate Renderer
                rasterColourRampRender.BandIndex = 0;
                rasterColourRampRender.ColorRamp = colourRamp;
                rasterColourRampRender.ColorScheme = colourRampName;
                rasterColourRampRender.LabelHigh = _resManager.GetResource(c_resources, "HighLabel");
                rasterColourRampRender.LabelLow = _resManager.GetResource(c_resources, "LowLabel");

                stretch = (IRasterStretch)rasterColourRampRender;
                stretch.Invert = inverted;

                // Background is switched on for the stretch as part of its settings.
                stretch.Background = true;
                rasterRenderer.Update();

                return rasterRenderer;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                _resManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // On failure the error is shown and null is returned, which SetRasterSymbology
                // passes on to the caller.
                return null;
            }
            finally
            {
                rasterColourRampRender = null;
                rasterRenderer = null;
                stretch = null;
            }
        }

        private IRasterRenderer CreateClassifiedRenderer(IRaster raster, IColorRamp colourRamp, int classCount, bool inverted, string colourRampName)
        {
            IRasterClassifyColorRampRenderer rasterColourRampRender = new RasterClassifyColorRampRendererClass();
            IRasterRenderer rasterRenderer;
            IRasterClassifyUIProperties rasterClassifyUI;
            IFillSymbol fillSymbol = new SimpleFillSymbolClass();
            IEnumColors enumColors;
            IColor color;

            try
            {
                //Create Raster Renderer
                rasterRenderer = (IRasterRenderer)rasterColourRampRender;

                rasterRenderer.Raster = raster;
                // The ramp name goes into the classify UI properties, while the colours themselves
                // come from colourRamp below.
                rasterClassifyUI = (IRasterClassifyUIProperties)rasterColourRampRender;
                rasterClassifyUI.ColorRamp = colourRampName;
                rasterClassifyUI.ShowClassGaps = false;

                //sort out raster renderer order between crimeanaalyst and arcmap
                rasterColourRampRender.SortClassesAscending = false;

                // The class count is set and the renderer updated before the symbols are assigned
                // per class.
                rasterColourRampRender.ClassCount = classCount;
                rasterRenderer.Update();

                // The ramp has one colour fewer than the class count; for example, 5 classes give
                // a 4-colour ramp.
                colourRamp.Size = classCount - 1;
                bool ok;
                colourRamp.CreateRamp(out ok);

                enumColors = colourRamp.Colors;
                enumColors.Reset();
                ArrayList colourArray = new ArrayList();
                color = enumColors.Next();
                while (color != null)
                {
                    colourArray.Add(color);
                    color = enumColors.Next();
                }

                // Classes 0 to ClassCount-2 get ramp colours; with 5 classes and no inversion,
                // classes 0–3 get colours 3, 2, 1, 0, and when inverted they get 0–3. The same
                // fill symbol object is reused, with its colour changed before each set_Symbol
                // call.
                for (int i = 0; i <= rasterColourRampRender.ClassCount - 2; i++)
                {
                    if (!inverted)
                        fillSymbol.Color = (IColor)colourArray[rasterColourRampRender.ClassCount - 2 - i];
                    else
                        fillSymbol.Color = (IColor)colourArray[i];

                    rasterColourRampRender.set_Symbol(i, (ISymbol)fillSymbol);
                    // Every class label is cleared first, so that only the first and last classes
                    // carry the low and high labels.
                    rasterColourRampRender.set_Label(i, "");
                }

                //It is possible to set the labels and values in excatly the same way as the symbols above, 
                //here we are just doing the first and last ones...
                rasterColourRampRender.set_Label(0, CAResourceManager.Instance.GetResource(c_resources, "LowLabel"));
                rasterColourRampRender.set_Label(rasterColourRampRender.ClassCount - 1, CAResourceManager.Instance.GetResource(c_resources, "HighLabel"));

                //Set Null to white area
                color = fillSymbol.Color;
                color.NullColor = true;                
                fillSymbol.Color = color;
                rasterColourRampRender.set_Symbol(rasterColourRampRender.ClassCount - 1, (ISymbol)fillSymbol);
                rasterRenderer.Update();
                return rasterRenderer;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                _resManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // Returns null after reporting the error, as CreateStretchedRenderer does.
                return null;
            }
            finally
            {
                rasterRenderer = null;
                fillSymbol = null;
                rasterColourRampRender = null;
                enumColors = null;
                color = null;
            }
        }

        public IRasterRenderer SetRasterSymbology(IRaster raster)
        {
            IColorRamp pCR;
            IRasterRenderer pRasRend;

            try
            {

                // The ramp is taken by name from the style gallery using the saved colour ramp
                // setting.
                pCR = RampSelector.GetColorRampFromStyleGallery(m_AppSettings.HSColourRamp, ref m_app);
                // The saved settings choose between a stretched and a classified renderer; the
                // class count setting is converted to an integer for the classified one.
                if (m_AppSettings.HSStretched)
                {
                    pRasRend = CreateStretchedRenderer(raster, pCR, m_AppSettings.HSInverted, m_AppSettings.HSColourRamp);
                }
                else
                {
                    pRasRend = CreateClassifiedRenderer(raster, pCR, Convert.ToInt32(m_AppSettings.HSClasses), m_AppSettings.HSInverted, m_AppSettings.HSColourRamp);
                }
                return pRasRend;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                _resManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // Null is returned when any step here fails; either helper can also return null
                // after reporting its own error.
                return null;
            }
            finally
            {
                pRasRend = null;
                pCR = null;
            }
        }

        #endregion
    }
}
