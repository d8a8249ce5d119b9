using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geodatabase;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ESRI.ArcGIS.DataSourcesFile;

using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	/// <summary>
	/// The CAGPRasterBrowser class was build to handle browsing to and setting a Raster output. It is used by the Raster Surface Tool alogside
	/// the CAGPInputFeatureClassSelector and the CAGPStandardParameterGrid.
	/// </summary>
	[Guid("21BFA424-58E9-4428-8F96-717CAEE78675")]
	[ProgId("CrimeAnalyst.CAGPRasterBrowser")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CAGPRasterBrowser : System.Windows.Forms.UserControl, ESRI.ArcGIS.GeoprocessingUI.IMdElementCtrl
	{
		/// <summary>
		/// These fields are passed by ref or out to the browse dialog and persist between clicks,
		/// so it reopens with the last choice.
		/// </summary>
		private bool m_replacingObject;
		String m_outputFileName = "";
		/// <summary>
		/// This initializer calls the resource manager during construction.
		/// </summary>
		String m_outputGridName = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Hotspot_DefaultName");
		String m_outputFormat = "GRID";

		private const string c_resources = "Geoprocessing";

		private IMdElementEditor _editor;
		private IGPValue _value;
		private string _paramName;

		private bool restoringControlParameters_;
		private Font thisFont_;
		private int thisHeight_;

		private IContainer components;
		private System.Windows.Forms.Button btnSaveAs;
		private System.Windows.Forms.TextBox txtSaveAs;

		private CAResourceManager _resourceManager = CAResourceManager.Instance;

		public CAGPRasterBrowser()
		{
			InitializeComponent();

			Bitmap openFile = (Bitmap)_resourceManager.GetResource("CrimeAnalyst", "OpenFolder");
			openFile.MakeTransparent(openFile.GetPixel(1, 1));
			this.btnSaveAs.Image = (Image)openFile;

			// A placeholder that Initialize replaces with the editor's value.
			_value = new DERasterDatasetClass();

			// We need to add the resize events.
			thisFont_ = this.Font;
			// Only the height is restored. The width is left free.
			thisHeight_ = this.Height;
			this.SizeChanged += new EventHandler(CAGPRasterBrowser_SizeChanged);
			this.FontChanged += new EventHandler(CAGPRasterBrowser_FontChanged);
		}

		/// <summary>
		/// Custom destructor used to release the reference to the editor and the value
		/// </summary>
		~CAGPRasterBrowser()
		{
			// The finalizer only drops the references; it releases nothing.
			_editor = null;
			_value = null;
		}

		private void CAGPRasterBrowser_FontChanged(object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				restoringControlParameters_ = true;
				this.Font = this.thisFont_;
				restoringControlParameters_ = false;
			}
		}

		private void CAGPRasterBrowser_SizeChanged(object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				//If the user attempts to resize the height of the control then reset to the original value
				if (this.Height <= 0)
				{
					restoringControlParameters_ = true;
					this.Height = thisHeight_;
					restoringControlParameters_ = false;
				}
			}
		}

		private void btnSaveAs_Click(object sender, System.EventArgs e)
		{
			try
			{
        string gridName;
        // An empty box offers the default name. Otherwise the last name chosen in the dialog is
        // offered.
        if (String.IsNullOrEmpty(txtSaveAs.Text))
          gridName = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_DefaultName");
        else
          gridName = m_outputGridName;

				string savedFile = CAUtility.BrowseToSaveGRID(this.Handle.ToInt32(), 
																												gridName,
																												ref m_outputFileName,
																												ref m_outputGridName,
																												out m_replacingObject,
																												out m_outputFormat);

				//If the user cancels the browse function or closes the dialog with the 'x'
				//do not alter the text or the save as value
				if (!String.IsNullOrEmpty(savedFile))
				{
					// ApplyChanges comes from txtSaveAs_TextChanged, raised by setting Text on the
					// next line.
					_value.SetAsText(savedFile);
					this.txtSaveAs.Text = savedFile;
					_editor.SetValue(_paramName, _value);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		private void txtSaveAs_TextChanged(object sender, System.EventArgs e)
		{
			// Every edit, including each keystroke, is written to the parameter and applied.
			_value.SetAsText(txtSaveAs.Text);
			_editor.SetValue(_paramName, _value);
			_editor.ApplyChanges();
		}

		#region IMdElementCtrl Members

		/// <summary>
		/// Initialises the control.
		/// </summary>
		/// <param name="editor"></param>
		/// <param name="propname"></param>
		/// <param name="dependencies"></param>
		public void Initialize(IMdElementEditor editor, string propname, string dependencies)
		{
			IGPUtilities gpUtils = null;

			try
			{
				_editor = editor;
				_paramName = propname;

				gpUtils = new GPUtilitiesClass();

				//Given the IMdEditorElement instance get the current value (Geodatabase.IGPValue)
				//and call GPUtilities.UnpackGPValue
				_value = gpUtils.UnpackGPValue(editor.GetValue(propname));

				//Check that the value is not null and is not empty
				if ((_value == null) || (_value.IsEmpty()))
				{
					//if it is empty then create an empty raster dataset
					//There's no need for an output schema to be created as this is done within the Raster Surface tool itself...
					_value = new DERasterDatasetClass();
					// An empty raster dataset is stored so the parameter holds a raster value even
					// before a location is chosen.
					_editor.SetValue(propname, _value);
				}
				else
				{
					//Else the value aint blank so set the textboxes to the output location
					this.txtSaveAs.Text = _value.GetAsText();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				gpUtils = null;
			}
		}

		/// <summary>
		/// The control is not destroyed until the design view is rebuilt.
		/// </summary>
		public void Uninitialize()
		{
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPRasterBrowser));
			this.btnSaveAs = new System.Windows.Forms.Button();
			this.txtSaveAs = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnSaveAs
			// 
			resources.ApplyResources(this.btnSaveAs, "btnSaveAs");
			this.btnSaveAs.Name = "btnSaveAs";
			this.btnSaveAs.UseVisualStyleBackColor = false;
			this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
			// 
			// txtSaveAs
			// 
			resources.ApplyResources(this.txtSaveAs, "txtSaveAs");
			this.txtSaveAs.Name = "txtSaveAs";
			this.txtSaveAs.TextChanged += new System.EventHandler(this.txtSaveAs_TextChanged);
			// 
			// CAGPRasterBrowser
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnSaveAs);
			this.Controls.Add(this.txtSaveAs);
			this.Name = "CAGPRasterBrowser";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
