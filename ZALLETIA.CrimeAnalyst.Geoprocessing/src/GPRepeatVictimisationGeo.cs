/*
 * Wraps the repeat victimisation analysis as an ArcGIS geoprocessing tool, taking a point or
 * multipoint layer and producing an output feature class. CreateParameters defines five
 * parameters, and their order matters because Validate replaces a message by position. Validate
 * runs the framework's own checks, then switches the proximity choices on or off to match the
 * cluster model flag. It also stamps the output schema on the output parameter and checks the
 * output location. ExecuteFunction validates again, reads the inputs and hands them to a
 * CARepeatVictimisationCreator. It keeps that creator so GetRenderer can symbolise the result
 * afterwards.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.RepeatVictimisation;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
  [Guid("5E00062C-07D5-409a-9934-463A1699DEA7")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("CrimeAnalyst.GPRepeatVictimisationGeo")]
  class GPRepeatVictimisationGeo : IGPFunction
  {
    #region Constructor and Class Members

    /// <summary>
    /// Shared resource lookup; every display string, parameter name and error text in this class is
    /// read through it by section and key.
    /// </summary>
    private CAResourceManager _resourceManager = (CAResourceManager)CAResourceManager.Instance;

    private const string c_resources = "Geoprocessing";
    /// <summary>
    /// Field the renderer classifies on once the output exists; it must match a field that
    /// CARepeatVictimisationCreator writes.
    /// </summary>
    private const string c_countField = "Tot_Count";
    private const string c_resourcesRepeat = "Repeat";

    /// <summary>
    /// Template parameter array from CreateParameters, built lazily by Validate or ExecuteFunction
    /// on first use and then reused as the reference set for InternalValidate.
    /// </summary>
    private IArray _params;
    /// <summary>
    /// The parameter names come from resources in the constructor; lookups by name in Validate and
    /// ExecuteFunction depend on CreateParameters using these same strings.
    /// </summary>
    private readonly string _layerParamName;
    private readonly string _nearestSelectorParamName;
    private readonly string _clusterModelSelectorParamName;
    private readonly string _outputTableParamName;
    private readonly string _noRepeatsParamName;

    /// <summary>
    /// Set only by ExecuteFunction; it stays null until a run reaches the constructor call, so
    /// GetRenderer returns null before that.
    /// </summary>
    private CARepeatVictimisationCreator _repeatVictCreator;

    private IName _fullName;

    /// <summary>
    /// Settings captured at execution time so that GetRenderer, called later by the framework,
    /// builds its renderer with the same settings as the run.
    /// </summary>
    private CAApplicationSettings _appSettings;

    public GPRepeatVictimisationGeo()
    {
      // If any resource lookup fails, the error is shown and construction still finishes, leaving
      // the remaining readonly names and _fullName null.
      try
      {
        IGPFunctionFactory factory = new CAGPFunctionFactory();
        // The tool's function name is fetched from the package's function factory using the
        // resource-defined tool name.
        _fullName = (IName)factory.GetFunctionName(_resourceManager.GetResource(c_resources, "RepeatVictimGeo_Name"));

        _layerParamName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_InputLayerName");
        _nearestSelectorParamName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_NearestSelectorName");
        _clusterModelSelectorParamName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_ClusterModelSelectorName");
        _outputTableParamName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_OutputTableName");
        _noRepeatsParamName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_NoRepeatsName");
      }
      catch (Exception ex)
      {
        MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
    }

    /// <summary>
    /// Clean up the COM references
    /// </summary>
    ~GPRepeatVictimisationGeo()
    {
      // Drops the references to the COM objects when the instance is finalised.
      _fullName = null;
      _params = null;
    }

    #endregion

    #region IGPFunction Members

    public ESRI.ArcGIS.esriSystem.UID DialogCLSID
    {
      // Null means the framework's standard dialog is used rather than a custom one.
      get { return null; }
    }

    public string DisplayName
    {
      get
      {
        try
        {
          return _resourceManager.GetResource(c_resources, "RepeatVictimGeo_DisplayName");
        }
        catch (Exception ex)
        {
          // On a resource failure the error is shown and an empty display name is returned, so the
          // tool still loads.
          MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
          return "";
        }
      }
    }

    public void Execute(IArray paramvalues, ESRI.ArcGIS.esriSystem.ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
    {
      // All the work happens in ExecuteFunction; this is only the interface entry point.
      ExecuteFunction(paramvalues, trackcancel, envMgr, message);
    }

    public ESRI.ArcGIS.esriSystem.IName FullName
    {
      get
      {
        try
        {
          return _fullName;
        }
        catch (Exception ex)
        {
          MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
          return null;
        }						
      }
    }

    public object GetRenderer(IGPParameter pParam)
    {
      try
      {
        // A renderer is offered only for the output parameter, only when its type is a feature
        // class data element and only once a run has created the output.
        if (pParam.Name == _outputTableParamName)
        {
          if ((pParam.DataType is IDEFeatureClassType) && (_repeatVictCreator != null))
          {
            // Builds the renderer from the output feature class, classifying on the count field
            // with the settings captured during execution.
            return CARepeatVictimisationCreator.CreateRenderer(c_countField, (ITable)_repeatVictCreator.OutFeatureClass, _appSettings);
          }
        }

        return null;
      }
      catch (Exception ex)
      {
        MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        return null;
      }
    }

    public int HelpContext
    {
      get
      {
        return 2054; //Repeat Victim Address
      }
    }

    public string HelpFile
    {
      get
      {
        // Combines the install folder, a Help subfolder and the resource-named file, giving a path
        // of the form install\Help\file.
        string installDir = CAUtility.GetInstallPath();

        string helpDir = Path.Combine(installDir, "Help");
        string helpName = Path.Combine(helpDir, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
        return helpName;
      }
    }

    public bool IsLicensed()
    {
      // Licensing is delegated entirely to the package-wide licence check.
      return CAUtility.CheckLicence();
    }

    public string MetadataFile
    {
      get { return _resourceManager.GetResource(c_resources, "RepeatVictimGeo_MetaData"); }
    }

    public string Name
    {
      get
      {
        return _resourceManager.GetResource(c_resources, "RepeatVictimGeo_Name");
      }
    }

    public IArray ParameterInfo
    {
      get
      {
        try
        {
          // A new parameter array is built on each read, so callers never share the cached _params
          // template.
          return CreateParameters();
        }
        catch (Exception ex)
        {
          MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
          return null;
        }
      }
    }

    public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
    {
      // Runs on every dialog change with updateValues true, and from ExecuteFunction with
      // updateValues false. In the false case the output schema is not rebuilt and the proximity
      // value is left unchanged.
      IGPUtilities gpUtilities = new GPUtilitiesClass();

      //validate the parameter array - returns an IGPMessage
      IGPMessages gpErrors = null;

      try
      {
        CAApplicationSettings settings = GPUtility.LoadApplicationSettings(envMgr);

        //Get a full list of empty parameters
        if (_params == null)
        {
          _params = this.CreateParameters();
        }

        // First pass of the standard checks, comparing the current values against the template;
        // its result is what is returned if anything later throws.
        gpErrors = gpUtilities.InternalValidate(_params, paramvalues, updateValues, true, envMgr);

        IGPMessage gpMessage = (IGPMessage)gpErrors;

        ////////////////////////////
        // Get all the parameters //
        ////////////////////////////

        IGPParameter gpLayerParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
        // The input layer value decides below whether an output schema can be built; an empty
        // layer skips that step.
        IGPValue gpLayerValue = gpUtilities.UnpackGPValue(gpLayerParam);
        IGPParameterEdit gpLayerUpdate = (IGPParameterEdit)gpLayerParam;

        IGPParameter gpNearestSelectorParam = GPUtility.GetParameterByName(paramvalues, _nearestSelectorParamName);
        IGPValue gpNearestSelectorValue = gpUtilities.UnpackGPValue(gpNearestSelectorParam);
        // The proximity parameter's coded value domain is edited in place below, so the choices
        // offered depend on the cluster model flag.
        IGPCodedValueDomain proxCodedValueDomain = (IGPCodedValueDomain)gpNearestSelectorParam.Domain;

        //Decide whether to display the proximity box
        IGPParameter gpClusterModelSelectorParam = GPUtility.GetParameterByName(paramvalues, _clusterModelSelectorParamName);
        IGPValue gpClusterModelSelectorValue = gpUtilities.UnpackGPValue(gpClusterModelSelectorParam);
        
        //Enable/Disable the proximity text box
        IGPParameterEdit gpProximitySelectorUpdate = (IGPParameterEdit)gpNearestSelectorParam;
        // The cluster model selector is a boolean parameter, compared here by its text form.
        if (gpClusterModelSelectorValue.GetAsText() == "true")
        {
          // Cluster model on: the proximity list shrinks to the single not-required entry, its
          // value is reset to that entry when values may be updated, and the control is greyed
          // out.
          proxCodedValueDomain.Empty();
          proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NotRequired"), (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NotRequired"));
          if (updateValues)
          { gpProximitySelectorUpdate.Value = ((IGPCodedValueDomain)gpNearestSelectorParam.Domain).get_Value(0); }
          gpProximitySelectorUpdate.Enabled = false;
        }
        else
        {
          // Cluster model off: the list is rebuilt only while its first entry is still
          // not-required, that is, on the first pass after the cluster model was switched off or
          // after CreateParameters. Later passes keep the user's choice.
          if ((string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NotRequired") == ((IGPCodedValueDomain)gpNearestSelectorParam.Domain).get_Value(0).GetAsText())
          {
            proxCodedValueDomain.Empty();
            // The rebuilt list has the five distance choices and no not-required entry, so turning
            // the cluster model off forces a real distance. The first choice, Metre, becomes the
            // value when values may be updated.
            proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "Metre"), (string)_resourceManager.GetResource(c_resourcesRepeat, "Metre"));
            proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "10Metre"), (string)_resourceManager.GetResource(c_resourcesRepeat, "10Metre"));
            proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "100Metre"), (string)_resourceManager.GetResource(c_resourcesRepeat, "100Metre"));
            proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "Kilo"), (string)_resourceManager.GetResource(c_resourcesRepeat, "Kilo"));
            proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "10Kilo"), (string)_resourceManager.GetResource(c_resourcesRepeat, "10Kilo"));
            gpProximitySelectorUpdate.Domain = (IGPDomain)proxCodedValueDomain;
            if (updateValues)
            { gpProximitySelectorUpdate.Value = ((IGPCodedValueDomain)gpNearestSelectorParam.Domain).get_Value(0); }
          }
          string pvalue = gpNearestSelectorValue.GetAsText();
          bool check = (pvalue == ((string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NotRequired")));
          // The proximity control is enabled whenever the cluster model is off, whether or not the
          // list was rebuilt.
          gpProximitySelectorUpdate.Enabled = true;
        }

        // Stays null unless the output checks below fail. Index 4 is the output parameter, the
        // fifth one added in CreateParameters (layer, no-repeats, cluster model, proximity,
        // output).
        IGPMessage gpMessageOut = null; //this is the special message to replace the one at index 4 for the optional output class
        IGPParameter gpOutputFCSelection = GPUtility.GetParameterByName(paramvalues, _outputTableParamName);
        IGPParameterEdit gpOutputFCUpdate = (IGPParameterEdit)gpOutputFCSelection;

        // The output value is decoded as a table data element so its catalog path and field list
        // can be read and changed.
        IDataElement saveAsDE = (IDataElement)gpUtilities.DecodeDETable(gpOutputFCSelection.Value);


        // The output's field schema is written only when values may be updated and a layer is
        // chosen, so tools chained to this one can see the output fields before it runs.
        if (updateValues && !gpLayerValue.IsEmpty())
        { AddSchemaToOutput(gpLayerValue, gpUtilities, saveAsDE, gpOutputFCSelection, settings); }

        //check to see if the dialog has actually provided an input value
        if (gpOutputFCSelection.Value.GetAsText() != null &&
            gpOutputFCSelection.Value.GetAsText().Length > 0)
        {
          //if so we check to see if the output path is valid
          if (GPUtility.CheckOutputValue(ref saveAsDE, settings.DefaultDirectory) == false)
          {
            gpMessageOut = new GPMessageClass();
            gpMessageOut.Description = (string)_resourceManager.GetResource(c_resources, "PathIsNotValid");
            gpMessageOut.Type = ESRI.ArcGIS.Geodatabase.esriGPMessageType.esriGPMessageTypeWarning;
          }
          
          else
          {
            try
            {
              //Create a Catalog path
              IName parentName = gpUtilities.CreateParentFromCatalogPath(saveAsDE.CatalogPath);
              //Check the container type of the Catalog path
              CAUtility.CADataTypes geoDatabase = GPUtility.DetermineContainerType(parentName);

              //If not a geodatabase convert to a Shapefile Type
              if (geoDatabase == CAUtility.CADataTypes.None)
              {
                // The changed value is packed back into the parameter so the dialog and the second
                // validation pass see the shapefile form.
                gpUtilities.PackGPValue(GPUtility.ChangeOutputTypeToShapefile((IGPValue)saveAsDE), gpOutputFCSelection);
              }
            }
            catch
            {
              gpMessageOut = new GPMessageClass();
              gpMessageOut.Description = (string)_resourceManager.GetResource(c_resources, "ErrorOutFCInvalid");
              gpMessageOut.Type = ESRI.ArcGIS.Geodatabase.esriGPMessageType.esriGPMessageTypeWarning;
            }
          }
        }

        //Revalidate and replace the message with index 4
        gpErrors = gpUtilities.InternalValidate(_params, paramvalues, updateValues, true, envMgr);
        if (gpMessageOut != null)
        { gpErrors.Replace(4, gpMessageOut); }

        return gpErrors;
      }
      catch (Exception ex)
      {
        MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        // If an exception occurred, this returns the first pass's messages, or null if it failed
        // before that.
        return gpErrors;
      }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Builds the output field list from the input layer without creating any data, and packs it
    /// into the output parameter.
    /// </summary>
    private void AddSchemaToOutput(IGPValue gpLayerValue, IGPUtilities gpUtils, IDataElement saveAsDE, IGPParameter gpOutputFCParam, CAApplicationSettings appSettings)
    {
      object recordsetLayer;
      // The unpacked value may be a feature layer or a bare feature class; both cases are handled
      // below.
      GPUtility.GetLayerFromGPLayer(gpLayerValue, gpUtils, out recordsetLayer);

      CAUtility.CADataTypes geoDatabase = CAUtility.CADataTypes.None;
      // With no output path yet the container type stays None, so the fields are built as for a
      // non-geodatabase output.
      if (!((IGPValue)saveAsDE).IsEmpty())
      {
        IName parentName = gpUtils.CreateParentFromCatalogPath(saveAsDE.CatalogPath);
        geoDatabase = GPUtility.DetermineContainerType(parentName);
      }

      ISpatialReference spatRef;
      IFeatureClass inputFC;

      // Feature layers are unwrapped to their feature class so the spatial reference can be read
      // from the underlying dataset.
      if (recordsetLayer is IFeatureLayer)
      {
        inputFC = ((IFeatureLayer)recordsetLayer).FeatureClass;
        spatRef = ((IGeoDataset)inputFC).SpatialReference;
      }
      else
      {
        inputFC = (IFeatureClass)recordsetLayer;
        spatRef = ((IGeoDataset)inputFC).SpatialReference;
      }
 
      // A temporary creator with empty path, name and keyword, used only to produce the fields for
      // this input and container type.
      CARepeatVictimisationCreator repeatCreator =
      new CARepeatVictimisationCreator("", "", geoDatabase, "", recordsetLayer, appSettings, true);
      // The fields carry the input's spatial reference, so the output feature class matches the
      // input's coordinate system.
      IFields tmpFields = (IFields)repeatCreator.CreateFieldsForFeatureclass(spatRef, -1);

      ((IDETable)saveAsDE).Fields = tmpFields;
      // Packing the data element back is what makes the new field list visible on the output
      // parameter.
      gpUtils.PackGPValue((IGPValue)saveAsDE, gpOutputFCParam);
    }

    /// <summary>
    /// Parameters are added in a fixed order: input layer, no-repeats flag, cluster model flag,
    /// proximity selector, output feature class. Validate depends on the output being at index 4.
    /// </summary>
    private ESRI.ArcGIS.esriSystem.IArray CreateParameters()
    {
      IArray paramArray = null;
      try
      {
        paramArray = new ESRI.ArcGIS.esriSystem.ArrayClass();

        //
        //Point input layer
        //
        IGPParameterEdit gpPointLayerParam = new GPParameterClass();
        gpPointLayerParam.Name = _layerParamName;
        gpPointLayerParam.DisplayName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_InputLayerDisplayName");
        gpPointLayerParam.Enabled = true;
        gpPointLayerParam.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;
        gpPointLayerParam.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
        gpPointLayerParam.DataType = new GPFeatureLayerTypeClass() as IGPDataType;
        gpPointLayerParam.Value = new GPFeatureLayerClass() as IGPValue;

        IGPFeatureClassDomain pointLayerDomain = new GPFeatureClassDomainClass();
        // Only point and multipoint feature classes are accepted as input.
        pointLayerDomain.AddType(esriGeometryType.esriGeometryPoint);
        pointLayerDomain.AddType(esriGeometryType.esriGeometryMultipoint);
        gpPointLayerParam.Domain = pointLayerDomain;

        paramArray.Add(gpPointLayerParam);

        //
        //Remove duplicates
        //
        IGPParameterEdit gpNoRepeatLocsParam = new GPParameterClass();
        gpNoRepeatLocsParam.Name = _noRepeatsParamName;
        gpNoRepeatLocsParam.DisplayName = _resourceManager.GetResource(c_resources, "RepeatVictimGeo_NoRepeatsDisplayName");
        gpNoRepeatLocsParam.Enabled = true;
        gpNoRepeatLocsParam.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;
        gpNoRepeatLocsParam.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
        gpNoRepeatLocsParam.DataType = new GPBooleanTypeClass() as IGPDataType;

        // These two boolean objects are shared by the no-repeats and cluster model domains, so
        // both lists offer the same true and false values.
        IGPBoolean gpBooleanTrue = new GPBooleanClass();
        IGPBoolean gpBooleanFalse = new GPBooleanClass();
        gpBooleanTrue.Value = true;
        gpBooleanFalse.Value = false;
        // The no-repeats flag defaults to false.
        gpNoRepeatLocsParam.Value = gpBooleanFalse as IGPValue;

        IGPCodedValueDomain repeatLocDomain = new GPCodedValueDomainClass();
        repeatLocDomain.AddCode(gpBooleanTrue, (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_RepeatLocationsTrue"));
        repeatLocDomain.AddCode(gpBooleanFalse, (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_RepeatLocationsFalse"));

        gpNoRepeatLocsParam.Domain = repeatLocDomain;

        paramArray.Add(gpNoRepeatLocsParam);

        //
        //Nearest neighbour / cluster model
        //
        IGPParameterEdit gpClusterModelSelectorParam = new GPParameterClass();
        gpClusterModelSelectorParam.Name = _clusterModelSelectorParamName;

        string tempClusterModelOptionName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_ClusterModelSelectorDisplayName");
        gpClusterModelSelectorParam.DisplayName = tempClusterModelOptionName;

        gpClusterModelSelectorParam.Enabled = true;
        gpClusterModelSelectorParam.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;
        gpClusterModelSelectorParam.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
        gpClusterModelSelectorParam.DataType = new GPBooleanTypeClass() as IGPDataType;

        IGPCodedValueDomain clusterModelSelectorType = new GPCodedValueDomainClass();
        clusterModelSelectorType.AddCode(gpBooleanTrue, (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_ClusterModelOption1Text"));
        clusterModelSelectorType.AddCode(gpBooleanFalse, (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_ClusterModelOption2Text"));

        gpClusterModelSelectorParam.Domain = clusterModelSelectorType;

        UID clusterModelSelectorCLSID = new UIDClass();
        clusterModelSelectorCLSID.Value = "CrimeAnalyst.CAGPClusterModelOption";
        // A custom control, identified by its ProgID, draws the cluster model selector instead of
        // the default boolean widget.
        gpClusterModelSelectorParam.ControlCLSID = clusterModelSelectorCLSID;

        // The first code added is true, so the cluster model is on by default, and the proximity
        // selector therefore starts in its not-required state.
        gpClusterModelSelectorParam.Value = clusterModelSelectorType.get_Value(0);

        paramArray.Add(gpClusterModelSelectorParam);

        //
        //Proximity Selector
        //
        IGPParameterEdit gpNearestSelectorParam = new GPParameterClass();
        gpNearestSelectorParam.Name = _nearestSelectorParamName;

        string tempNearestOptionName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NearestSelectorDisplayName");
        gpNearestSelectorParam.DisplayName = tempNearestOptionName;

        gpNearestSelectorParam.Enabled = true;
        gpNearestSelectorParam.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;
        gpNearestSelectorParam.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput;
        gpNearestSelectorParam.DataType = new GPStringTypeClass() as IGPDataType;

        IGPCodedValueDomain proxCodedValueDomain = new GPCodedValueDomainClass();
        // The initial list holds not-required followed by the five distances. Validate replaces it
        // with either the single not-required entry or the five distances alone.
        proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NotRequired"), (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_NotRequired"));
        proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "Metre"), (string)_resourceManager.GetResource(c_resourcesRepeat, "Metre"));
        proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "10Metre"), (string)_resourceManager.GetResource(c_resourcesRepeat, "10Metre"));
        proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "100Metre"), (string)_resourceManager.GetResource(c_resourcesRepeat, "100Metre"));
        proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "Kilo"), (string)_resourceManager.GetResource(c_resourcesRepeat, "Kilo"));
        proxCodedValueDomain.AddStringCode((string)_resourceManager.GetResource(c_resourcesRepeat, "10Kilo"), (string)_resourceManager.GetResource(c_resourcesRepeat, "10Kilo"));

        gpNearestSelectorParam.Domain = (IGPDomain)proxCodedValueDomain;
        gpNearestSelectorParam.Value = proxCodedValueDomain.get_Value(0);

        // Declaring the dependency makes the framework revalidate the proximity selector when the
        // cluster model choice changes.
        gpNearestSelectorParam.AddDependency(_clusterModelSelectorParamName);

        paramArray.Add(gpNearestSelectorParam);

        //
        //Output Feature Class
        //
        IGPParameterEdit gpOutputFCParam = new GPParameterClass();
        gpOutputFCParam.Name = _outputTableParamName;

        string tempOutFCName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimGeo_OutputTableDisplayName");
        gpOutputFCParam.DisplayName = tempOutFCName;

        gpOutputFCParam.Enabled = true;
        gpOutputFCParam.ParameterType = ESRI.ArcGIS.Geoprocessing.esriGPParameterType.esriGPParameterTypeRequired;
        gpOutputFCParam.Direction = ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionOutput;
        gpOutputFCParam.DataType = new DEFeatureClassTypeClass();
        // The output starts as an empty feature class data element; Validate later fills in its
        // schema and may change it to a shapefile.
        gpOutputFCParam.Value = new DEFeatureClassClass();

        paramArray.Add(gpOutputFCParam);

        return paramArray;
      }
      finally
      {
        // Clearing the local in finally does not change the returned reference, because the return
        // value is taken before finally runs.
        paramArray = null;
      }
    }

    /// <summary>
    /// Runs a validation without value updates, then gathers the inputs, creates the output class
    /// and runs the dissolve. Cancellation is checked between each stage, and every failure is
    /// reported as an error message rather than thrown.
    /// </summary>
    private void ExecuteFunction(IArray paramvalues, ESRI.ArcGIS.esriSystem.ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
    {
      //validate the parameter array - returns an IGPMessage
      IGPMessages gpErrors = null;
      IGPMessage gpMessage = null;
      IGPUtilities gpUtilities = new GPUtilitiesClass();

      IDataElement saveAsDE;

      IGPParameter gpLayerParam;
      IGPValue gpLayerValue;

      IGPValue gpOutputFCValue;
      IGPParameter gpOutputFCParam;
      IGPParameter gpClusterModelSelectorParam;
      IGPValue gpClusterModelSelectorValue;
      IGPParameter gpNearestSelectorParam;
      IGPValue gpNearestSelectorValue;
      IGPParameter gpNoRepeatsParam;
      IGPValue gpNoRepeatsValue;

      try
      {
        CAApplicationSettings settings = GPUtility.LoadApplicationSettings(envMgr);
        // Stored for GetRenderer, which the framework calls after execution.
        _appSettings = settings;

        //Get a full list of empty parameters
        if (_params == null)
        {
          _params = this.CreateParameters();
        }

        // Validation with updateValues false, so the output schema and the proximity value are
        // left as the caller supplied them.
        gpErrors = this.Validate(paramvalues, false, envMgr);
        gpMessage = (IGPMessage)gpErrors;

        //if errors return
        if (gpMessage.IsError())
        {
          message.Add(gpMessage);
          return;
        }

        // trackcancel can be null, so every cancellation check guards for it first.
        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }

        //////////
        //Input //
        //////////
        gpLayerParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
        gpLayerValue = gpUtilities.UnpackGPValue(gpLayerParam);

        object recordsetObject;
        object GPLayerObject;
        // This overload also yields the geoprocessing layer object, which is not used further
        // here.
        GPUtility.GetLayerFromGPLayer(gpLayerValue, gpUtilities, out recordsetObject, out GPLayerObject);

        IGeoDataset geoData;
        if (recordsetObject is IFeatureLayer)
        {
          geoData = (IGeoDataset)((IFeatureLayer)recordsetObject).FeatureClass;
        }
        else
        {
          geoData = (IGeoDataset)recordsetObject;
        }
        //Create the Coordinate Systems
        ISpatialReference spatialRef = geoData.SpatialReference;

        //////////
        //Output//
        //////////
        gpOutputFCParam = GPUtility.GetParameterByName(paramvalues, _outputTableParamName);
        gpOutputFCValue = gpUtilities.UnpackGPValue(gpOutputFCParam);
        IDETable outputTable = (IDETable)gpOutputFCValue;

        //Get value from the Cluster Model Option Selector
        gpClusterModelSelectorParam = GPUtility.GetParameterByName(paramvalues, _clusterModelSelectorParamName);
        gpClusterModelSelectorValue = gpUtilities.UnpackGPValue(gpClusterModelSelectorParam);
        IGPBoolean clusterModelValue = (IGPBoolean)gpClusterModelSelectorValue;
        // When true, the proximity value is the not-required entry set by Validate; the creator
        // receives it as text either way.
        bool performClusterModel = clusterModelValue.Value;

        //Get the search proximity area
        gpNearestSelectorParam = GPUtility.GetParameterByName(paramvalues, _nearestSelectorParamName);
        gpNearestSelectorValue = gpUtilities.UnpackGPValue(gpNearestSelectorParam);

        //Remove duplicates
        gpNoRepeatsParam = GPUtility.GetParameterByName(paramvalues, _noRepeatsParamName);
        gpNoRepeatsValue = gpUtilities.UnpackGPValue(gpNoRepeatsParam);
        IGPBoolean noRepeatsValue = (IGPBoolean)gpNoRepeatsValue;
        bool removeRepeatLocations = noRepeatsValue.Value;

        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }

        message.AddMessage((string)_resourceManager.GetResource(c_resources, "Analysing"));
        // Deals with an existing dataset at the output path according to the environment's
        // overwrite setting, before anything is created.
        GPUtility.CheckForFCOverwrite(envMgr, gpOutputFCValue, gpUtilities);

        saveAsDE = (IDataElement)gpOutputFCValue;

        //determine if shape or geodatabase output
        IName ouputDirectory = gpUtilities.CreateParentFromCatalogPath(saveAsDE.CatalogPath);

        // The configuration keyword environment setting is passed through to the creator for
        // output creation.
        string configKeyword = envMgr.FindEnvironment("configKeyword").Value.GetAsText();

        // The creator is kept in a field because GetRenderer later reads its OutFeatureClass.
        _repeatVictCreator = new CARepeatVictimisationCreator(saveAsDE.GetPath(), saveAsDE.Name,
          GPUtility.DetermineContainerType(ouputDirectory), configKeyword,
          recordsetObject, settings, true);

        // The output class must exist before SpatialDissolve runs, because the dissolve writes its
        // results into it.
        _repeatVictCreator.CreateOutputClass();

        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }

        //
        //Perform work
        //
        IFeatureSelection selection = null;

        // A null selection is passed by reference. The proximity is passed as its display text,
        // one of the five distance entries or not-required.
        _repeatVictCreator.SpatialDissolve(
          ref selection,
          performClusterModel, gpNearestSelectorValue.GetAsText(), spatialRef,
          removeRepeatLocations, false);

        if (trackcancel != null)
        {
          if (!trackcancel.Continue())
            return;
        }
      }
      catch (System.ArgumentException ex)
      {
        // Known argument, core and tool exceptions are reported by message only; any other
        // exception is reported with its full text, including the stack trace.
        message.AddError(2, ex.Message);
      }
      catch (CACoreException ex)
      {
        message.AddError(2, ex.Message);
      }
      catch (Tools.CAToolsException ex)
      {
        message.AddError(2, ex.Message);
      }
      catch (Exception ex)
      {
        message.AddError(2, ex.ToString());
      }
      finally
      {
        gpErrors = null;
        gpMessage = null;

        gpLayerParam = null;
        gpLayerValue = null;
        gpOutputFCParam = null;

        gpUtilities = null;

        saveAsDE = null;

        gpOutputFCValue = null;
      }
    }

    #endregion
  }
}
