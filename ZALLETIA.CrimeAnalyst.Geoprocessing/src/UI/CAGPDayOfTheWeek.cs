/*
 * Lets a geoprocessing parameter holding a GP value table be edited as a set of weekdays, with one
 * text value per record in column 0. Initialize reads the table rows into a day selector and ticks
 * chkDayOfWeek when at least one row exists. Whenever the checkbox or the checked days change,
 * SetEditor rebuilds the table from the selector, or empties it, and pushes it back through the
 * editor. Uninitialize drops the editor and table. Size and font handlers restore the
 * constructor's height and font, and a flag keeps them from reacting to their own assignments.
 */
using System;
using System.Windows.Forms;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ESRI.ArcGIS.GeoprocessingUI;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
	[ClassInterface(ClassInterfaceType.None), Guid("7F773170-E1F3-407f-8D79-5C1BBB50F025"), ProgId("CrimeAnalyst.CAGPDayOfTheWeek")]
	public partial class CAGPDayOfTheWeek : System.Windows.Forms.UserControl, IMdElementCtrl
	{
		/// <summary>
		/// Resource section passed to SetToolTipAndCaptions for this control's texts.
		/// </summary>
		private const string c_resources = "Geoprocessing";
		#region private variables
		protected CAResourceManager _resourceManager = CAResourceManager.Instance;
		private IMdElementEditor _editor;
		private IGPValueTable _valueTable;
		private string _paramName;
		private bool restoringControlParameters_ = false;
		private Font thisFont_;
		private int thisHeight_;
		#endregion

		#region Constructor
		public CAGPDayOfTheWeek()
		{
			InitializeComponent();

			// Unlike the other controls, the font and height are captured before
			// SetToolTipAndCaptions runs, so the restore values are the designer ones.
			thisFont_ = this.Font;
			thisHeight_ = this.Height;
			this.SizeChanged += new System.EventHandler(this.CAGPStartEndTimeEntry_SizeChanged);
			this.FontChanged += new System.EventHandler(this.CAGPStartEndTimeEntry_FontChanged);
			UserControl thisControl = this;
			CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);
		}
		#endregion

		#region private event handlers
		private void CAGPStartEndTimeEntry_FontChanged(Object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				restoringControlParameters_ = true;
				this.Font = thisFont_;
				restoringControlParameters_ = false;
			}
		}
		private void CAGPStartEndTimeEntry_SizeChanged(Object sender, EventArgs e)
		{
			if (!restoringControlParameters_)
			{
				// A height of zero or less is reset to the captured height; positive heights are
				// left alone.
				if (this.Height <= 0)
				{
					restoringControlParameters_ = true;
					this.Height = thisHeight_;
					restoringControlParameters_ = false;
				}
			}
		}

		#region IMdElementCtrl Members

		public virtual void Initialize(IMdElementEditor editor, string propname, string dependencies)
		{
			IGPUtilities2 gpUtilities = new GPUtilities() as IGPUtilities2;
			try
			{
				_editor = editor;
				// Stored before SetCheckedDays and the checkbox change, since either can lead to
				// SetEditor, which needs the name and table.
				_paramName = propname;
				_valueTable = (IGPValueTable)gpUtilities.UnpackGPValue(editor.GetValue(propname));
				// A null or empty table leaves the selector and checkbox as the designer set them.
				if (_valueTable != null)
				{
					if (_valueTable.RecordCount> 0)
					{
						ArrayList checkedDays = new ArrayList();
						// Example: a table with three records yields the texts of rows 0, 1 and 2,
						// column 0, in that order.
						for (int i = 0; i < _valueTable.RecordCount; i++)
						{
							string day = _valueTable.GetValue(i, 0).GetAsText();
							checkedDays.Add(day);
						}
						this.selectByDayOfTheWeek.SetCheckedDays(checkedDays);
						// If this changes the checkbox, chkDayOfWeek_CheckedChanged runs and
						// SetEditor rewrites the table from the selector's days.
						this.chkDayOfWeek.Checked = true;
					}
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
			_editor = null;
			_valueTable = null;
		}

		#endregion

		private void chkDayOfWeek_CheckedChanged(object sender, EventArgs e)
		{
			this.selectByDayOfTheWeek.Enabled = this.chkDayOfWeek.Checked;
			SetEditor();
		}
		private void selectByDayOfTheWeek_DaysCheckedChanged(object sender, EventArgs e)
		{
			// The null check skips days-changed events raised before Initialize, when there is no
			// editor or table to write to.
			if (_paramName != null)
				SetEditor();
		}
		private void SetEditor()
		{
			List<DayOfWeek> checkedDays = this.selectByDayOfTheWeek.GetCheckedDays();
			// A disabled selector, meaning the checkbox is unticked, takes the empty branch even
			// when days are still checked.
			if (this.selectByDayOfTheWeek.Enabled && checkedDays.Count > 0)
			{
                // All records are removed by repeatedly deleting index 0 until the count reaches
                // zero, and the table is then refilled.
                while (_valueTable.RecordCount > 0)
                {
                    _valueTable.RemoveRecord(0);
                }
				IGPString day;
				IArray arr;
				foreach (DayOfWeek dayOfWeek in checkedDays)
				{
					day = new GPStringClass();
					// Example: with Monday and Friday checked, the table ends with two one-field
					// records, each holding the converted text for its day.
					day.Value = CADateTimeUtility.ConvertNetDayOfWeekToDay(dayOfWeek);

					// Now we need to store that string in an array so that it can be added
					// to the GPValueTable
					arr = new ArrayClass();
					arr.Add(day);
					_valueTable.AddRecord(arr);
				}
			}
			else
			{
				// Clears every record and marks the value empty, so an unticked box or no checked
				// days stores no day filter.
				while (_valueTable.RecordCount > 0)
				{
					_valueTable.RemoveRecord(0);
				}
				((IGPValue)_valueTable).Empty();
			}
			// The editor should be set to the value we've just created
			_editor.SetValue(_paramName, (IGPValue)_valueTable);
			_editor.ApplyChanges();
		}
		#endregion
	}
}
