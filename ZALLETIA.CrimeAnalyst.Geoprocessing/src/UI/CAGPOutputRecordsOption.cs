using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
  /// <summary>
  /// Custom control to output number of high risk records based on IGPMdInputEditor3 interface for the Repeat Victimisation tool.
  /// </summary>
  [Guid("C452A59F-4D89-4833-84A6-DEB9D3B5BC6C")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("CrimeAnalyst.CAGPOutputRecordsOption")]
  public class CAGPOutputRecordsOption : CAGPTripleRadioButtonBase
  {
      #region Constants / Private Variables
      /// <summary>
      /// Resource section holding the option captions read in Initialize.
      /// </summary>
      private const string c_resources = "Geoprocessing";
      #endregion

      #region IMdElementEditor Implementations
      /// <summary>
      /// Method to initialise the control is called from this class when GP Tool instance is displayed.
      /// </summary>
      /// <param name="editor">Reference to the <see cref="IMdElementEditor">IMdElementEditor</see> interface.</param>
      /// <param name="propname">Reference to the <see cref="string">string</see> interface. Name of field to be edited that is</param>
      /// <param name="dependencies">Reference to the <see cref="string">string</see> interface. dependancies of the custom control</param>
      public override void Initialize(IMdElementEditor editor, string propname, string dependencies)
      {
          // Base initialisation runs before the captions are set. This override has no handler, so
          // any exception here reaches the caller.
          base.Initialize(editor, propname, dependencies);

          //Intialise Control
          Option1Text = (string)CAResourceManager.Instance.GetResource(c_resources, "RepeatVictimAtt_RecordsNumber");
          Option2Text = (string)CAResourceManager.Instance.GetResource(c_resources, "RepeatVictimAtt_gpRecordsPercent");
          Option3Text = (string)CAResourceManager.Instance.GetResource(c_resources, "RepeatVictimAtt_gpRecordsAll");
      }
      #endregion

      #region Component Designer generated code
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPOutputRecordsOption));
          this.SuspendLayout();
          resources.ApplyResources(this, "$this");
          this.Name = "CAGPOutputRecordsOption";
          this.ResumeLayout(false);
      }
      #endregion
  }

  /// <summary>
  /// Custom control to deal with Cluster Model based on IGPMdInputEditor3 interface for the Repeat Victimisation tool.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [Guid("E08B758A-B7CC-4c87-8919-336B88133453")]
  [ProgId("CrimeAnalyst.CAGPClusterModelOption")]
  public class CAGPClusterModelOption : CAGPDualRadioButtonBase
  {
      #region Constants / Private Variables
      private const string c_resources = "Geoprocessing";
      #endregion

      #region IMdElementEditor Implementations
      /// <summary>
      /// Method to initialise the control is called from this class when GP Tool instance is displayed.
      /// </summary>
      /// <param name="editor">Reference to the <see cref="IMdElementEditor">IMdElementEditor</see> interface.</param>
      /// <param name="propname">Reference to the <see cref="string">string</see> interface. Name of field to be edited that is</param>
      /// <param name="dependencies">Reference to the <see cref="string">string</see> interface. dependancies of the custom control</param>
      public override void Initialize(IMdElementEditor editor, string propname, string dependencies)
      {
          // Errors while initialising are shown to the user instead of being thrown back to the
          // dialog. A failure leaves the remaining captions unset.
          try
          {
              base.Initialize(editor, propname, dependencies);

              //Intialise control
              Option1Text = (string)CAResourceManager.Instance.GetResource(c_resources, "RepeatVictimGeo_ClusterModelOption1Text");
              // Only two captions are set here, matching the dual-option base.
              Option2Text = (string)CAResourceManager.Instance.GetResource(c_resources, "RepeatVictimGeo_ClusterModelOption2Text");
          }
          catch (Exception ex)
          {
              // The message is the ErrorMessage text, the ShortTitle text and the full exception
              // text. ShortTitle is also the message box caption.
              MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString()
                               , _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
          }
      }
      #endregion

      #region Component Designer generated code
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPClusterModelOption));
          this.SuspendLayout();
          resources.ApplyResources(this, "$this");
          this.Name = "CAGPClusterModelOption";
          this.ResumeLayout(false);
      }
      #endregion
  }
}
