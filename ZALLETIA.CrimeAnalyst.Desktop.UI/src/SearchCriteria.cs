/*
 * A Windows Forms control for one row of a search: an operator box, a field box listing the
 * layer's searchable fields, and an editable value box filled with distinct values from the chosen
 * field. Setting Layer calls AddFields, which fills the field box and selects its first entry.
 * When that changes the selected index, cboField_SelectedIndexChanged runs, enables or disables
 * the row and loads a sample of values through GetUniqueValues. The complete button loads the
 * values again with no sample limit. The host hears about changes through three events, and Flash
 * blinks the value box with the timer and m_flashCounter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	/// <summary>
	/// A single row of search criteria: operator, field and search value.
	/// </summary>
	public class SearchCriteria : System.Windows.Forms.UserControl
	{		
		#region class members
		// Member variables
		private const int c_maxSample = 10;
		/// <summary>
		/// Resource section used for the operator labels, the "NoSearch" entry and the captions and
		/// tool tips of this control.
		/// </summary>
		private const string c_resources = "Comparative";
		
		/// <summary>
		/// Cast to both IFeatureLayer and ITableFields in AddFields and GetUniqueValues, so any
		/// layer set here must support both interfaces.
		/// </summary>
		private ILayer m_selectedFeatureLayer;
		private IApplication m_app;		
		/// <summary>
		/// Set once by the constructor; it decides whether the operator box is shown and whether a
		/// "NoSearch" entry is offered.
		/// </summary>
		private bool m_first;
		/// <summary>
		/// Counts timer ticks during a flash; timer_Tick sets it back to zero when the flash ends.
		/// </summary>
		private int m_flashCounter;
		/// <summary>
		/// Localized operator labels, loaded only for rows after the first. On the first row they
		/// stay null, so SearchOperator falls through to And.
		/// </summary>
		private string m_and;
		private string m_or;
		private string m_nand;

		#endregion
				
		#region eventHandlers

	/// <summary>
	/// Field changed event
	/// </summary>
	public event EventHandler FieldChanged;

	/// <summary>
	/// Index changed event
	/// </summary>
	public event EventHandler FieldSelectedIndexChanged;

	/// <summary>
	/// Search val changed event
	/// </summary>
	public event EventHandler SearchValChanged;

		#endregion
		private System.Windows.Forms.Button btnComplete;
		private System.Windows.Forms.ComboBox cboSearchVal;
		private System.Windows.Forms.ComboBox cboField;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.ComboBox cboOperator;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Shared resource manager instance used for every label and error text here.
		/// </summary>
		private CAResourceManager _resManager = CAResourceManager.Instance;

		public SearchCriteria(bool first, bool fieldListSorted, Bitmap completeBitmap)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			try
			{
				// Check if the first row
				if (first == true)
				{
					// The first row has no previous condition to join to, so it has no operator.
					cboOperator.Visible = false;
					m_first = true;
				}
				else
				{
					// Add the operator
					m_first = false;
					m_and = (string)_resManager.GetResource(c_resources,"And");
					m_or = (string)_resManager.GetResource(c_resources,"Or");
					m_nand = (string)_resManager.GetResource(c_resources,"Nand");
					// Clears the three items InitializeComponent added from the form resources, so
					// the box holds only the labels that SearchOperator compares against.
					cboOperator.Items.Clear();

					cboOperator.Items.Add(m_and);					
					cboOperator.Items.Add(m_or);
					cboOperator.Items.Add(m_nand);
					// A new row defaults to And.
					cboOperator.SelectedIndex = 0;
				}

				// Overrides the Sorted = true set by InitializeComponent.
				cboField.Sorted = fieldListSorted;
				
				btnComplete.Image = completeBitmap;				
				
				UserControl user = this;
				// The helper takes the control by ref, and "this" can't be passed by ref, so it
				// goes through a local.
				CAUtility.SetToolTipAndCaptions(c_resources,ref user,ref toolTip);
			}
			catch(Exception ex)
			{
				// Errors are shown rather than thrown, so the control is still built even when
				// setup fails part way.
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
								(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			// The layer and application references are dropped whether or not disposing is true.
			m_selectedFeatureLayer = null;
			m_app = null;			
			
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchCriteria));
			this.btnComplete = new System.Windows.Forms.Button();
			this.cboSearchVal = new System.Windows.Forms.ComboBox();
			this.cboField = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.cboOperator = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btnComplete
			// 
			resources.ApplyResources(this.btnComplete, "btnComplete");
			this.btnComplete.Name = "btnComplete";
			this.btnComplete.Click += new System.EventHandler(this.btnComplete_Click);
			// 
			// cboSearchVal
			// 
			resources.ApplyResources(this.cboSearchVal, "cboSearchVal");
			this.cboSearchVal.Name = "cboSearchVal";
			this.cboSearchVal.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cboSearchVal_KeyUp);
			this.cboSearchVal.TextChanged += new System.EventHandler(this.cboSearchVal_TextChanged);
			// 
			// cboField
			// 
			this.cboField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboField.DropDownWidth = 200;
			resources.ApplyResources(this.cboField, "cboField");
			this.cboField.Name = "cboField";
			this.cboField.Sorted = true;
			this.cboField.SelectedIndexChanged += new System.EventHandler(this.cboField_SelectedIndexChanged);
			// 
			// toolTip
			// 
			this.toolTip.ShowAlways = true;
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// cboOperator
			// 
			this.cboOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboOperator, "cboOperator");
			this.cboOperator.Items.AddRange(new object[] {
															 resources.GetString("cboOperator.Items"),
															 resources.GetString("cboOperator.Items1"),
															 resources.GetString("cboOperator.Items2")});
			this.cboOperator.Name = "cboOperator";
			// 
			// SearchCriteria
			// 
			this.Controls.Add(this.cboOperator);
			this.Controls.Add(this.btnComplete);
			this.Controls.Add(this.cboSearchVal);
			this.Controls.Add(this.cboField);
			this.Name = "SearchCriteria";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		#region public members
		/// <summary>
		/// Write-only. Each assignment rebuilds the field list for the new layer.
		/// </summary>
		public ILayer Layer 
		{			
			set 
			{
				try
				{					
					m_selectedFeatureLayer = value;
					AddFields();
				}
				catch(Exception ex)
				{
					MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
						(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				}
			} 
		}
		
		public IApplication Application
		{			
			set {m_app = value;}
		}
		

		#endregion
		#region Control Accessors
	
		/// <summary>
		/// Get/set the selected field.
		/// </summary>
		public string Field 
		{
			get { return cboField.Text;}
			set 
			{
				// Skips the assignment and the event when the text is unchanged, so FieldChanged
				// fires only on a real change.
				if (cboField.Text != value)
				{
					cboField.Text = value;
					if (FieldChanged != null)
						FieldChanged(this,new System.EventArgs());
				}
			}
		}
		
		/// <summary>
		/// Get/set search text.
		/// </summary>
		public string SearchValue 
		{
			get { return cboSearchVal.Text;}
			set 
			{
				if (cboSearchVal.Text != value)
				{
					cboSearchVal.Text = value;
					if (SearchValChanged != null)
						SearchValChanged(this,new System.EventArgs());
				}
			}
		}
		/// <summary>
		/// Get a bool to show if the search is enabled.
		/// </summary>
		public bool SearchEnabled 
		{
			get {return cboSearchVal.Enabled;}
		}
		
		/// <summary>
		/// Get a bool to say if this is the first row.
		/// </summary>
		public bool First
		{
			get {return m_first;}
		}
		
		/// <summary>
		/// Get the search operator.
		/// </summary>
		public searchOperator SearchOperator
		{
			get 
			{
				// Maps the shown label back to the enum by text comparison. Any text other than
				// the Or and Nand labels, including an empty box, gives And.
				if (cboOperator.Text == m_or)
					return searchOperator.searchOperatorOr;
				else if (cboOperator.Text == m_nand)
					return searchOperator.searchOperatorNand;
				else
					return searchOperator.searchOperatorAnd;
			}			 
		}
		#endregion

		/// <summary>
		/// Method to cause combobox to flash to draw attention to the user.
		/// </summary>
		public void Flash()
		{			
			// Only starts the timer; timer_Tick does the blinking. A second call during a flash
			// continues with the current counter.
			timer.Enabled = true;					
		}

		private void btnComplete_Click(object sender, EventArgs e)
		{
			try
			{
				GetUniqueValues(false);
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
			}
		}

		private void cboField_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{	
				// An empty field or the "NoSearch" entry turns the row off. Both branches raise
				// FieldSelectedIndexChanged, so the host is told either way.
				if ((cboField.Text == "") || 
					(cboField.Text == (string)_resManager.GetResource(c_resources,"NoSearch")))						
				{
					cboSearchVal.Enabled = false;
					btnComplete.Enabled = false;
					cboOperator.Enabled = false;

					if (FieldSelectedIndexChanged != null)
						FieldSelectedIndexChanged(this, new System.EventArgs());
				}
				else
				{					
					cboSearchVal.Enabled = true;
					btnComplete.Enabled = true;
					cboOperator.Enabled = true;
					// Selecting a field loads at most c_maxSample values. The button loads the
					// full list.
					GetUniqueValues(true);

					if (FieldSelectedIndexChanged != null)
						FieldSelectedIndexChanged(this, new System.EventArgs());
				}
				toolTip.SetToolTip(cboField, cboField.Text);		
			}
			catch(Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
								(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}			
		}


		private void cboSearchVal_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Fires on every text change, including the clearing done in GetUniqueValues.
				if (SearchValChanged != null)
					SearchValChanged(this, new System.EventArgs());

				toolTip.SetToolTip(cboSearchVal, cboSearchVal.Text);	
			}
			catch(Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
								(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}		
		}
	

		private void cboSearchVal_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				// Also fires on key release, so one keystroke can raise SearchValChanged twice:
				// once from TextChanged and once here.
				if (SearchValChanged != null)
					SearchValChanged(this, new System.EventArgs());

			}
			catch(Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}		
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
				// With c_maxSample at 10, ticks one to ten switch the colour red, white, red and
				// so on, ending on white. Tick eleven restores the window colour, stops the timer
				// and resets the counter.
				if (m_flashCounter >= c_maxSample)
				{
					cboSearchVal.BackColor = System.Drawing.Color.FromKnownColor(KnownColor.Window);
					timer.Enabled = false;
					m_flashCounter = 0;
				}
				else
				{
					// Toggles based on the current colour, so the blink starts with red from the
					// normal background.
					if (!cboSearchVal.BackColor.Equals(System.Drawing.Color.Red))
						cboSearchVal.BackColor = System.Drawing.Color.Red;
					else
						cboSearchVal.BackColor = System.Drawing.Color.FromKnownColor(KnownColor.Window);

					m_flashCounter += 1;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}
		}

		/// <summary>
		/// Fills the value box with distinct values of the chosen field. sampleonly limits the
		/// count to c_maxSample.
		/// </summary>
		private void GetUniqueValues(bool sampleonly)
		{
			IFeatureLayer pFLayer = null;
			ITable pTable = null;
			ITableFields pTableFields = null;			
			ArrayList arrUniqueVals = new ArrayList();

			try
			{
				// Check for selected layer and field
				if (m_selectedFeatureLayer != null & (cboField.Text != "" & 
					(cboField.Text != (string)_resManager.GetResource(c_resources,"NoSearch"))))				
				{
					// The same layer object is viewed as a feature layer, for its feature class,
					// and as table fields, for the field lookup.
					pFLayer = (IFeatureLayer)m_selectedFeatureLayer;					
					pTableFields = (ITableFields)pFLayer;

					IGeoFeatureLayer pGFL;
					if(pFLayer is IGeoFeatureLayer)
					{
						//Determine if the current layer is an IGeoFeatureLayer and use its DisplayFeatureClass (inclusive of definition query) 
						//Otherwise FeatureClass is used
						pGFL = (IGeoFeatureLayer)pFLayer;
						// DisplayFeatureClass includes the layer's definition query, so values
						// from filtered-out features are not offered.
						pTable = (ITable)pGFL.DisplayFeatureClass;
					}
					else
						pTable = (ITable)pFLayer.FeatureClass;										
					
					// Find the field
					int lFieldNo = CAUtility.FindFieldByAlias(pTableFields,cboField.Text);					
					// ParentForm is passed to the data utility, and it is null when the control is
					// not yet on a form.
					Form parentFrm = this.ParentForm;
					if (sampleonly)
						arrUniqueVals = CADataUtility.GetUniqueValues(c_maxSample,true,ref pTable,lFieldNo,ref parentFrm);
					else
						arrUniqueVals = CADataUtility.GetUniqueValues(0,true,ref pTable,lFieldNo,ref parentFrm);
																				
					// Clearing the text raises TextChanged, and so SearchValChanged, before the
					// new list is added.
					cboSearchVal.Text = "";
					cboSearchVal.Items.Clear();
					cboSearchVal.Items.AddRange(arrUniqueVals.ToArray());
					// Sizes the drop-down to the new items.
					CAUtility.SetDropDownSize(ref cboSearchVal);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
								(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}
			finally
			{
				// Drops the local references to the ArcGIS objects once the lookup is done.
				pFLayer = null;					
				pTableFields = null;					
				pTable = null;										
			}
		}

		private void AddFields()
		{
			IFeatureLayer pFLayer = null;		
			ITableFields pTableFields = null;			
			
			try
			{
				// Check for selected layer
				if (m_selectedFeatureLayer != null)					
				{
					pFLayer = (IFeatureLayer)m_selectedFeatureLayer;					
					pTableFields = (ITableFields)pFLayer;
					

					// The list is rebuilt from scratch, so setting Layer again replaces all
					// fields.
					cboField.Items.Clear();
					// On later rows "NoSearch" comes first, so selecting index 0 leaves a new row
					// switched off. On the first row, index 0 is a real field and its sample
					// values load at once.
					if (!m_first)
						cboField.Items.Add((string)_resManager.GetResource(c_resources,"NoSearch"));

					// Geometry, blob, raster and XML fields are left out, since their values can't
					// be listed as text.
					for (int lCount = 0;lCount <= pTableFields.FieldCount - 1; lCount++)
					{
						// Create the list of fields, leaving out fields that cannot be searched
						if ((pTableFields.get_Field(lCount).Type != esriFieldType.esriFieldTypeGeometry) 
							& (pTableFields.get_Field(lCount).Type != esriFieldType.esriFieldTypeBlob) 
							& (pTableFields.get_Field(lCount).Type != esriFieldType.esriFieldTypeRaster)
							& (pTableFields.get_Field(lCount).Type != esriFieldType.esriFieldTypeXML))
						{
							cboField.Items.Add(pTableFields.get_Field(lCount).Name);
						}
					}
					CAUtility.SetDropDownSize(ref cboField);
					// A layer with no listable fields leaves nothing selected and the row controls
					// unchanged.
					if (cboField.Items.Count > 0)
						cboField.SelectedIndex = 0;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
								(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
			}
			finally
			{
				pFLayer = null;			
				pTableFields = null;			
			}
		}
	}
}
