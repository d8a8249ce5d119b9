/*
 * Exposes a data clock tool to the ArcGIS geoprocessing framework: it builds the tool's parameter
 * list, checks and adjusts it as the user edits, and runs it to produce a clock feature class, a
 * picture, or both. CreateParameters builds the parameter array that Validate and ExecuteFunction
 * cache in m_params, and both look parameters up by the names loaded in the constructor. Validate
 * fills the date and time field choices from the chosen layer, switches the dependent fields on or
 * off, and writes the output schema. ExecuteFunction validates again, handles existing outputs,
 * then drives CADataClockCreator through the table, feature class and picture steps. The clock
 * table and settings it keeps are what GetRenderer later uses to symbolise the feature class
 * output.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Geoprocessing.DataTypes;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;


namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
  /// <summary>
  /// ClassInterfaceType.None exposes only the implemented interfaces to COM, and the Guid and
  /// ProgId are what the framework uses to create this function by COM registration.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None), Guid("18484053-888A-4816-A089-6AC8F5003751"), ProgId("CrimeAnalyst.GPDataClock")]
  public class GPDataClock : IGPFunction
  {
    #region Constants
    /// <summary>
    /// Resource group that holds the tool's names, display names and messages.
    /// </summary>
    const string c_resources = "Geoprocessing";
    /// <summary>
    /// Resource group shared with the data clock tool itself; here it supplies only the default
    /// picture title.
    /// </summary>
    const string c_resourcesDC = "DataClock";
    /// <summary>
    /// Name of the count field that AddSchemaToOutput adds to the output schema and that
    /// GetRenderer classifies, so both must use this same constant.
    /// </summary>
    const string c_incidentsField = "Incidents";
    #endregion

    #region Parameter Names
    /// <summary>
    /// Parameter names come from resources in the constructor and are used both to name parameters
    /// in CreateParameters and to find them again in paramvalues, so a name shared by two resource
    /// keys would make lookups pick the wrong parameter.
    /// </summary>
    readonly string _layerParamName;
    readonly string _fromDateParamName;
    readonly string _toDateParamName;
    readonly string _fromTimeParamName;
    readonly string _toTimeParamName;
    readonly string _dateFormatParamName;
    readonly string _dateRecordingParamName;
    readonly string _titleParamName;
    readonly string _noOfClassesParamName;
    readonly string _outputLocationFCParamName;
    readonly string _outputLocationPicParamName;
    readonly string _styleParamName;
    #endregion Parameter Names

    #region Variables

    /// <summary>
    /// Function name from the factory, returned by FullName.
    /// </summary>
    IName m_fullName;
    /// <summary>
    /// Parameter array built once by whichever of Validate or ExecuteFunction runs first, then
    /// reused as the reference set for InternalValidate.
    /// </summary>
    IArray m_params;
    /// <summary>
    /// Last non-empty layer value seen by Validate.
    /// </summary>
    IGPValue m_currentLayer;
    /// <summary>
    /// Clock table from the latest execution; GetRenderer returns null while it is null, and the
    /// finalizer releases its COM object.
    /// </summary>
    ITable m_clockTable;
    /// <summary>
    /// Class count from the latest execution, read by GetRenderer, which only reaches it once
    /// m_clockTable is set, after this value has been stored.
    /// </summary>
    IGPLong m_gpClassCount;
    /// <summary>
    /// Colour ramp taken from the style gallery by the settings' ramp name during execution.
    /// </summary>
    IColorRamp m_colourRamp;
    IGPString m_gpTitle;
    /// <summary>
    /// These three renderer settings are copied from the application settings only when a feature
    /// class output is written, since GetRenderer serves only that output.
    /// </summary>
    bool _DCInverted;
    int _zeroColour;
    string _DCColourRamp = "";
    #endregion Variables

    /// <summary>
    /// Shared resource manager instance used for every display string and message.
    /// </summary>
    private CAResourceManager _resourceManager = CAResourceManager.Instance;

    /// <summary>
    /// Loads the function name and every parameter name from resources; if any lookup throws, the
    /// error is shown in a message box and the remaining name fields stay null.
    /// </summary>
    public GPDataClock()
    {
      try
      {
        // The factory turns the tool's resource name into the IName that FullName returns.
        IGPFunctionFactory functionFactory = new GeoprocessingFactory.CAGPFunctionFactory();

        #region Initialising Parameter Names
        m_fullName = (IName)functionFactory.GetFunctionName((string)_resourceManager.GetResource(c_resources, "Dataclock_Name"));
        _layerParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputLayerName");
        _fromDateParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputFromDateName");
        _toDateParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputToDateName");
        _fromTimeParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputFromTimeName");
        _toTimeParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputToTimeName");
        _dateFormatParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputDateFormatName");
        _dateRecordingParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputDateRecordingName");
        _titleParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputTitleName");
        _noOfClassesParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputNoOfClassesName");
        _outputLocationFCParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_OutputFCLocationName");
        _outputLocationPicParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_OutputPicLocationName");
        _styleParamName = (string)_resourceManager.GetResource(c_resources, "Dataclock_StyleName");
        #endregion Initialising Parameter Names
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex.ToString());
      }
    }

    /// <summary>
    /// Finalizer: the clock table is a COM object, so it is released explicitly rather than left to
    /// the runtime wrapper; the other fields are only cleared.
    /// </summary>
    ~GPDataClock()
    {
      m_fullName = null;
      m_params = null;
      CAUtility.ReleaseComObject(m_clockTable);
      m_currentLayer = null;
      m_clockTable = null;
      m_gpClassCount = null;
      m_colourRamp = null;
      m_gpTitle = null;
    }

    #region IGPFunction Implementations
    #region Properties
    /// <summary>
    /// The property supplies no dialog class identifier.
    /// </summary>
    public UID DialogCLSID
    {
      get 
      {
        return null;
      }
    }

    /// <summary>
    /// Display name from resources; on a lookup failure the user sees the error and an empty name
    /// is returned instead of the exception reaching the framework.
    /// </summary>
    public string DisplayName
    {
      get
      {
        try
        {
          return (string)_resourceManager.GetResource(c_resources, "Dataclock_DisplayName");
        }
        catch (Exception ex)
        {
          MessageBox.Show((string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + 
                          ".\n" + ex.ToString(), 
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
          return "";
        }
      }
    }
    
    /// <summary>
    /// The framework entry point; all the work, including the re-validation, happens in
    /// ExecuteFunction.
    /// </summary>
    public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
    {
      ExecuteFunction(paramvalues, trackcancel, envMgr, message);
    }
    /// <summary>
    /// Returns the name built in the constructor, which is null if the constructor's resource
    /// lookup failed.
    /// </summary>
    public IName FullName
    {
      get
      {
        try
        {
          return m_fullName;
        }
        catch (Exception ex)
        {
          MessageBox.Show((string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") +
                          ".\n" + ex.ToString(),
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
          return null;
        }
      }
    }

    /// <summary>
    /// Gives a renderer only for the feature class output and only after ExecuteFunction has built
    /// the clock table; it classifies the Incidents field using the class count, colour ramp and
    /// inversion, ramp name and zero colour settings saved by that execution.
    /// </summary>
    public object GetRenderer(IGPParameter pParam)
    {
      try
      {
        if (pParam.Name == _outputLocationFCParamName)
        {
          if (m_clockTable != null)
            return CADataClockCreator.CreateRenderer(c_incidentsField, m_clockTable, m_gpClassCount.Value, m_colourRamp, _DCInverted, _DCColourRamp, _zeroColour);
          else
            return null;
        }
        else
          return null;
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") +
                          ".\n" + ex.ToString(),
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
        return null;
      }
    }


    /// <summary>
    /// Fixed help topic identifier passed to the framework.
    /// </summary>
    public int HelpContext
    {
      get
      {
        return 2057;
      }
    }
    /// <summary>
    /// Builds the help path as the install folder, then a Help subfolder, then the file name from
    /// resources; for example, an install folder X gives X\Help\&lt;resource file name&gt;.
    /// </summary>
    public string HelpFile
    {
      get
      {
        string installPath = CAUtility.GetInstallPath();
        string helpDir = System.IO.Path.Combine(installPath, "Help");
        string helpFile = System.IO.Path.Combine(helpDir, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
        return helpFile;
      }
    }
    
    /// <summary>
    /// The tool reports itself as licensed only when the product licence check passes.
    /// </summary>
    public bool IsLicensed()
    {
      return CAUtility.CheckLicence();
    }
    
    public string MetadataFile
    {
      get
      {
        return (string)_resourceManager.GetResource(c_resources, "Dataclock_MetaData");
      }
    }
    
    /// <summary>
    /// Same resource key as the factory lookup in the constructor, so Name and FullName describe
    /// the same function.
    /// </summary>
    public string Name
    {
      get
      {
        return (string)_resourceManager.GetResource(c_resources, "Dataclock_Name");
      }
    }
    /// <summary>
    /// Builds a fresh parameter array each time it is read, separate from the cached m_params.
    /// </summary>
    public IArray ParameterInfo
    {
      get
      {
        try
        {
          return CreateParameters();          
        }
        catch (Exception ex)
        {
          MessageBox.Show((string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") +
                          ".\n" + ex.ToString(),
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
          return null;
        }
      }
    }
    
    #endregion
   
    /// <summary>
    /// Called by the framework as parameters change, and by ExecuteFunction with updateValues
    /// false; with updateValues true it may also write defaults and the output schema back into
    /// paramvalues. It returns the messages from the second InternalValidate plus any added errors,
    /// or whatever messages exist if an exception is shown to the user.
    /// </summary>
    public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
    {
      IGPUtilities gpUtils = new GPUtilitiesClass();
      IGPMessages validationMsgs = null;

      try
      {
        CAApplicationSettings settings = GPUtility.LoadApplicationSettings(envMgr);

        // Lazily creates the reference parameter array shared with ExecuteFunction.
        if (m_params == null) // If the parameters have not been created yet, create them.
          m_params = CreateParameters();

        // First pass of the framework's own checks; its result is replaced by the second pass
        // below once the domains and values have been adjusted.
        validationMsgs = (IGPMessages)gpUtils.InternalValidate(m_params, paramvalues, updateValues, true, envMgr);
        IGPMessage message = (IGPMessage)validationMsgs;

        // Unpack user input from GP framework
        IGPParameter gpDateFormatParam = GPUtility.GetParameterByName(paramvalues, _dateFormatParamName);
        // The two booleans come from the date format and date recording choices and decide which
        // of the four field parameters apply.
        bool dateFormat = ((IGPBoolean)gpUtils.UnpackGPValue(gpDateFormatParam)).Value;
        IGPParameter gpDateRecordParam = GPUtility.GetParameterByName(paramvalues, _dateRecordingParamName);
        bool dateRecord = ((IGPBoolean)gpUtils.UnpackGPValue(gpDateRecordParam)).Value;

        // Enable date and time fields
        IGPParameterEdit gpToDateParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _toDateParamName);
        // To Date is on exactly when date recording is false, whatever the format. For example,
        // format true and recording true leaves only From Date active; format false and recording
        // false turns on all four fields.
        gpToDateParam.Enabled = (dateFormat == true && dateRecord == false) || (dateFormat == false && dateRecord == false);
        IGPParameterEdit gpFromTimeParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _fromTimeParamName);
        // From Time is on exactly when the date format is false.
        gpFromTimeParam.Enabled = (dateFormat == false && dateRecord == true) || (dateFormat == false && dateRecord == false);
        IGPParameterEdit gpToTimeParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _toTimeParamName);
        // To Time is on only when both choices are false.
        gpToTimeParam.Enabled = (dateFormat == false && dateRecord == false);

        // Unpacking Geoprocessing values
        IGPParameter gpLayerParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
        IGPValue gpLayerValue = gpUtils.UnpackGPValue(gpLayerParam);
        IGPParameter gpOutputFCParam = GPUtility.GetParameterByName(paramvalues, _outputLocationFCParamName);
        IGPValue gpOutputFCValue = gpUtils.UnpackGPValue(gpOutputFCParam);
        IGPParameter gpOutputPicParam = GPUtility.GetParameterByName(paramvalues, _outputLocationPicParamName);
        IGPValue gpOutputPicValue = gpUtils.UnpackGPValue(gpOutputPicParam);

        // Set FromDate/ToDate
        if (gpLayerValue != null)
        {
          // The field lists are rebuilt only for a layer value that holds something; with no layer
          // the domains keep whatever they had.
          if (!gpLayerValue.IsEmpty())
          {
            // determine layer
            m_currentLayer = gpLayerValue;

            // Use field domain for dates
            IGPFieldDomain gpFieldDomain = new GPFieldDomainClass();
            // Only string and date fields are offered, because the date and time parameters are
            // string parameters whose choices are field names.
            gpFieldDomain.AddType(esriFieldType.esriFieldTypeString);
            gpFieldDomain.AddType(esriFieldType.esriFieldTypeDate);

            IArray gpFields = gpFieldDomain.MakeList(gpLayerValue);
            
            if (gpFields != null)
            {
              // Alphabetical order is optional and taken from the application settings; otherwise
              // the layer's own field order is kept.
              if (settings.FieldAlphaOrder)
                CAUtility.SortFieldArray(gpFields); // Sort the fields

              // One shared list of field names serves every enabled field parameter, while the
              // second domain holds only the not-required placeholder for disabled ones.
              IGPCodedValueDomain gpFromDateCodedValueDomain = new GPCodedValueDomainClass();
              IGPCodedValueDomain gpNotRequiredCodedValueDomain = new GPCodedValueDomainClass();            

              // Each field name becomes both the code value and its label, so the chosen value is
              // the field name itself.
              for (int i = 0; i < gpFields.Count; i++)
              {
                IGPString gpField = new GPStringClass();                
                IField field = (IField)gpFields.get_Element(i);
                gpField.Value = field.Name;
                gpFromDateCodedValueDomain.AddCode((IGPValue)gpField, field.Name);
              }
              IGPString gpEmptyString = new GPStringClass();                
              // The placeholder text comes from resources and is also what gets packed into
              // disabled parameters.
              gpEmptyString.Value = (string)_resourceManager.GetResource(c_resources, "NotRequiredString");
              gpNotRequiredCodedValueDomain.AddCode((IGPValue)gpEmptyString, (string)_resourceManager.GetResource(c_resources, "NotRequiredString"));
              IGPParameterEdit paramFromDate = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _fromDateParamName);
              // Enabled field parameters get the real field list and, during an update, a default
              // from the settings' preferred names, but only if the user has not already altered
              // the value, so a user's choice is never overwritten.
              if (((IGPParameter)paramFromDate).Enabled)
              {
                paramFromDate.Domain = (IGPDomain)gpFromDateCodedValueDomain;
                if (updateValues == true && ((IGPParameter)paramFromDate).Altered == false)
                {
                  GPUtility.SetDefaultValue(paramFromDate, settings.DefaultFromDateFields, gpFields); 
                }
              }
              else
              {
                // A disabled parameter is still required, so it is given the placeholder domain
                // and, during an update, the placeholder value, keeping its value within its
                // domain.
                paramFromDate.Domain = (IGPDomain)gpNotRequiredCodedValueDomain;
                if (updateValues == true)
                {
                  gpUtils.PackGPValue((IGPValue)gpEmptyString, paramFromDate);
                }
              }

              // To Date follows the same enabled/disabled pattern, using the settings' default
              // to-date field names.
              IGPParameterEdit paramToDate = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _toDateParamName);
              if (((IGPParameter)paramToDate).Enabled)
              {
                paramToDate.Domain = (IGPDomain)gpFromDateCodedValueDomain;
                if (updateValues == true && ((IGPParameter)paramToDate).Altered == false)
                {
                  GPUtility.SetDefaultValue(paramToDate, settings.DefaultToDateFields, gpFields);
                }
              }
              else
              {
                paramToDate.Domain = (IGPDomain)gpNotRequiredCodedValueDomain;
                if (updateValues == true)
                {
                  gpUtils.PackGPValue((IGPValue)gpEmptyString, paramToDate);
                }
              }

              // From Time follows the same pattern with the default from-time field names.
              IGPParameterEdit paramFromTime = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _fromTimeParamName);
              if (((IGPParameter)paramFromTime).Enabled)
              {
                paramFromTime.Domain = (IGPDomain)gpFromDateCodedValueDomain;
                if (updateValues == true && ((IGPParameter)paramFromTime).Altered == false)
                {
                  GPUtility.SetDefaultValue(paramFromTime, settings.DefaultFromTimeFields, gpFields);
                }
              }
              else
              {
                paramFromTime.Domain = (IGPDomain)gpNotRequiredCodedValueDomain;
                if (updateValues == true)
                {
                  gpUtils.PackGPValue((IGPValue)gpEmptyString, paramFromTime);
                }
              }

              // To Time follows the same pattern with the default to-time field names.
              IGPParameterEdit paramToTime = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _toTimeParamName);
              if (((IGPParameter)paramToTime).Enabled)
              {
                paramToTime.Domain = (IGPDomain)gpFromDateCodedValueDomain;
                if (updateValues == true && ((IGPParameter)paramToTime).Altered == false)
                {
                  GPUtility.SetDefaultValue(paramToTime, settings.DefaultToTimeFields, gpFields);
                }
              }
              else
              {
                paramToTime.Domain = (IGPDomain)gpNotRequiredCodedValueDomain;
                if (updateValues == true)
                {
                  gpUtils.PackGPValue((IGPValue)gpEmptyString, paramToTime);
                }
              }
            }

            // The output schema is written only during an update and only once an output feature
            // class has been named, so the framework can show the fields the tool will create.
            if (updateValues == true && gpOutputFCValue.IsEmpty() == false) // Set the Outputs
            {
              IDEFeatureClass outputFC = (IDEFeatureClass)gpOutputFCValue;
              IDataElement outputDataElement = (IDataElement)outputFC;

              IGPParameter gpStyleOptionParam = GPUtility.GetParameterByName(paramvalues, _styleParamName);
              IGPBoolean styleOption = (IGPBoolean)gpUtils.UnpackGPValue(gpStyleOptionParam);

              DataClockStyle dcStyle;
              // The style boolean maps true to the classic clock layout and false to the circle
              // layout; ExecuteFunction uses the same mapping, so the schema matches the geometry
              // the run produces.
              if (styleOption.Value)
                dcStyle = DataClockStyle.ClassicClock;
              else
                dcStyle = DataClockStyle.Circle;

              AddSchemaToOutput(outputDataElement, gpOutputFCParam, gpUtils, dcStyle);
            }
          }
        }
        
        // Second pass, run after domains, defaults and schema have changed, so the messages
        // returned reflect the adjusted values.
        validationMsgs = (IGPMessages)gpUtils.InternalValidate(m_params, paramvalues, updateValues, true, envMgr);
        
        // Both outputs are optional on their own, but at least one must be given; with neither, a
        // general error is added.
        if ((gpOutputFCValue.IsEmpty() == true) && (gpOutputPicValue.IsEmpty() == true))
        {
          validationMsgs.AddError(-1, (string)_resourceManager.GetResource(c_resources, "ErrorFCOrPic"));
        }

        // If the output path's parent cannot be resolved, the message for the feature class output
        // is replaced with an error. Index 10 is that parameter's position in the array from
        // CreateParameters: layer 0, date format 1, date recording 2, four field parameters 3 to
        // 6, style 7, title 8, class count 9, feature class output 10, picture 11.
        if ((gpOutputFCValue != null) && (gpOutputFCValue.IsEmpty() != true))
        {
          IDEFeatureClass outputFC = (IDEFeatureClass)gpOutputFCValue;
          IDataElement outputFCElement = (IDataElement)outputFC;
          try
          {
            gpUtils.CreateParentFromCatalogPath(outputFCElement.CatalogPath);
          }
          catch
          {
            IGPMessage invalidOutputFCMessage = new GPMessageClass();
            invalidOutputFCMessage.Description = (string)_resourceManager.GetResource(c_resources, "ErrorOutFCInvalid");
            invalidOutputFCMessage.Type = esriGPMessageType.esriGPMessageTypeError;
            validationMsgs.Replace(10, invalidOutputFCMessage);
          }
        }
        
        return validationMsgs;
      }
      catch (Exception ex)
      {
        MessageBox.Show((string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") +
                          ".\n" + ex.ToString(),
                          (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
        return validationMsgs;
      }
      finally
      {
        // The return value is evaluated before the finally block runs, so clearing these locals
        // does not affect what the caller receives.
        gpUtils = null;
        validationMsgs = null;
      }
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Builds the tool's ordered parameter list; the order fixes each parameter's message index,
    /// which Validate relies on when it replaces the message at index 10. On an exception the user
    /// sees it and the method returns the array as far as it was built.
    /// </summary>
    IArray CreateParameters()
    {
      IArray parameters = null;

      IGPParameterEdit paramLayer, paramFromDateField, paramToDateField, paramFromTimeField, paramToTimeField;
      IGPParameterEdit paramDateFormat, paramDateRecord, paramStyle, paramTitle, paramNoOfBreaks;
      IBStringArray ddArray;
      IGPParameterEdit paramOutputFC, paramOutputPic;
      UID dateFormatUID = new UIDClass();
      UID dateRecordingUID = new UIDClass();
      UID outputLocationUID = new UIDClass();

      try
      {
        #region Initialising Local Variables
        // Initialising true false parameters - used for domains
        IGPBoolean gpTrueBool = new GPBooleanClass();
        IGPBoolean gpFalseBool = new GPBooleanClass();
        gpTrueBool.Value = true;
        gpFalseBool.Value = false;

        // Creating parameters
        #region Creating Input Parameters

        parameters = new ESRI.ArcGIS.esriSystem.ArrayClass();
        // 0. Layer
        paramLayer = new GPParameterClass();
        paramLayer.Name = _layerParamName;
        paramLayer.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputLayerDisplayName");
        paramLayer.Enabled = true;
        paramLayer.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramLayer.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramLayer.DataType = new GPFeatureLayerTypeClass();
        // An empty layer value is the starting value until the user picks a layer.
        paramLayer.Value = new GPFeatureLayerClass();// Set Default Value
        parameters.Add(paramLayer);

        // 1.Use Date Format - goes before the boolean dependencies...used to switch off other date fields
        paramDateFormat = new GPParameterClass();
        paramDateFormat.Name = _dateFormatParamName;
        paramDateFormat.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputDateFormatDisplayName");
        paramDateFormat.Enabled = true; // This tool should always be enabled if layer is selected
        paramDateFormat.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramDateFormat.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramDateFormat.DataType = new GPBooleanTypeClass();
        // Defaults to true, which together with the recording default keeps only From Date active
        // at start.
        paramDateFormat.Value = (IGPValue)gpTrueBool;

        // Date Format Domain - used to switch off other date fields
        IGPCodedValueDomain dates = new GPCodedValueDomainClass();
        dates.AddCode((IGPValue)gpTrueBool, (string)_resourceManager.GetResource(c_resources, "Dataclock_FormatTrue"));
        dates.AddCode((IGPValue)gpFalseBool, (string)_resourceManager.GetResource(c_resources, "Dataclock_FormatFalse"));
        paramDateFormat.Domain = (IGPDomain)dates;

        // Control for date format option
        dateFormatUID.Value = "CrimeAnalyst.CAGPDateFormat";
        paramDateFormat.ControlCLSID = dateFormatUID;
        parameters.Add(paramDateFormat);

        // 2. Use Date Recording
        paramDateRecord = new GPParameterClass();
        paramDateRecord.Name = _dateRecordingParamName;
        paramDateRecord.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputDateRecordingDisplayName");
        paramDateRecord.Enabled = true; // This tool should always be enabled if layer is selected
        paramDateRecord.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramDateRecord.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramDateRecord.DataType = new GPBooleanTypeClass();
        // Also defaults to true; the two choices combine to decide which field parameters Validate
        // enables.
        paramDateRecord.Value = (IGPValue)gpTrueBool;

        // Recording Domain - used to switch off other date fields
        IGPCodedValueDomain recording = new GPCodedValueDomainClass();
        recording.AddCode((IGPValue)gpTrueBool, (string)_resourceManager.GetResource(c_resources, "Dataclock_RecordingTrue"));
        recording.AddCode((IGPValue)gpFalseBool, (string)_resourceManager.GetResource(c_resources, "Dataclock_RecordingFalse"));
        paramDateRecord.Domain = (IGPDomain)recording;

        // Control for date recording option
        dateRecordingUID.Value = "CrimeAnalyst.CAGPDateRecording";
        paramDateRecord.ControlCLSID = dateRecordingUID;
        parameters.Add(paramDateRecord);

        //*** Create array for DependencyString for fields ***
        ddArray = new EnumBSTRClass();
        ddArray.AddString(_layerParamName);
        ddArray.AddString(_dateFormatParamName);
        ddArray.AddString(_dateRecordingParamName);

        // 3. From Date
        paramFromDateField = new GPParameterClass();
        paramFromDateField.Name = _fromDateParamName;
        paramFromDateField.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputFromDateDisplayName");
        paramFromDateField.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramFromDateField.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramFromDateField.DataType = new GPStringTypeClass();
        paramFromDateField.ParameterDependencies = (IEnumBSTR)ddArray;
        // From Date keeps its default enabled state, so it is active in every combination of the
        // two choices.
        paramFromDateField.Value = new GPStringClass();
        parameters.Add(paramFromDateField);

        // 4. To Date
        paramToDateField = new GPParameterClass();
        paramToDateField.Name = _toDateParamName;
        paramToDateField.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputToDateDisplayName");
        paramToDateField.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramToDateField.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramToDateField.DataType = new GPStringTypeClass();
        paramToDateField.ParameterDependencies = (IEnumBSTR)ddArray;
        // The other three field parameters start disabled, matching the default true/true choices;
        // Validate sets their state afterwards.
        paramToDateField.Enabled = false;
        parameters.Add(paramToDateField);

        // 5. From Time Field
        paramFromTimeField = new GPParameterClass();
        paramFromTimeField.Name = _fromTimeParamName;
        paramFromTimeField.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputFromTimeDisplayName");
        paramFromTimeField.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramFromTimeField.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramFromTimeField.DataType = new GPStringTypeClass();
        paramFromTimeField.ParameterDependencies = (IEnumBSTR)ddArray;
        paramFromTimeField.Enabled = false;
        parameters.Add(paramFromTimeField);

        // 6. To Time Field
        paramToTimeField = new GPParameterClass();
        paramToTimeField.Name = _toTimeParamName;
        paramToTimeField.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputToTimeDisplayName");
        paramToTimeField.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramToTimeField.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramToTimeField.DataType = new GPStringTypeClass();
        paramToTimeField.ParameterDependencies = (IEnumBSTR)ddArray;
        paramToTimeField.Enabled = false;
        parameters.Add(paramToTimeField);

        // 6.75 DataClock style

        paramStyle = new GPParameterClass();
        paramStyle.Name = _styleParamName;
        paramStyle.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_StyleDisplayName");
        paramStyle.Enabled = true; // This tool should always be enabled if layer is selected
        paramStyle.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramStyle.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramStyle.DataType = new GPBooleanTypeClass();
        // True selects the classic clock layout, which is the default.
        paramStyle.Value = (IGPValue)gpTrueBool;

        // Domain for option
        IGPCodedValueDomain styleOptions = new GPCodedValueDomainClass();
        styleOptions.AddCode((IGPValue)gpTrueBool, (string)_resourceManager.GetResource(c_resources, "Dataclock_StyleTrue"));
        styleOptions.AddCode((IGPValue)gpFalseBool, (string)_resourceManager.GetResource(c_resources, "Dataclock_StyleFalse"));
        paramStyle.Domain = (IGPDomain)styleOptions;

        // Control for DC Style option
        UID dcStyleOptionUID = new UIDClass();
        dcStyleOptionUID.Value = "CrimeAnalyst.CAGPDataClockStyleOption";
        paramStyle.ControlCLSID = dcStyleOptionUID;
        parameters.Add(paramStyle);

        // 7. Title (for picture)
        paramTitle = new GPParameterClass();
        paramTitle.Name = _titleParamName;
        paramTitle.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputTitleDisplayName");
        paramTitle.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramTitle.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramTitle.DataType = new GPStringTypeClass();
        IGPString defaultTitle = new GPStringClass();
        // The default title is the same text the data clock tool uses, read from that tool's
        // resource group.
        defaultTitle.Value = (string)_resourceManager.GetResource(c_resourcesDC, "txtTitle");
        paramTitle.Value = (IGPValue)defaultTitle;
        parameters.Add(paramTitle);

        // 8. Number of breaks (for picture)
        paramNoOfBreaks = new GPParameterClass();
        paramNoOfBreaks.Name = _noOfClassesParamName;
        paramNoOfBreaks.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_InputNoOfClassesDisplayName");
        paramNoOfBreaks.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
        paramNoOfBreaks.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
        paramNoOfBreaks.DataType = new GPLongTypeClass();
        IGPLong gpDefaultClassCount = new GPLongClass();
        // Six classes by default, with the range domain keeping user entries between 1 and 20
        // inclusive.
        gpDefaultClassCount.Value = 6;
        IGPDomain noOfBreaksRangeDomain = new GPRangeDomainClass();
        IRangeDomain noOfBreaksDomain = (IRangeDomain)noOfBreaksRangeDomain;
        noOfBreaksDomain.MinValue = 1;
        noOfBreaksDomain.MaxValue = 20;
        paramNoOfBreaks.Domain = noOfBreaksRangeDomain;
        paramNoOfBreaks.Value = (IGPValue)gpDefaultClassCount;
        parameters.Add(paramNoOfBreaks);
        #endregion Creating Input Parameters

        #region Creating Output Parameters
        // Output Shape file
        paramOutputFC = new GPParameterClass();
        paramOutputFC.Name = _outputLocationFCParamName;
        paramOutputFC.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_OutputFCLocationDisplayName");
        // Both outputs are optional at the parameter level; Validate enforces that at least one of
        // them is given.
        paramOutputFC.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
        paramOutputFC.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
        paramOutputFC.DataType = new DEFeatureClassTypeClass();
        // The output starts as an empty feature class data element, which Validate later fills
        // with the schema.
        paramOutputFC.Value = new DEFeatureClassClass();
        parameters.Add(paramOutputFC);

        // Output graphic
        paramOutputPic = new GPParameterClass();
        paramOutputPic.Name = _outputLocationPicParamName;
        paramOutputPic.DisplayName = (string)_resourceManager.GetResource(c_resources, "Dataclock_OutputPicLocationDisplayName");
        paramOutputPic.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
        paramOutputPic.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
        // The picture output uses the product's own GP type and value, which ExecuteFunction reads
        // for the export path.
        paramOutputPic.DataType = new CAGPPictureType();
        paramOutputPic.Value = new CAGPPictureValue();

        // Control for output location
        outputLocationUID.Value = "CrimeAnalyst.CAGPOutputLocation";
        paramOutputPic.ControlCLSID = outputLocationUID;
        parameters.Add(paramOutputPic);
        #endregion Creating Output Parameters

        #endregion Initialising Local Variables

        return parameters;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
        return parameters;
      }
      finally
      {
        // Clearing locals here does not change the array already handed back, because the return
        // value is taken first.
        parameters = null;

        paramLayer = null;
        paramDateFormat = null;
        paramDateRecord = null;        
        paramFromDateField = null;
        paramToDateField = null;
        paramFromTimeField = null;
        paramToTimeField = null;
        ddArray = null;
        paramStyle = null;
        paramTitle = null;
        paramNoOfBreaks = null;

        dateFormatUID = null;
        dateRecordingUID = null;

        paramOutputFC = null;
        paramOutputPic = null;
        outputLocationUID = null;
      }
    }

    /// <summary>
    /// Runs the tool: it re-validates without changing values, reads the inputs, removes or rejects
    /// existing outputs, builds the clock table, then writes the feature class and picture that
    /// were requested, checking for cancellation between stages. Errors are reported through
    /// message with error code 2, and nothing is thrown back to the framework.
    /// </summary>
    void ExecuteFunction(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
    {
      IGPMessages gpValidationMessages;
      IGPMessage valMessage;

      IGPParameter gpLayerParam, gpDateFormatParam;
      IGPParameter gpNoOfClassesParam = null, gpTitleParam = null;
      IGPValue gpLayerValue;

      IGPUtilities gpUtils = new GPUtilitiesClass();

      // Objects to be disposed of
      ICursor inputCursor;
      CADataClockCreator dcCreator;
      IGPParameter gpOutputFCParam, gpOutputPicParam, gpStyleOptionParam;
      IGPBoolean dateFormat;
      IGPBoolean styleOption;
      IDEFeatureClass gpOutputDEFC = null;
      CAGPPictureValue outputPicValue;
      IDataElement outputFCElement;
      IName parentName;
      IGPValue gpOutputFCValue;

      try
      {
        CAApplicationSettings settings = GPUtility.LoadApplicationSettings(envMgr);

        // Makes sure the reference parameters exist before Validate uses them.
        if (m_params == null) // create the parameters if they have not been created yet.
          m_params = CreateParameters();

        // With updateValues false, Validate only checks and does not write defaults or schema into
        // the user's values.
        gpValidationMessages = Validate(paramvalues, false, envMgr);
        valMessage = (IGPMessage)gpValidationMessages;
        // If there are any errors, return them.
        if (valMessage.IsError())
        {
          // Validation errors go back to the framework and stop the run before any data is read or
          // written.
          message.Add(valMessage);// Put the valMessage parameter in message
          return;
        }

        // Unpacking Geoprocessing values
        gpLayerParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
        gpLayerValue = gpUtils.UnpackGPValue(gpLayerParam);
        object gpOutLayer;
        // The cursor is over the input rows, and gpOutLayer receives the object whose fields
        // describe them.
        inputCursor = GPUtility.GetInputCursor(gpLayerValue, gpUtils, out gpOutLayer);

        // unpack date fields - so we know what date and time field to use
        DateFieldIndexes dfIndices;
        DateFieldTypes dfTypes;
        // A feature class data element supplies its field set as IFields, while a layer supplies
        // ITableFields; both paths resolve the chosen date and time fields into indexes and types.
        if (gpLayerValue is IDEFeatureClass)
        {
          GPUtility.GetDateTimeFieldIndexesAndTypes((IFields)gpOutLayer, out dfIndices, out dfTypes, paramvalues, gpUtils, _fromDateParamName, _toDateParamName, _fromTimeParamName, _toTimeParamName);
        }
        else
        {
          GPUtility.GetDateTimeFieldIndexesAndTypes((ITableFields)gpOutLayer, out dfIndices, out dfTypes, paramvalues, gpUtils, _fromDateParamName, _toDateParamName, _fromTimeParamName, _toTimeParamName);
        }


        // Unpack outputs
        gpOutputFCParam = GPUtility.GetParameterByName(paramvalues, _outputLocationFCParamName);
        gpOutputFCValue = gpUtils.UnpackGPValue(gpOutputFCParam);
        // An empty feature class output is turned into null so the later steps skip it; a
        // non-empty one is kept as a feature class data element for its path and name.
        if ((gpOutputFCValue == null) || (gpOutputFCValue.IsEmpty() == true))
        {
          gpOutputFCValue = null;
        }
        else
        {
          gpOutputDEFC = (IDEFeatureClass)gpOutputFCValue;
        }

        gpOutputPicParam = GPUtility.GetParameterByName(paramvalues, _outputLocationPicParamName);
        outputPicValue = (CAGPPictureValue)gpUtils.UnpackGPValue(gpOutputPicParam);
        // Likewise an empty picture output becomes null and skips the picture step.
        if ((outputPicValue == null) || (outputPicValue.IsEmpty() == true))
        {
          outputPicValue = null;
        }

        // Unpacking Classes
       
        gpNoOfClassesParam = GPUtility.GetParameterByName(paramvalues, _noOfClassesParamName);
        // The class count and title are kept in fields because GetRenderer needs the class count
        // after this method returns.
        m_gpClassCount = (IGPLong)gpUtils.UnpackGPValue(gpNoOfClassesParam);
        gpTitleParam = GPUtility.GetParameterByName(paramvalues, _titleParamName);
        m_gpTitle = (IGPString)gpUtils.UnpackGPValue(gpTitleParam);
        
        // Unpack style
        m_colourRamp = RampSelector.GetColorRampFromStyleGallery(settings.DCColourRamp);

        // Runs before anything is created, so an existing output either is removed first or stops
        // the run with an ArgumentException, which is caught below.
        CheckForOverwrite(envMgr, gpOutputFCValue, outputPicValue, gpUtils);

        gpDateFormatParam = GPUtility.GetParameterByName(paramvalues, _dateFormatParamName);
        dateFormat = (IGPBoolean)gpUtils.UnpackGPValue(gpDateFormatParam);
        DateFormatting df;
        // A false date format selects time-based formatting and a true one date-based formatting.
        if (dateFormat.Value == false)
        {
          df = DateFormatting.Time;
        }
        else
        {
          df = DateFormatting.Date;
        }

        gpStyleOptionParam = GPUtility.GetParameterByName(paramvalues, _styleParamName);
        styleOption = (IGPBoolean)gpUtils.UnpackGPValue(gpStyleOptionParam);
        DataClockStyle dataClockStyle;
        // Same true-to-classic mapping as in Validate.
        if (styleOption.Value == true)
          dataClockStyle = DataClockStyle.ClassicClock;
        else
          dataClockStyle = DataClockStyle.Circle;

        // A null tracker means the run cannot be cancelled; otherwise a cancel ends the run
        // quietly with no error message.
        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }

        // Set Max, Min X and Y
        int maxX = 0;
        int maxY = 0;

        // Create Table
        dcCreator = new CADataClockCreator((ICursor)inputCursor, settings, df, dataClockStyle, dfIndices, dfTypes, trackcancel);
        // Create must run before CreateClockTable; it also gives the maximum X and Y extents that
        // the picture step needs.
        dcCreator.Create(out maxX, out maxY, false);

        // Stored in the field so both the outputs here and GetRenderer afterwards use the same
        // table.
        m_clockTable = dcCreator.CreateClockTable(); 

        // Create Out Shape file
        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }

        if (gpOutputFCValue != null)
        {
          outputFCElement = (IDataElement)gpOutputDEFC;
          // The parent container of the output path decides which kind of workspace the feature
          // class is created in.
          parentName = gpUtils.CreateParentFromCatalogPath(outputFCElement.CatalogPath);
          // The config keyword is read as text from the geoprocessing environment and passed on to
          // feature class creation.
          string configKeyword = envMgr.FindEnvironment("configKeyword").Value.GetAsText(); // This is really really hacky... but is the only way to get the config key word in there...
          dcCreator.CreateDCFeatureClass(dataClockStyle, outputFCElement.GetPath(), GPUtility.DetermineContainerType(parentName), outputFCElement.Name, configKeyword, m_clockTable);
          message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "FCCreated"));

          // The renderer settings are saved only here, because GetRenderer serves only the feature
          // class output.
          _DCInverted = settings.DCInverted;
          _DCColourRamp = settings.DCColourRamp;
          _zeroColour = settings.DCZeroColour;
        }

        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }

        // The picture step uses the class count, ramp, title and extents gathered above together
        // with the inversion, ramp name and zero colour taken straight from the settings.
        if (outputPicValue != null)
        {
          // Create Picture
          dcCreator.CreateDCPicture(dataClockStyle, m_gpClassCount.Value, m_colourRamp, outputPicValue.Export, m_gpTitle.Value, m_clockTable, settings.DCInverted, settings.DCColourRamp, settings.DCZeroColour, maxX, maxY);
          message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "PicCreated"));
        }        
      }
      catch(ZALLETIA.CrimeAnalyst.Core.CACoreException winEx) // CACoreException
      {
        message.AddError(2, winEx.Message);
        return;
      }
      catch (ZALLETIA.CrimeAnalyst.Tools.CAToolsException cat)
      {
        message.AddError(2, cat.Message);
        return;
      }
      catch (ArgumentException arj)
      {
        message.AddError(2, arj.Message);
        return;
      }
      catch (Exception ex)
      {
        message.AddError(2, ex.ToString());
        return;
      }
      finally
      {
        gpValidationMessages = null;
        valMessage = null;
        gpLayerParam = null;
        gpNoOfClassesParam = null;
        gpTitleParam = null;
        gpLayerValue = null;
        gpUtils = null;
        inputCursor = null;
        dcCreator = null;
        gpDateFormatParam = null;
        gpOutputFCParam = null;
        gpOutputPicParam = null;
        gpOutputDEFC = null;
        gpStyleOptionParam = null;
        outputPicValue = null;
        outputFCElement = null;
        parentName = null;
        gpOutputFCValue = null;
      }
    }

    /// <summary>
    /// Applies the geoprocessor's overwrite setting to both outputs. With overwrite on, an existing
    /// feature class is deleted through the GP utilities and an existing picture file is deleted by
    /// its text path; with overwrite off, the first existing output throws an ArgumentException
    /// naming it. Null outputs are skipped in both modes.
    /// </summary>
    void CheckForOverwrite(IGPEnvironmentManager envMgr, IGPValue gpOutputFCVal, CAGPPictureValue outputPic, IGPUtilities gpUtils)
    {
      IGeoProcessorSettings geoProcesserSettings;
      try
      {
        // The environment manager passed in is used as the geoprocessor settings to read the
        // overwrite flag.
        geoProcesserSettings = (IGeoProcessorSettings)envMgr;
        if (geoProcesserSettings.OverwriteOutput == true)
        {
          if ((gpOutputFCVal != null) && gpUtils.Exists(gpOutputFCVal))
          {
            gpUtils.Delete(gpOutputFCVal);
          }
          if ((outputPic != null) && gpUtils.Exists(outputPic))
          {
            string filename = ((IGPValue)outputPic).GetAsText();
            System.IO.File.Delete(filename);
          }
        }
        else
        {
          if ((gpOutputFCVal != null) && gpUtils.Exists(gpOutputFCVal))
          {
            throw new System.ArgumentException((string)_resourceManager.GetResource("CrimeAnalyst2", "OutAlreadyExists") + gpOutputFCVal.GetAsText());
          }
          if ((outputPic != null) && gpUtils.Exists(outputPic))
          {
            throw new System.ArgumentException((string)_resourceManager.GetResource("CrimeAnalyst2", "OutAlreadyExists") + ((IGPValue)outputPic).GetAsText());
          }
        }
      }
      finally
      {
        geoProcesserSettings = null;
      }
    }

    /// <summary>
    /// Describes the feature class the tool will write and packs it into the output parameter so
    /// the framework knows the schema before the run. The fields are the export fields for the
    /// given style, copies of the template's Hours and Time_ID fields, and the Incidents count
    /// field.
    /// </summary>
    void AddSchemaToOutput(IDataElement saveAsDE, IGPParameter gpOutputFCParam, IGPUtilities gpUtils, DataClockStyle dataClockStyle)
    {
      // Get Template for schema
      IFeatureClass templateFC = null, templatePointFC =  null;
      // Each style has its own template feature class, and its shape field and time fields are the
      // source of the output schema.
      CADataClockCreator.GetTemplateFClass(dataClockStyle, out templateFC, out templatePointFC);

      // Add Schema
      CAUtility.CADataTypes folderType = CAUtility.CADataTypes.Folder;

      if (!((IGPValue)saveAsDE).IsEmpty())
      {
        IName parentName = gpUtils.CreateParentFromCatalogPath(saveAsDE.CatalogPath);
        folderType = GPUtility.DetermineContainerType(parentName);
      }

      // An empty carry-field list means no input attributes are copied into the output schema.
      List<CarryField> carryFields = new List<CarryField>();

      // The output's geometry definition is taken from the template's shape field so it matches
      // the clock geometry for that style.
      IField gpShapeField = templateFC.Fields.get_Field(templateFC.FindField(templateFC.ShapeFieldName));
      IFields gpNewFields = CADataClockCreator.CreateFieldsForExport(carryFields, gpShapeField.GeometryDef, (ITableFields)null, folderType, dataClockStyle);
      IFieldsEdit newFieldsEdit = (IFieldsEdit)gpNewFields;

      // Copy Hours
      IField timeField = templateFC.Fields.get_Field(templateFC.FindField("Hours"));
      // The field is cloned rather than added directly, so the new schema does not share the
      // template's field object.
      IClone cloneTimeField = (IClone)timeField;
      IClone newTimeField = cloneTimeField.Clone();
      newFieldsEdit.AddField(((IField)newTimeField));

      // Copy Time_ID
      int timeIDIndex = templateFC.FindField("Time_ID");
      timeField = templateFC.Fields.get_Field(timeIDIndex);
      IClone cloneTimeIDField = (IClone)timeField;
      IClone newTimeIDField = cloneTimeIDField.Clone();
      newFieldsEdit.AddField(((IField)newTimeIDField));

      // Create incidents field
      IField incField = new FieldClass();
      IFieldEdit incFieldEdit = (IFieldEdit)incField;
      // Incidents is a double with precision 10 and scale 5, and its name is the same constant
      // GetRenderer classifies.
      incFieldEdit.Precision_2 = 10;
      incFieldEdit.Scale_2 = 5;
      incFieldEdit.Name_2 = c_incidentsField;
      incFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
      newFieldsEdit.AddField(incField);

      ((IDETable)saveAsDE).Fields = gpNewFields;
      gpUtils.PackGPValue((IGPValue)saveAsDE, gpOutputFCParam);
    }
    #endregion Helper Methods
  }
}
