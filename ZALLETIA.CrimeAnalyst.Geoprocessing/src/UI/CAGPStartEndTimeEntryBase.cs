/*
 * Base control for an optional start/end time parameter: a checkbox enables a start-and-end time
 * entry. The parameter value is a GP value table with two single-element GPString records, the
 * start time and then the end time. Initialize loads the times only when the unpacked table has
 * exactly two records, and then ticks the checkbox. Ticking the box or changing either time
 * rebuilds both records; unticking removes them and empties the value. Each of these paths then
 * sets and applies the value on the editor. Refresh unticks the box when the editor disables the
 * parameter, and subclasses label the checkbox through CheckBoxText.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.esriSystem;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
  public class CAGPStartEndTimeEntryBase : UserControl, IMdElementCtrl
  {
    /// <summary>
    /// The default range covers a whole day, from 00:00 to 23:59.
    /// </summary>
    private const string c_startTime = "00:00";
    private const string c_endTime = "23:59";

    private const string c_resources = "Geoprocessing";

    private IMdElementEditor _editor;
    /// <summary>
    /// Shared by both change handlers to rebuild records. It is null until Initialize unpacks the
    /// editor value.
    /// </summary>
    private IGPValueTable _valueTable;
    private string _paramName;

    private bool restoringControlParameters_;
    private Font thisFont_;
    private int thisHeight_;

    private IContainer components;
    private CheckBox chkEnable;
    private StartAndEndTimeEntry startAndEndTimeEntry;
    private ToolTip toolTip;

    /// <summary>
    /// Sets the text of the CheckBox
    /// </summary>
    protected string CheckBoxText
    {
      // Write-only, so subclasses can set the label without reaching the private checkbox.
      set { this.chkEnable.Text = value; }
    }

    protected CAResourceManager _resourceManager = CAResourceManager.Instance;

    /// <summary>
    /// Class constructor
    /// </summary>
    public CAGPStartEndTimeEntryBase()
    {
      InitializeComponent();
      thisFont_ = this.Font;
      thisHeight_ = this.Height;
      this.SizeChanged += new EventHandler(CAGPStartEndTimeEntry_SizeChanged);
      this.FontChanged += new EventHandler(CAGPStartEndTimeEntry_FontChanged);

      //Initialize the default start and end ComboBox values
      startAndEndTimeEntry.StartTimeText = c_startTime;
      // Replaces the times set in InitializeComponent. _paramName is still null here, so the
      // TimeChanged handler does not write to the editor.
      startAndEndTimeEntry.FinishTimeText = c_endTime;
    }

    private void CAGPStartEndTimeEntry_FontChanged(object sender, EventArgs e)
    {
      if (!restoringControlParameters_)
      {
        restoringControlParameters_ = true;
        this.Font = this.thisFont_;
        restoringControlParameters_ = false;
      }
    }

    private void CAGPStartEndTimeEntry_SizeChanged(object sender, EventArgs e)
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

    private void chkEnable_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        // The time entry can be edited only while the box is ticked.
        this.startAndEndTimeEntry.Enabled = this.chkEnable.Checked;
        if (this.startAndEndTimeEntry.Enabled)
        {
          IGPString gpStartTime = new GPStringClass();
          gpStartTime.Value = this.startAndEndTimeEntry.StartTimeText;

          IGPString gpEndTime = new GPStringClass();
          gpEndTime.Value = this.startAndEndTimeEntry.FinishTimeText;

          // Removing every record first leaves the table with exactly two records after the adds
          // below.
          while (_valueTable.RecordCount > 0)
          {
            _valueTable.RemoveRecord(0);
          }

          IArray aGpvDataStartDate = new ArrayClass();
          aGpvDataStartDate.Add(gpStartTime as IGPValue);

          IArray aGpvSchemaStartDate = new ArrayClass();
          aGpvSchemaStartDate.Add(gpEndTime as IGPValue);

          _valueTable.AddRecord(aGpvDataStartDate);
          // The second record holds the end time. Initialize reads the records back in this order:
          // start, then end.
          _valueTable.AddRecord(aGpvSchemaStartDate);

        }
        else
        {
          // Unticking removes all records and marks the value empty, so the parameter carries no
          // time range.
          while (_valueTable.RecordCount > 0)
          {
            _valueTable.RemoveRecord(0);
          }

          ((IGPValue)_valueTable).Empty();

        }
        // Runs on both branches, so the editor always receives the rebuilt or emptied table.
        _editor.SetValue(_paramName, _valueTable as IGPValue);
        _editor.ApplyChanges();
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    /// <summary>
    /// Rebuilds both records from the current entry text on every time edit.
    /// </summary>
    private void startAndEndTimeEntry_TimeChanged(object sender, EventArgs e)
    {
      try
      {
        // Skips edits made before Initialize, such as the defaults set in the constructor.
        if (_paramName != null)
        {
          IGPString gpStartTime = new GPStringClass();
          gpStartTime.Value = this.startAndEndTimeEntry.StartTimeText;

          IGPString gpEndTime = new GPStringClass();
          gpEndTime.Value = this.startAndEndTimeEntry.FinishTimeText;

          while (_valueTable.RecordCount > 0)
          {
            _valueTable.RemoveRecord(0);
          }

          IArray aGpvDataStartDate = new ArrayClass();
          aGpvDataStartDate.Add(gpStartTime as IGPValue);

          IArray aGpvDataEndDate = new ArrayClass();
          aGpvDataEndDate.Add(gpEndTime as IGPValue);

          _valueTable.AddRecord(aGpvDataStartDate);
          _valueTable.AddRecord(aGpvDataEndDate);

          _editor.SetValue(_paramName, _valueTable as IGPValue);
          _editor.ApplyChanges();
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    #region IMdElementCtrl Members

    /// <summary>
    /// Initialises the control.
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="propname"></param>
    /// <param name="dependencies"></param>
    public virtual void Initialize(IMdElementEditor editor, string propname, string dependencies)
    {
      IGPUtilities gpUtils = new GPUtilitiesClass();
      try
      {
        _editor = editor;
        _paramName = propname;

        // If the unpacked value is not a value table, the cast throws and the error is reported in
        // the message box.
        _valueTable = (IGPValueTable)gpUtils.UnpackGPValue(editor.GetValue(propname));
        // Any record count other than 2 keeps the default times and leaves the box unticked.
        if (_valueTable != null && _valueTable.RecordCount == 2)
        {
          // Each time is element 0 of its record: record 0 is the start and record 1 is the end.
          IGPString gpStartTime = (IGPString)_valueTable.GetRecord(0).get_Element(0);
          this.startAndEndTimeEntry.StartTimeText = gpStartTime.Value;

          IGPString gpEndTime = (IGPString)_valueTable.GetRecord(1).get_Element(0);
          this.startAndEndTimeEntry.FinishTimeText = gpEndTime.Value;
          // Changing Checked from false raises CheckedChanged, which rebuilds the two records from
          // the times just loaded and applies them.
          chkEnable.Checked = true;
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    /// <summary>
    /// Releases the reference to the editor.
    /// </summary>
    void IMdElementCtrl.Uninitialize()
    {
      // Initialize must run again before the handlers can use the editor or table.
      _editor = null;
			_valueTable = null;
    }

    void IMdElementCtrl.Refresh()
    {
      try
      {
        // Mirrors the enabled state that the editor reports for this parameter.
        this.Enabled = _editor.GetEnabled(_paramName);

        // Unticking raises CheckedChanged, which empties the value so a disabled parameter carries
        // no time range.
        if (!this.Enabled)
          this.chkEnable.Checked = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Disposes the container that owns the tooltip.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. chkEnable_CheckedChanged and startAndEndTimeEntry_TimeChanged are attached
    /// here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPStartEndTimeEntryBase));
      this.chkEnable = new System.Windows.Forms.CheckBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.startAndEndTimeEntry = new ZALLETIA.CrimeAnalyst.Core.UI.StartAndEndTimeEntry();
      this.SuspendLayout();
      // 
      // chkEnable
      // 
      resources.ApplyResources(this.chkEnable, "chkEnable");
      this.chkEnable.Name = "chkEnable";
      this.chkEnable.UseVisualStyleBackColor = true;
      this.chkEnable.CheckedChanged += new System.EventHandler(this.chkEnable_CheckedChanged);
      // 
      // toolTip
      // 
      this.toolTip.ShowAlways = true;
      // 
      // startAndEndTimeEntry
      // 
      resources.ApplyResources(this.startAndEndTimeEntry, "startAndEndTimeEntry");
      this.startAndEndTimeEntry.FinishTimeText = "15:13";
      this.startAndEndTimeEntry.Name = "startAndEndTimeEntry";
      this.startAndEndTimeEntry.StartTimeText = "15:13";
      this.startAndEndTimeEntry.TimeChanged += new System.EventHandler(this.startAndEndTimeEntry_TimeChanged);
      // 
      // CAGPStartEndTimeEntryBase
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.startAndEndTimeEntry);
      this.Controls.Add(this.chkEnable);
      this.Name = "CAGPStartEndTimeEntryBase";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

  }

}
