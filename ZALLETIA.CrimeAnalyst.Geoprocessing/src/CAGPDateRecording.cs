/*
 * Lets a geoprocessing parameter holding a GP boolean be edited through two radio buttons: true
 * selects radSingleEvent and false selects radSepDateTime. Initialize stores the editor and
 * parameter name, unpacks the current value and checks the matching radio. Each later radio change
 * updates that same boolean object, hands it back with SetValue and commits it with ApplyChanges.
 * Uninitialize clears the editor and value. Size and font handlers restore the height and font
 * taken in the constructor, and a flag stops them from reacting to their own changes.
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
	[ClassInterface(ClassInterfaceType.None), Guid("BE5E7707-90C2-4e91-B412-C4FF9DBD5FCD"), ProgId("CrimeAnalyst.CAGPDateRecording")]
	public partial class CAGPDateRecording : UserControl, IMdElementCtrl
	{
		#region private variables
		/// <summary>
		/// Resource section used by SetToolTipAndCaptions for captions and tooltips.
		/// </summary>
		private const string c_resources = "DataClock";
		private IMdElementEditor m_editor;
        private IGPBoolean m_boolval;
        private string m_paramName;
		/// <summary>
		/// Guards the restore handlers: while true, the change event raised by their own Font or
		/// Height assignment is ignored.
		/// </summary>
		private bool restoringControlParameters_ = false;
		private Font thisFont_;
		private int thisHeight_;
		private CAResourceManager _resourceManager = CAResourceManager.Instance;
		#endregion

		#region Constructor
		public CAGPDateRecording()
		{
			InitializeComponent();
			UserControl thisControl = this;
			CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);

			// Taken after captions are applied, so the restore handlers return to the post-setup
			// font and height.
			thisFont_ = this.Font;
			thisHeight_ = this.Height;

			this.SizeChanged += new System.EventHandler(this.CAGPDateRecording_SizeChanged);
		}

		#endregion
		#region private event handlers
		private void CAGPDateRecording_FontChanged(Object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				restoringControlParameters_ = true;
				this.Font = thisFont_;
				restoringControlParameters_ = false;
			}
		}
		private void CAGPDateRecording_SizeChanged(Object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				// Only a collapsed height of zero or less is restored; every positive height is
				// kept.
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
			// The as cast gives null if the object lacks IGPUtilities3; the call below then fails
			// inside the try and is reported like any other error.
			IGPUtilities3 caGPUtilities = new GPUtilities() as IGPUtilities3;
			try
			{
				// Assigned before a radio is checked, because that change raises
				// rad_CheckedChanged, which writes through m_editor and m_boolval.
				m_editor = editor;
				m_paramName = propname;
                m_boolval = (IGPBoolean)caGPUtilities.UnpackGPValue(editor.GetValue(propname));
				if (m_boolval.Value == true)
				{
					radSingleEvent.Checked = true;
				}
				else
				{
					radSepDateTime.Checked = true;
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
				// The value is decided by radSingleEvent alone, so the result is the same
				// whichever radio raised the event.
				if (radSingleEvent.Checked == true)
				{
                    m_boolval.Value = true;
				}
				else
				{
                    m_boolval.Value = false;
				}
                // Edits the object unpacked in Initialize in place, then hands it back and commits
                // it.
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
