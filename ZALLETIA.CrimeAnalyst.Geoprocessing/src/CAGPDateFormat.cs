/*
 * Lets a geoprocessing parameter holding a GP boolean be edited through two radio buttons: true
 * selects radSingleDate and false selects radStartEnd. The host calls Initialize to bind the
 * editor and parameter name and to set the radio from the stored value. After that, each radio
 * change writes the boolean back through the editor and applies it. Uninitialize drops the editor
 * and value references. The size and font handlers put back the height and font captured at
 * construction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZALLETIA.CrimeAnalyst.Core;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	[ClassInterface(ClassInterfaceType.None), Guid("01639219-7732-4de5-A2D9-0AE63C198F6F"), ProgId("CrimeAnalyst.CAGPDateFormat")]
	public partial class CAGPDateFormat : UserControl, IMdElementCtrl
	{
		#region private variables
		/// <summary>
		/// Resource section name passed to SetToolTipAndCaptions to fill in this control's texts.
		/// </summary>
		private const string c_resources = "DataClock";
		private IMdElementEditor m_editor;
		private IGPBoolean m_boolval;
		private string m_paramName;
		/// <summary>
		/// Set while a handler reassigns Font or Height, so the change event raised by that
		/// reassignment is skipped instead of being handled again.
		/// </summary>
		private bool restoringControlParameters_ = false;
		private Font thisFont_;
		private int thisHeight_;
		private CAResourceManager _resourceManager = CAResourceManager.Instance;
		#endregion

		#region Constructor
		public CAGPDateFormat()
		{
			InitializeComponent();
			UserControl thisControl = this;
			CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);

			// Captured after InitializeComponent and SetToolTipAndCaptions, so these are the
			// values the handlers restore.
			thisFont_ = this.Font;
			thisHeight_ = this.Height;

			this.SizeChanged += new System.EventHandler(this.CAGPDateFormat_SizeChanged);
		}

		#endregion
		#region private event handlers
		private void CAGPDateFormat_FontChanged(Object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				restoringControlParameters_ = true;
				// Puts back the constructor's font; the flag keeps the FontChanged raised by this
				// assignment from re-entering.
				this.Font = thisFont_;
				restoringControlParameters_ = false;
			}
		}
		private void CAGPDateFormat_SizeChanged(Object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				// Only a height of zero or less is put back to the captured height; any positive
				// resize is left as it is.
				if (this.Height <= 0)
				{
					restoringControlParameters_ = true;
					this.Height = thisHeight_;
					restoringControlParameters_ = false;
				}
			}
		}
		#endregion
		#region IMdElementCtrl Members

		public void Initialize(IMdElementEditor editor, string propname, string dependencies)
		{
			IGPUtilities gpUtilities = new GPUtilitiesClass();
			try
			{
				// Editor and name are stored before a radio is set, because changing a radio
				// raises rad_CheckedChanged, which uses them.
				m_editor = editor;
				m_paramName = propname;
				// The cast throws if the parameter does not hold a GP boolean, and that exception
				// ends up in the message box below.
				m_boolval = (IGPBoolean)gpUtilities.UnpackGPValue(editor.GetValue(propname));
				if (m_boolval.Value == true)
				{
					radSingleDate.Checked = true;
				}
				else
				{
					radStartEnd.Checked = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
					+ " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		public void Uninitialize()
		{
			m_editor = null;
			m_boolval = null;
		}
		#endregion
		#region private event handlers

		private void rad_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// Reads radSingleDate rather than sender, so the stored value follows that radio's
				// state whichever button raised the event.
				if (radSingleDate.Checked == true)
				{
					m_boolval.Value = true;
				}
				else
				{
					m_boolval.Value = false;
				}
				m_editor.SetValue(m_paramName, (IGPValue) m_boolval);
				m_editor.ApplyChanges();
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
					+ " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
					_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		#endregion
	}
}
