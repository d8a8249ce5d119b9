/*
 * Drives a dialog in ArcMap that selects features on a chosen layer by building an SQL where
 * clause from a stack of SearchCriteria rows and merging the matches into the layer's current
 * selection. The constructor loads settings and resources, adds three criteria rows and fills the
 * layer and selection-method combos. EnableApplyOK is re-run whenever the layer, a row's field or
 * a row's value changes, so OK and Apply are enabled only for a complete query. OK and Apply call
 * MakeSelection, which writes the where clause and passes it to SelectRecords to merge by New,
 * Add, Remove or And. The feature count is kept in m_msg until OnAfterDraw writes it to the status
 * bar, and closing the form only hides it so the same instance is shown again.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock;
namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	public partial class frmCAComparative : System.Windows.Forms.Form
	{
		#region Windows designer generated code
		
		/// <summary>
		/// Resource group for this dialog's own strings, icons, messages and help page; shared
		/// strings come from the "CrimeAnalyst" group.
		/// </summary>
		private const string c_resources = "Comparative";

		/// <summary>
		/// Holds the SearchCriteria rows; AddField and RemoveField stack and unstack them, and
		/// m_fieldCount must equal the number of rows here.
		/// </summary>
		System.Windows.Forms.Panel pnlSearchCritera;
		System.Windows.Forms.Label lblSearchValue;
		System.Windows.Forms.Label lblFields;
		System.Windows.Forms.Button btnAddField;
		System.Windows.Forms.Button btnRemoveField;
		private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
		/// <summary>
		/// Size captured in the Load handler and restored when the help pane is hidden.
		/// </summary>
		private int m_formSizeWidth;
		private System.Windows.Forms.ToolTip toolTip;
		private int m_formSizeHeight;

		/// <summary>
		/// Return value of SetWindowLongA, refreshed each time the form becomes visible.
		/// </summary>
		private long ArcMaphWnd;
		private IApplication m_app;
		/// <summary>
		/// The focus map cast to its event interface; Dispose sets it to null.
		/// </summary>
		private IActiveViewEvents_Event m_mapEvent;
		private CAApplicationSettings m_AppSettings;

		/// <summary>
		/// Delegate fields for active-view and document event subscriptions, held on the form so
		/// each handler can be referred to again.
		/// </summary>
		private IActiveViewEvents_ItemAddedEventHandler dItemAddedE;
		private IActiveViewEvents_ItemDeletedEventHandler dItemDeletedE;
		private IActiveViewEvents_ContentsChangedEventHandler dContentsChangedE;
		private IDocumentEvents_ActiveViewChangedEventHandler dActiveViewChangedE;
		private IDocumentEvents_BeforeCloseDocumentEventHandler dBeforeCloseE;
		private IActiveViewEvents_AfterDrawEventHandler afterDrawE;

		/// <summary>
		/// Count of SearchCriteria rows; RemoveField reads the control at index m_fieldCount-1, so
		/// this must track the panel's controls exactly.
		/// </summary>
		private int m_fieldCount;
		/// <summary>
		/// Bitmap passed to every new SearchCriteria row, made transparent once in the constructor.
		/// </summary>
		private Bitmap m_completeBitmap;
		private System.Windows.Forms.PictureBox picBranding;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ComboBox cboLayer;
		private System.Windows.Forms.Label lblLayer;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.GroupBox grpFields;
		private System.Windows.Forms.ComboBox cboSelMethod;
		private System.Windows.Forms.Label lblSelMethod;
		private System.Windows.Forms.RadioButton radExact;
		private System.Windows.Forms.RadioButton radContains;

		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Win32 SetWindowLong, used to tie this form's window to the ArcMap window handle.
		/// </summary>
		[DllImport("user32", EntryPoint = "SetWindowLong")]
		public static extern int SetWindowLongA(
			int hwnd,
			int nIndex,
			int dwNewLong);

		[DllImport("user32", EntryPoint = "SetFocus")]
		public static extern int SetFocus(
			int hwnd);

		/// <summary>
		/// Pending status bar text; set by MakeSelection and written then cleared by OnAfterDraw
		/// during the foreground draw phase.
		/// </summary>
		private string m_msg = "";
		private CAResourceManager _resManager = CAResourceManager.Instance;

		/// <summary>
		/// Builds the dialog for the given ArcMap application; any failure is shown in a message
		/// box and the cursor is reset in both the catch and the finally block.
		/// </summary>
		public frmCAComparative(IApplication app)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			IMxDocument pMxDoc = null;
			// Set the mouse cursor to a wait cursor whilst the form is created

			IMouseCursor pCursor = new MouseCursorClass();
			try
			{
				pCursor.SetCursor(2);
 
				m_app = app;
				// Reference the map event handler
				
				pMxDoc = (IMxDocument)m_app.Document;
				m_mapEvent = (IActiveViewEvents_Event) pMxDoc.FocusMap;
				// Passes ArcMap's window handle so the dialog stays attached to the ArcMap window;
				// repeated in the VisibleChanged handler.
				ArcMaphWnd = SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);

				m_AppSettings = new CAApplicationSettings();
				m_AppSettings.LoadAppSettings();
			
				// Build the complete list bitmap
				m_completeBitmap = (Bitmap)_resManager.GetResource("CrimeAnalyst", "CompleteList");
				// The colour of the top-left pixel is treated as background and made transparent;
				// the same is done below for the add and remove button images.
				m_completeBitmap.MakeTransparent(m_completeBitmap.GetPixel(0,0));
			
				// Add the fields to the search panel
				AddField(true);
				AddField(false);
				AddField(false);
		
				// Set the sorting of the comboboxes
				cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
				
				// Set up the text etc for the dialog
				btnOK.Text = (String)_resManager.GetResource("CrimeAnalyst", "OK");
				btnApply.Text = (String)_resManager.GetResource("CrimeAnalyst", "Apply");
				btnCancel.Text = (String)_resManager.GetResource("CrimeAnalyst", "Cancel");

				this.Text = (String)_resManager.GetResource("CrimeAnalyst", "Comparative_FormName");

				this.Icon = (System.Drawing.Icon)_resManager.GetResource(c_resources, "FunctionIcon");
				picBranding.Image = _resManager.GetBranding();

				Bitmap bitAdd = (Bitmap)_resManager.GetResource(c_resources, "AddField");
				bitAdd.MakeTransparent(bitAdd.GetPixel(0,0));
				btnAddField.Image = bitAdd;

				Bitmap bitRemove = (Bitmap)_resManager.GetResource(c_resources, "RemoveField");
				bitRemove.MakeTransparent(bitRemove.GetPixel(0,0));
				btnRemoveField.Image = bitRemove;

				System.Windows.Forms.Form thisForm = this;
				CAUtility.SetToolTipAndCaptions(c_resources, ref thisForm, ref this.toolTip);

				// Fills the layer combo with feature layers of any geometry type; the same call
				// repopulates it when the map's contents change.
				CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryAny, false);
			
				AddSelectionMethods();

				// Set the size of the form, make the web browser invisible and set the button text
				this.Width = 470;
				this.axWebBrowser.Visible = false;
				btnShowHelp.Text = (String)_resManager.GetResource("CrimeAnalyst", "ShowHelp");

				// Runs before any layer is chosen, so OK and Apply start disabled.
				EnableApplyOK();

				SetUpEvents();
			}
			catch(Exception ex)
			{
				pCursor.SetCursor(0);
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				pMxDoc = null;
				pCursor.SetCursor(0);
				pCursor=null;
			}
		}

		// Override dispose to clean up component list.
		protected override void Dispose( bool disposing )
		{
			try
			{
   
				// Only managed components are disposed when disposing is true; the map event
				// reference is dropped in either case.
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				m_mapEvent = null;
				base.Dispose( disposing );
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAComparative));
			this.cboLayer = new System.Windows.Forms.ComboBox();
			this.lblLayer = new System.Windows.Forms.Label();
			this.grpFields = new System.Windows.Forms.GroupBox();
			this.pnlSearchCritera = new System.Windows.Forms.Panel();
			this.radContains = new System.Windows.Forms.RadioButton();
			this.radExact = new System.Windows.Forms.RadioButton();
			this.btnAddField = new System.Windows.Forms.Button();
			this.btnRemoveField = new System.Windows.Forms.Button();
			this.lblSearchValue = new System.Windows.Forms.Label();
			this.lblFields = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.cboSelMethod = new System.Windows.Forms.ComboBox();
			this.lblSelMethod = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.picBranding = new System.Windows.Forms.PictureBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			this.grpFields.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// cboLayer
			// 
			this.cboLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboLayer, "cboLayer");
			this.cboLayer.Name = "cboLayer";
			this.cboLayer.SelectedIndexChanged += new System.EventHandler(this.cboLayer_SelectedIndexChanged);
			// 
			// lblLayer
			// 
			resources.ApplyResources(this.lblLayer, "lblLayer");
			this.lblLayer.Name = "lblLayer";
			// 
			// grpFields
			// 
			this.grpFields.Controls.Add(this.pnlSearchCritera);
			this.grpFields.Controls.Add(this.radContains);
			this.grpFields.Controls.Add(this.radExact);
			this.grpFields.Controls.Add(this.btnAddField);
			this.grpFields.Controls.Add(this.btnRemoveField);
			this.grpFields.Controls.Add(this.lblSearchValue);
			this.grpFields.Controls.Add(this.lblFields);
			resources.ApplyResources(this.grpFields, "grpFields");
			this.grpFields.Name = "grpFields";
			this.grpFields.TabStop = false;
			// 
			// pnlSearchCritera
			// 
			resources.ApplyResources(this.pnlSearchCritera, "pnlSearchCritera");
			this.pnlSearchCritera.Name = "pnlSearchCritera";
			// 
			// radContains
			// 
			resources.ApplyResources(this.radContains, "radContains");
			this.radContains.Name = "radContains";
			// 
			// radExact
			// 
			this.radExact.Checked = true;
			resources.ApplyResources(this.radExact, "radExact");
			this.radExact.Name = "radExact";
			this.radExact.TabStop = true;
			// 
			// btnAddField
			// 
			resources.ApplyResources(this.btnAddField, "btnAddField");
			this.btnAddField.Name = "btnAddField";
			this.btnAddField.Click += new System.EventHandler(this.btnAddField_Click);
			// 
			// btnRemoveField
			// 
			resources.ApplyResources(this.btnRemoveField, "btnRemoveField");
			this.btnRemoveField.Name = "btnRemoveField";
			this.btnRemoveField.Click += new System.EventHandler(this.btnRemoveField_Click);
			// 
			// lblSearchValue
			// 
			resources.ApplyResources(this.lblSearchValue, "lblSearchValue");
			this.lblSearchValue.Name = "lblSearchValue";
			// 
			// lblFields
			// 
			resources.ApplyResources(this.lblFields, "lblFields");
			this.lblFields.Name = "lblFields";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnApply
			// 
			resources.ApplyResources(this.btnApply, "btnApply");
			this.btnApply.Name = "btnApply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// cboSelMethod
			// 
			this.cboSelMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboSelMethod, "cboSelMethod");
			this.cboSelMethod.Name = "cboSelMethod";
			// 
			// lblSelMethod
			// 
			resources.ApplyResources(this.lblSelMethod, "lblSelMethod");
			this.lblSelMethod.Name = "lblSelMethod";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.picBranding);
			this.panel1.Controls.Add(this.cboSelMethod);
			this.panel1.Controls.Add(this.btnApply);
			this.panel1.Controls.Add(this.grpFields);
			this.panel1.Controls.Add(this.lblLayer);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.cboLayer);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnShowHelp);
			this.panel1.Controls.Add(this.lblSelMethod);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// picBranding
			// 
			this.picBranding.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.picBranding, "picBranding");
			this.picBranding.Name = "picBranding";
			this.picBranding.TabStop = false;
			// 
			// splitter1
			// 
			resources.ApplyResources(this.splitter1, "splitter1");
			this.splitter1.Name = "splitter1";
			this.splitter1.TabStop = false;
			// 
			// toolTip
			// 
			this.toolTip.ShowAlways = true;
			// 
			// axWebBrowser
			// 
			resources.ApplyResources(this.axWebBrowser, "axWebBrowser");
			this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
			// 
			// frmCAComparative
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.axWebBrowser);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCAComparative";
			this.Load += new System.EventHandler(this.frmCAComparative_Load);
			this.VisibleChanged += new System.EventHandler(this.frmCAComparative_VisibleChanged);
			this.grpFields.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Collapses the help pane first so the saved size is restored, then hides the form instead
		/// of closing it.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(axWebBrowser.Visible)
				{
					btnShowHelp_Click(null, null);
				}
				this.Hide();
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		private void btnShowHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The toggle state is read from the button caption, so both captions must come
				// from the same resource strings used here.
				if(btnShowHelp.Text == (String)_resManager.GetResource("CrimeAnalyst", "ShowHelp"))
				{
					btnShowHelp.Text = (String)_resManager.GetResource("CrimeAnalyst", "HideHelp");
					this.axWebBrowser.Visible = true;
					// For example a width of 470 becomes 830 and the border turns sizable so the
					// help pane can be resized.
					this.Width += 360;
					this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
					this.ShowHelp(true);
				}
				else
				{
					btnShowHelp.Text = (String)_resManager.GetResource("CrimeAnalyst", "ShowHelp");
					this.axWebBrowser.Visible = false;
					// Restores the size saved in the Load handler instead of subtracting 360,
					// which also undoes any resizing done while help was open.
					this.Width = m_formSizeWidth;
					this.Height = m_formSizeHeight;
					this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
					this.ShowHelp(false);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// MakeSelection reports its own errors and non-numeric values in message boxes and
				// returns, so the dialog still hides after them.
				MakeSelection();

				// Hide the help panel after applying the criteria
				if(axWebBrowser.Visible)
				{
					btnShowHelp_Click(null, null);
				}
				this.Hide();
			}			
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same as OK but leaves the dialog open for further queries.
				MakeSelection();
			}			
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Cancels the close and hides instead, so the form and its rows survive for the next time
		/// it is shown.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			try
			{
				if(axWebBrowser.Visible)
				{
					btnShowHelp_Click(null, null);
				}
				this.Hide();
				e.Cancel = true;
				base.OnClosing (e);
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		
		/// <summary>
		/// Enables OK and Apply only when a layer is chosen and no enabled row has an empty search
		/// value; for example, if row two is enabled with an empty value, both buttons end
		/// disabled.
		/// </summary>
		private void EnableApplyOK()
		{
			try
			{
				// Disable the buttons
				btnApply.Enabled = false;
				btnOK.Enabled = false;

				// With no layer chosen the buttons stay disabled and the rows are not checked.
				if(cboLayer.Text != "")
				{
					// Enable the buttons
					btnOK.Enabled = true;
					btnApply.Enabled = true;
			
					// Loop through all controls until we find a search criteria
					foreach(Control limitControl in pnlSearchCritera.Controls)
					{
						if(limitControl is SearchCriteria)
						{
							SearchCriteria criteria = (SearchCriteria)limitControl;

							// If search enabled and no search value disable the buttons
							if(criteria.SearchEnabled & criteria.SearchValue == "")
							{
								btnOK.Enabled = false;
								btnApply.Enabled = false;
								break;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Points every row at the newly chosen layer and decides whether the contains (LIKE)
		/// option is offered for its workspace.
		/// </summary>
		private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			IFeatureLayer pFLayer = null;
			IDataset pDS = null;
			IWorkspace pWorkspace = null;
			ISQLSyntax pSQLSyntax = null;
			try
			{
				if(cboLayer.Text != "")
				{
					// Get IFeatureLayer
					pFLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
					ITableFields pFields = (ITableFields)pFLayer;			
				
					// Loop through and all Search Criteria controls to the new layer
					foreach(Control limitControl in pnlSearchCritera.Controls)
					{
						if(limitControl is SearchCriteria)
						{
							SearchCriteria criteria = (SearchCriteria)limitControl;
							// Each row receives the layer, so rows added later must be given it
							// separately, as btnAddField_Click does.
							criteria.Layer = pFLayer;
						}
					}

					// Get the workspace and determine if 'LIKE' is valid for that DB, if not write a message.
					pDS = (IDataset)pFLayer.FeatureClass;
					pWorkspace = pDS.Workspace;
					pSQLSyntax = (ISQLSyntax)pWorkspace;

					// GetSupportedPredicates returns the workspace's predicate support; values of
					// -1 or at least 1024 keep contains available, any other value forces exact
					// match.
					Int64 predicates = pSQLSyntax.GetSupportedPredicates();
					// unable to determine capabilities, or support Like
					if(predicates == -1 || predicates >= 1024)
					{
						radContains.Enabled = true;
					}
					else
					{
						// Does not support LIKE, need exact match
						radExact.Checked = true;
						radContains.Enabled = false;
					}
				}

				EnableApplyOK();
				// Tooltip shows the full layer name, which may be cut off in the combo.
				this.toolTip.SetToolTip(this.cboLayer, cboLayer.Text);
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				pFLayer = null;
				pDS = null;
				pWorkspace = null;
				pSQLSyntax = null;
			}
		}

		/// <summary>
		/// On show, re-attaches the form to the current ArcMap window and trims the rows back to
		/// three; on hide, hands focus back to ArcMap.
		/// </summary>
		private void frmCAComparative_VisibleChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(this.Visible)
				{
					// Reset handle if we've switched between different ArcMap's
					ArcMaphWnd = SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);
				
					// Remove all fields above 3
					for(int i = m_fieldCount; i > 3; i--)
						this.RemoveField();
				}
				else
				{
					SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);
					SetFocus(m_app.hWnd); 
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void frmCAComparative_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Captured after the constructor set the width to 470, so this is the collapsed
				// size that hiding help restores.
				this.m_formSizeHeight = this.Height;
				this.m_formSizeWidth = this.Width;

				// Set the default layer
				CAUtility.SetDefaultComboSelection(ref this.cboLayer, m_AppSettings.DefaultLayers);
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Adds a row below the last one and, when a layer is chosen, gives it that layer since it
		/// missed the last SelectedIndexChanged.
		/// </summary>
		private void btnAddField_Click(object sender, System.EventArgs e)
		{
			// Add new Search Criteria
			SearchCriteria newCriteria = AddField(false);

			// Update the criteria's layer
			if(newCriteria != null & cboLayer.Text != "")
			{
				newCriteria.Layer = CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app) ;
			}
			btnRemoveField.Enabled = true;
		}

		/// <summary>
		/// Keeps at least one row; the remove button is disabled once only one row is left and
		/// re-enabled by adding a row.
		/// </summary>
		private void btnRemoveField_Click(object sender, System.EventArgs e)
		{
			if(m_fieldCount > 1)
				RemoveField();

			if(m_fieldCount == 1)
				btnRemoveField.Enabled = false;
		}

		#region LIMITS BUILDER FUNCTIONS
		
		/// <summary>
		/// Creates a SearchCriteria row, places it 24 pixels below the last control in the panel
		/// (or at top 0 for the first), hooks its change events to EnableApplyOK and returns it, or
		/// null after showing an error.
		/// </summary>
		private SearchCriteria AddField(bool first)
		{
			try
			{
				SearchCriteria newCriteria;
				if(first) 
				{
					newCriteria = new SearchCriteria(true, m_AppSettings.FieldAlphaOrder, m_completeBitmap);
				}
				else 
					newCriteria = new SearchCriteria(false, m_AppSettings.FieldAlphaOrder, m_completeBitmap);

				//set the criteria's position in the panel
				if(pnlSearchCritera.Controls.Count == 0)
				{
					newCriteria.Top = 0;
					newCriteria.Left = 1;
				}
				else
				{
					// Positions from the last control's Top, so for example rows end at 0, 24 and
					// 48 when added to an unscrolled panel.
					newCriteria.Top = ((this.pnlSearchCritera.Controls[pnlSearchCritera.Controls.Count-1].Top))+24;
					newCriteria.Left = 1;
				}

				newCriteria.FieldSelectedIndexChanged +=  new EventHandler(searchCriteria_FieldSelectedIndexChanged);
				newCriteria.SearchValChanged += new EventHandler(searchCriteria_SearchValChanged);
			
				this.pnlSearchCritera.Controls.Add(newCriteria);
				pnlSearchCritera.ScrollControlIntoView(newCriteria);
				// Counted only after the row is in the panel, keeping m_fieldCount equal to the
				// control count.
				m_fieldCount++;

				return newCriteria;
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
		}
		
		/// <summary>
		/// Removes the last row: it unhooks both event handlers so EnableApplyOK is no longer
		/// called for it, then removes it and decrements the count.
		/// </summary>
		private void RemoveField()
		{
			try
			{
				SearchCriteria removeField = (SearchCriteria)pnlSearchCritera.Controls[m_fieldCount-1];
				removeField.FieldSelectedIndexChanged -=  new EventHandler(searchCriteria_FieldSelectedIndexChanged);
				removeField.SearchValChanged -= new EventHandler(searchCriteria_SearchValChanged);
				
				pnlSearchCritera.Controls.Remove(removeField);
				m_fieldCount--;
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		
		/// <summary>
		/// Builds a where clause from every enabled row, applies it through SelectRecords using the
		/// chosen selection method, refreshes the selection drawing and queues the selected count
		/// for the status bar.
		/// </summary>
		private void MakeSelection()
		{
			IFeatureLayer pFLayer = null;
			ITable pTable = null;
			ITableFields pFields = null;
			IDataset pDS = null;
			IWorkspace pWorkspace = null;
			ISQLSyntax pSQLSyntax = null;
			IActiveView pActiveView = null;
			IMxDocument pMxDoc = null;
			IFeatureSelection pFSel=null;
			IDisplayTable pDispTable = null;
			//Change Cursor
			IMouseCursor pCursor = new MouseCursorClass();
			
			string whereClause = "";
			try
			{
				pCursor.SetCursor(2);
				
				pMxDoc = (IMxDocument)m_app.Document;
				pActiveView = pMxDoc.ActiveView;
				
				pFLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
				pDispTable = (IDisplayTable)pFLayer;
				
				pFields = (ITableFields)pFLayer;
				pFSel=(IFeatureSelection)pFLayer;
				pTable=(ITable)pFLayer.FeatureClass;
				// Get the workspace and determine the special character for %
				pDS = (IDataset)pTable;
				pWorkspace = pDS.Workspace;
				pSQLSyntax = (ISQLSyntax)pWorkspace;

				// Create attribute query
				int fieldIndex;
				string prefix = "";
				string suffix = "";
				string specialChar = "";
				// Contains mode changes only string comparisons; numeric fields always use " = "
				// without wildcards.
				string equalSign = " = ";

				if(radContains.Checked)
				{
					// The many-match wildcard comes from the layer's workspace, so the LIKE
					// pattern follows that data source's SQL syntax.
					specialChar = pSQLSyntax.GetSpecialCharacter(esriSQLSpecialCharacters.esriSQL_WildcardManyMatch);
					equalSign = " LIKE ";
				}

				//Get the values from each of the search criteria controls
				foreach(Control limitControl in pnlSearchCritera.Controls)
				{
					if(limitControl is SearchCriteria)
					{
						SearchCriteria criteria = (SearchCriteria)limitControl;
					
						//Only check the criteria if the user wants to ie. enabled
						if(criteria.SearchEnabled)
						{
							//Determine operator
							if(!criteria.First)
							{
								if(criteria.SearchOperator ==  searchOperator.searchOperatorAnd)
								{
									whereClause += " AND ";
								}
								else if(criteria.SearchOperator == searchOperator.searchOperatorNand)
								{
									whereClause += " AND NOT ";
								}
								else
								{
									whereClause += " OR ";
								}
							}

							// The literal value "<Null>" becomes an IS NULL test for any field
							// type.
							if(criteria.SearchValue == "<Null>")
							{
								whereClause = whereClause + prefix + criteria.Field + suffix + " IS NULL";
							}
							else
							{
								fieldIndex = CAUtility.FindFieldByAlias(pFields, criteria.Field);

								if(pFields.get_Field(fieldIndex).Type == esriFieldType.esriFieldTypeString)
								{
									//IF TEXT FIELD THEN NEED QUOTES AROUND STATEMENT
									string sField = criteria.SearchValue;
									// Single quotes are doubled so a value such as O'Brien stays
									// inside the string literal.
									sField = sField.Replace("'","''");

									// For example, with contains checked and a wildcard of *, a
									// string field TYPE with value O'Brien followed by an And row
									// on numeric BEAT = 12 gives TYPE LIKE '*O''Brien*' AND BEAT =
									// 12.
									whereClause = whereClause + prefix + criteria.Field + suffix + equalSign + "'"+specialChar+sField +specialChar+"'";
								}
								else if(CAUtility.IsNumeric(criteria.SearchValue))
								{
									// Numeric fields.
									whereClause = whereClause + prefix + criteria.Field + suffix + " = " + criteria.SearchValue;
								}
								else
								{
									// Not valid, can't mix strings with numerics!
									MessageBox.Show((String)_resManager.GetResource(c_resources, "MustBeNumeric"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
									// Returns before any selection change; the finally block still
									// restores the cursor.
									criteria.Flash();
									return;
								}
							}
						}
					}
				}

				// Refreshes the selection draw phase before the change so the old selection is
				// redrawn, and again below for the new one.
				pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);

				// Select features based on new selection
				if(cboSelMethod.Text == (String)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAdd"))
					SelectRecords(ref pFSel, whereClause, ref pDispTable, "ADD");

				else if(cboSelMethod.Text == (String)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodNew"))
					SelectRecords(ref pFSel, whereClause, ref pDispTable, "NEW");

				else if(cboSelMethod.Text == (String)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAnd"))
					SelectRecords(ref pFSel, whereClause, ref pDispTable, "AND");
				
				else
					SelectRecords(ref pFSel, whereClause, ref pDispTable, "REMOVE");

				pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);

				// Passes the updated selection set to CAUtility.UpdateTable for this layer.
				CAUtility.UpdateTable(pFLayer as ILayer,null, pFSel.SelectionSet);
				
				//Update status bar with number of records selected
				m_msg = pFSel.SelectionSet.Count.ToString() + " " + (String)_resManager.GetResource(c_resources, "FeaturesSelected");

			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				pCursor.SetCursor(0);
				pCursor = null;
				pFLayer = null;
				pFields = null;
				pTable = null;
				pDS = null;
				pWorkspace = null;
				pSQLSyntax = null;
				pActiveView = null;
				pMxDoc = null;
				pFSel =null;
				pDispTable = null;
				
			}
		}
		
		/// <summary>
		/// Runs qString against the display table into an ID selection set in a new scratch
		/// workspace, then merges those IDs into featSel according to combine: ADD, REMOVE, NEW or
		/// AND; any other value clears the selection.
		/// </summary>
		private void SelectRecords(ref IFeatureSelection featSel, string qString, ref IDisplayTable dispTab, string combine)
		{
			IQueryFilter pQueryFilter = null;
			IWorkspace pWorkspace = null;
			IScratchWorkspaceFactory pScratchWS = null;

			try
			{
		
				pQueryFilter = new QueryFilterClass();
				pQueryFilter.WhereClause=qString;
				pScratchWS = new ESRI.ArcGIS.DataSourcesGDB.ScratchWorkspaceFactoryClass();
				pWorkspace = pScratchWS.CreateNewScratchWorkspace();
				
				ISelectionSet pSelectSet;
				try
				{
					// A where clause the data source rejects shows the QueryInvalid message and
					// leaves the current selection unchanged.
					pSelectSet= dispTab.SelectDisplayTable(pQueryFilter,esriSelectionType.esriSelectionTypeIDSet,esriSelectionOption.esriSelectionOptionNormal, pWorkspace);
				}
				catch(Exception )
				{
					MessageBox.Show((String)_resManager.GetResource(c_resources, "QueryInvalid"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
					return;
				}

				int tempPointer;
				if(combine=="ADD")
				{
					if(pSelectSet.Count>0)
					{
						// The matching IDs are copied into an IFeatureIDSet and then an int array,
						// because AddList takes a count and a reference to the first element.
						IEnumIDs pointEnum=pSelectSet.IDs;
						IFeatureIDSet addSet =new FeatureIDSetClass();
				
						tempPointer=pointEnum.Next();
						// IEnumIDs.Next returns -1 after the last ID, which ends the loop.
						while(tempPointer!=(-1))
						{
							addSet.Add(tempPointer);
							tempPointer=pointEnum.Next();
						}
						Array ary = (Array)addSet.Members;
						int[] gArray = new int[addSet.Count] ;
						ary.CopyTo(gArray, 0);
				
						featSel.SelectionSet.AddList(addSet.Count, ref gArray[0])  ;									
					}
					else
					{
						MessageBox.Show((String)_resManager.GetResource(c_resources, "NoMatchToAdd"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
					}
				}
				else if(combine=="REMOVE")
				{
					// Subtracts the matching IDs from the current selection; zero matches only
					// shows a message.
					if(pSelectSet.Count>0)
					{
						IEnumIDs pointEnum=pSelectSet.IDs;
						IFeatureIDSet remSet =new FeatureIDSetClass();
						tempPointer=pointEnum.Next();
						while(tempPointer!=(-1))
						{
							remSet.Add(tempPointer);
							tempPointer=pointEnum.Next();
						}
						Array ary = (Array)remSet.Members;
						int[] gArray = new int[remSet.Count] ;
						ary.CopyTo(gArray, 0);		
				
						featSel.SelectionSet.RemoveList(remSet.Count, ref gArray[0])  ;								
					}
					else
					{
						MessageBox.Show((String)_resManager.GetResource(c_resources, "NoMatchToRemove"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));	
					}
				}
				else if(combine=="NEW")
				{
					// Clears first, so a query with no matches leaves an empty selection as well
					// as the NoMatch message.
					featSel.Clear();

					if(pSelectSet.Count>0)
					{
						IEnumIDs pointEnum=pSelectSet.IDs;
						IFeatureIDSet newSet =new FeatureIDSetClass();
				
						tempPointer=pointEnum.Next();
						while(tempPointer!=(-1))
						{
							newSet.Add(tempPointer);
							tempPointer=pointEnum.Next();
						}
						Array ary = (Array)newSet.Members;
						int[] gArray = new int[newSet.Count] ;
						ary.CopyTo(gArray, 0);		
				
						featSel.SelectionSet.AddList(newSet.Count,ref gArray[0])  ;												
					}
					else
					{
						MessageBox.Show((String)_resManager.GetResource(c_resources, "NoMatch"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
					}
				}
				else if(combine=="AND")
				{
					if(pSelectSet.Count>0)
					{
						IEnumIDs pointEnum=pSelectSet.IDs;
						IFeatureIDSet newSet =new FeatureIDSetClass();
				
						tempPointer=pointEnum.Next();
						while(tempPointer!=(-1))
						{
							newSet.Add(tempPointer);
							tempPointer=pointEnum.Next();
						}
						Array ary = (Array)newSet.Members;
						int[] selArray = new int[newSet.Count] ;
						ary.CopyTo(selArray,0)  ;
						Array.Sort(selArray);
				
						IEnumIDs curSelPointEnum = featSel.SelectionSet.IDs  ;
						IFeatureIDSet finalSet = new FeatureIDSetClass();				
						tempPointer = curSelPointEnum.Next(); 
						while(tempPointer!=(-1))
						{
							// For example, query IDs {7, 3, 9} sort to {3, 7, 9}; with a current
							// selection of {1, 3, 9} the result is {3, 9}.
							if(Array.BinarySearch(selArray,tempPointer) >=0) 
								finalSet.Add(tempPointer);						
							tempPointer =curSelPointEnum.Next();
						}
				
						if(finalSet.Count>0)
						{
							Array ary2 = (Array)finalSet.Members;
							int[] finalArray = new int[finalSet.Count];
							ary2.CopyTo(finalArray, 0)  ;		
							// The selection is cleared and refilled from finalSet, so an empty
							// intersection or an empty query result leaves nothing selected.
							featSel.Clear() ;
							featSel.SelectionSet.AddList(finalSet.Count,ref finalArray[0])  ;												
						}
						else
						{
							featSel.Clear();
							MessageBox.Show((String)_resManager.GetResource(c_resources, "NoMatchCheckMethod"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
						}
					}
					else
					{
						featSel.Clear();
						MessageBox.Show((String)_resManager.GetResource(c_resources, "NoMatch"), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
					}
				}
				else
				{
					featSel.Clear();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				pQueryFilter = null;
				pWorkspace	= null;
				pScratchWS	= null;
			}
		}
		#endregion

		/// <summary>
		/// Fills the method combo in the order New, Add, Remove, And and selects index 0, so New is
		/// the default.
		/// </summary>
		private void AddSelectionMethods()
		{
			try
			{
				cboSelMethod.Items.Clear();
				cboSelMethod.Items.AddRange(new object[] {(string)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodNew"),
															 (string)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAdd"),
															 (string)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodRem"),
															 (string)_resManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAnd")});
				cboSelMethod.SelectedIndex = 0;
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		
		/// <summary>
		/// Loads the panel help page into the embedded browser when shown, and navigates to an
		/// empty address when hidden.
		/// </summary>
		private void ShowHelp(bool show)
		{
			object obj = null;
			if(show)
				axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref obj, ref obj, ref obj, ref obj);
			else
				axWebBrowser.Navigate("",  ref obj, ref obj, ref obj, ref obj);
		}

		#region ActiveView contents changed and Ondrawevents
		/// <summary>
		/// Rebuilds the layer list after a layer is added or deleted while keeping the user's layer
		/// and each row's field choice when that layer still exists.
		/// </summary>
		private void OnTOCAddDelete(object item)
		{
			try
			{
				string currentLayer = cboLayer.Text;
				ArrayList currentSearchPrevField = new ArrayList();
				
				foreach(Control limitControl in pnlSearchCritera.Controls)
				{
					if(limitControl is SearchCriteria)
					{
						object[] arr = new object[2];
						SearchCriteria criteria = (SearchCriteria)limitControl;
						arr[0] = criteria;
						arr[1] = criteria.Field;
						currentSearchPrevField.Add(arr);
					}
				}
							
				// Repopulating can drop the current selection, which is why the layer name and
				// fields were saved first.
				CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryAny, false);
			
				for(int i = 0; i<= (cboLayer.Items.Count-1) ;i++)
				{
					if(cboLayer.Items[i].ToString() == currentLayer)
					{
						// Setting SelectedIndex can raise cboLayer_SelectedIndexChanged, which
						// reassigns the layer on every row, so the saved fields are written back
						// after it.
						cboLayer.SelectedIndex = i;
						for(int j = 0; j <= currentSearchPrevField.Count-1; j++)
						{
							object[] arr = (object[])currentSearchPrevField[j];
							SearchCriteria criteria = (SearchCriteria)arr[0];
							criteria.Field = (string)arr[1];
						}
						break;
					}
				}
				
				EnableApplyOK();
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Writes the pending count to the first status bar pane at the foreground draw phase and
		/// clears it, so each message is shown once.
		/// </summary>
		private void OnAfterDraw(ESRI.ArcGIS.Display.IDisplay display, esriViewDrawPhase drawPhase)
		{
			if(drawPhase == esriViewDrawPhase.esriViewForeground)
			{
				if(m_msg.Length > 0)
				{
					m_app.StatusBar.set_Message(0,m_msg); 
					m_msg = "";
				}
			}
		}

		/// <summary>
		/// Same restore steps as OnTOCAddDelete, for a contents-changed event that carries no item.
		/// </summary>
		private void OnContentsChanged()
		{
			try
			{
				string currentLayer = cboLayer.Text;
				ArrayList currentSearchPrevField = new ArrayList();
				
				foreach(Control limitControl in pnlSearchCritera.Controls)
				{
					if(limitControl is SearchCriteria)
					{
						object[] arr = new object[2];
						SearchCriteria criteria = (SearchCriteria)limitControl;
						arr[0] = criteria;
						arr[1] = criteria.Field;
						currentSearchPrevField.Add(arr);
					}
				}
							
				CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryAny, false);
			
				for(int i = 0; i<= (cboLayer.Items.Count-1) ;i++)
				{
					if(cboLayer.Items[i].ToString() == currentLayer)
					{
						cboLayer.SelectedIndex = i;
						for(int j = 0; j <= currentSearchPrevField.Count-1; j++)
						{
							object[] arr = (object[])currentSearchPrevField[j];
							SearchCriteria criteria = (SearchCriteria)arr[0];
							criteria.Field = (string)arr[1];
						}
						break;
					}
				}
				
				EnableApplyOK();
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +  _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (String)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		#endregion

		/// <summary>
		/// A row's field change can complete or break the query, so the buttons are re-evaluated.
		/// </summary>
		private void searchCriteria_FieldSelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableApplyOK();
		}

		private void searchCriteria_SearchValChanged(object sender, EventArgs e)
		{
			EnableApplyOK();
		}

		/// <summary>
		/// When the message is 0x0100 and the key is Tab, the form's own forward tab processing
		/// handles it; every other message goes to the base handler.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			Keys keyCode = (Keys)(int)m.WParam & Keys.KeyCode;
			if(m.Msg == 0x0100 && keyCode == Keys.Tab)
				return this.ProcessTabKey(true);
			return base.ProcessKeyPreview (ref m);
		}	
	}
}
