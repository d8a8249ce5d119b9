/*
 * Runs a geoprocessing tool that takes a crime layer and an administrative-area layer and writes
 * the results to a new feature class or, when the output-type parameter is true, a table. During
 * validation with updateValues set, once both input layers have values, AddSchemaToOutput builds a
 * throwaway CACrimeCountsProcessor only to compute the output fields and packs them onto the
 * save-as parameter. These messages are then merged with the standard internal validation. Execute
 * validates again and turns the transfer-fields table into CarryField entries. It then builds a
 * fresh processor in the shared _processor field, creates the output, has the processor fill it
 * from the crime layer, and checks for cancellation between each of these steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.CrimeCounts
{
    /// <summary>
    /// The fixed GUID and ProgId identify this class to COM, and ClassInterfaceType.None exposes
    /// only the interfaces it implements rather than a generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("DFF5EF43-BA35-4ca5-93E8-AEBF43713CFF")]
    [ProgId("CrimeAnalyst.GPCrimeCountsSimple")]
    public class GPCrimeCountsSimple : GPCrimeCountsBase
    {
        #region Constructor

        /// <summary>
        /// Default Class Constructor for GPCrimeCountsSimple.
        /// </summary>
        public GPCrimeCountsSimple()
        {
            try
            {
                // The tool name comes from resources and is resolved through the function factory.
                // If either step throws, construction still finishes with _fullName unassigned,
                // and the error is only shown in a message box.
                IGPFunctionFactory factory = new CAGPFunctionFactory();
                _fullName = (IName)factory.GetFunctionName(_resourceManager.GetResource(c_resources, "CrimeCountsSimple_Name"));
            }
            catch (Exception ex)
            {
                // This is an interactive dialog, so an error here blocks until the user dismisses
                // it.
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }
        #endregion

        #region Overriden Class Methods

        /// <summary>
        /// DisplayName property
        /// The value that is returned is the name of the script tool as it is seen in the ArcToolBox
        /// </summary>
        public override string DisplayName
        {
            get
            {
                try
                {
                    // DisplayName shows errors in a message box and returns an empty string
                    // instead of throwing.
                    return _resourceManager.GetResource(c_resources, "CrimeCountsSimple_DisplayName");
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
            }
        }

        /// <summary>
        /// MetadataFile property
        /// </summary>
        public override string MetadataFile
        {
            get
            {
                // Unlike DisplayName, a resource lookup failure here propagates to the caller.
                return _resourceManager.GetResource(c_resources, "CrimeCountsSimple_MetaData");
            }
        }

        /// <summary>
        /// Name property
        /// This name must be unique, since this is the GUID used for the GPFunction and GPFunctionFactory.
        /// </summary>
        public override string Name
        {
            get
            {
                // This uses the same resource key as the constructor, so Name matches the name
                // resolved into _fullName.
                return _resourceManager.GetResource(c_resources, "CrimeCountsSimple_Name");
            }
        }
        #endregion

        #region Overriden Class Methods

        // ValidateValues
        // Custom function to validate the value. If the default validation is not enough this function
        // can be implemented to validate the tool.
        protected override IGPMessages ValidateValues(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // These locals are nulled in the finally block once the result has been captured for
            // return.
            IGPMessages gpMessages = null;
            IGPMessages internalValidationMessages = null;
            IGPUtilities gpUtils = new GPUtilitiesClass();

            try
            {

                // Load the application settings. Needed for stuff like tolerances, number of dec places, etc.
                CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

                // Base validation runs first, and its messages are kept so they can be merged with
                // the internal validation below.
                gpMessages = base.ValidateValues(paramvalues, updateValues, envMgr);

                //we need to add the completed feature column list to the output parameter.
                if (updateValues)
                {
                    // The dictionary is keyed by parameter name. The output-type boolean decides
                    // the schema: true builds table fields, false builds feature class fields.
                    Dictionary<string, IGPValue> valuesDict = GPUtility.ExtractParameterValues(paramvalues, gpUtils, envMgr);
                    bool saveAsTable = ((IGPBoolean)valuesDict[_outputTypeParamName]).Value;


                    // The output schema can only be derived once both input layers are set. Until
                    // then the save-as parameter is left without fields.
                    if (!valuesDict[_layerParamName].IsEmpty() && !valuesDict[_adminAreasLayerParamName].IsEmpty())
                    {
                        // As a side effect, AddSchemaToOutput replaces the shared _processor, and
                        // Execute later replaces it again.
                        AddSchemaToOutput(gpUtils, valuesDict, saveAsTable, appSettings, paramvalues);
                    }
                }
                //Accesses the GPUtilities class is how any normal geoprocessing tool will validate itself
                internalValidationMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);
                
                //This will merge the tool validation messages with the custom function's.
                if (gpMessages != null)
                {
                    // The merge runs only if base validation produced messages. Otherwise the
                    // internal validation messages are returned unchanged.
                    internalValidationMessages = GPUtility.MergeGPMessages(internalValidationMessages, gpMessages, paramvalues.Count);
                }

                return internalValidationMessages;

            }
            finally
            {
                // Nulling locals here does not affect the value already being returned from the
                // try block.
                gpMessages = null;
                internalValidationMessages = null;
                gpUtils = null;

            }
        }

        // Execute
        // Custom code for what the function is suppose to do. Also a good place to return values
        // calculated from your function.
        public override void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            IGPMessages gpMessages;
            IGPMessage gpMessage;
            IGPUtilities gpUtils = new GPUtilitiesClass();
            IGPParameter layerParam;
            IGPValue layerValue;
            IGPParameter adminAreasLayerParam;
            IGPValue adminAreasLayerValue;
            IGPParameter transferFieldsParam;
            IGPValueTable transferFieldsValue;
            IGPParameter saveAsTableParam;
            IGPValue saveAsTableValue;
            IGPParameter outputLayerParam;
            try
            {
                // Load the application settings. Needed for stuff like tolerances, number of dec places, etc.
                CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

                // Parameters are created lazily because validation relies on _params being
                // populated.
                if (_params == null)
                {
                    _params = CreateParameters();
                }

                // Validate parameters
                gpMessages = Validate(paramvalues, false, envMgr);
                // The returned message set is also treated as a single IGPMessage, so IsError
                // reports on the validation as a whole. Execute stops before any output is created
                // if validation failed.
                gpMessage = (IGPMessage)gpMessages;
                if (gpMessage.IsError())
                {
                    message.Add(gpMessage);
                    return;
                }

                // Unpack parameters and build CarryFields list
                layerParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
                layerValue = gpUtils.UnpackGPValue(layerParam);
                // variable for the crime layer being used
                object layer;
                // This overload gives only the crime layer object, which is passed untouched to
                // ProcessCrimeCounts later.
                GPUtility.GetLayerFromGPLayer(layerValue, gpUtils, out layer);

                adminAreasLayerParam = GPUtility.GetParameterByName(paramvalues, _adminAreasLayerParamName);
                adminAreasLayerValue = gpUtils.UnpackGPValue(adminAreasLayerParam);
                transferFieldsParam = GPUtility.GetParameterByName(paramvalues, _transferFieldsParamName);
                transferFieldsValue = gpUtils.UnpackGPValue(transferFieldsParam) as IGPValueTable;

                // Carry CarryFields.
                List<CarryField> carryFields = new List<CarryField>();
                CarryField carryField;

                object layerFields;
                // variable for the admin area being used
                object adminArea;
                // This overload also returns the admin-area field collection: ITableFields when
                // the input is a layer, IFields otherwise. The carry-field lookup below branches
                // on that type.
                GPUtility.GetLayerFromGPLayer(adminAreasLayerValue, gpUtils, out adminArea, out layerFields);

                // Each row's first column holds a field name, and its index is found by alias in
                // the admin-area fields. For example, a table with rows "NAME" and "ZONE" yields
                // two CarryFields in that order.
                for (int x = 0; x < transferFieldsValue.RecordCount; ++x)
                {
                    carryField = new CarryField();
                    carryField.oldFieldName = transferFieldsValue.GetValue(x, 0).GetAsText();
                    //if it is a layer then...
                    if (layerFields is ITableFields)
                    {
                        carryField.oldFieldIndex = CAUtility.FindFieldByAlias((ITableFields)layerFields, transferFieldsValue.GetValue(x, 0).GetAsText());
                    }
                    else
                    {
                        carryField.oldFieldIndex = CAUtility.FindFieldByAlias((IFields)layerFields, transferFieldsValue.GetValue(x, 0).GetAsText());
                    }
                    carryFields.Add(carryField);
                }

                // Save as parameter
                outputLayerParam = GPUtility.GetParameterByName(paramvalues,_outputTypeParamName);
                // The output-type parameter decides whether the processor is built for a table or
                // a feature class.
                bool saveAsTable = ((IGPBoolean)gpUtils.UnpackGPValue(outputLayerParam)).Value;

                saveAsTableParam = GPUtility.GetParameterByName(paramvalues,_saveAsParamName);
                saveAsTableValue = gpUtils.UnpackGPValue(saveAsTableParam);
                // The environment manager is also used as the geoprocessor settings object, which
                // the overwrite check needs.
                CheckForOverwrite((IGeoProcessorSettings)envMgr, saveAsTableValue, gpUtils);

                IDataElement dataElement = (IDataElement)saveAsTableValue;
                // The parent of the output's catalog path is resolved so the processor knows what
                // kind of container it will write into.
                IName parentContainer = gpUtils.CreateParentFromCatalogPath(dataElement.CatalogPath);

                // Get configuration file keyword.
                string configKeyword = envMgr.FindEnvironment("configKeyword").Value.GetAsText();

                // Create the CrimeCounts Processor that will do the work
                if (!saveAsTable)
                {
                    // The feature class output gets the spatial reference and XY domain from the
                    // application settings. The table constructor below takes neither.
                    _processor = new CACrimeCountsProcessor(carryFields, dataElement.GetPath(), dataElement.Name,
                                                            appSettings.SpatialReference,
                                                            appSettings.XYDomain,
                                                            GPUtility.DetermineContainerType(parentContainer),
                                                            configKeyword,
                                                            adminArea);
                }
                else
                {
                    _processor = new CACrimeCountsProcessor(carryFields, dataElement.GetPath(), dataElement.Name,
                                                            GPUtility.DetermineContainerType(parentContainer),
                                                            configKeyword,
                                                            adminArea);

                }
                // The tracker is handed to the processor so cancellation can be checked while it
                // works, not only between the steps here.
                _processor.CancelTracker = trackcancel;

                //Check for cancelation before creating any output
                if (trackcancel != null && !trackcancel.Continue())
                {
                    // Emptying the output value before aborting means no output path is reported
                    // for the cancelled run.
                    saveAsTableValue.Empty();

                    message.AddAbort(_resourceManager.GetResource(c_resources, "FunctionCancelled"));
                    return;
                }

                // Create output
                _processor.CreateOutputClass();

                //Check for cancelation after creating output
                if (trackcancel != null && !trackcancel.Continue())
                {
                    saveAsTableValue.Empty();

                    message.AddAbort(_resourceManager.GetResource(c_resources, "FunctionCancelled"));
                    return;
                }

                if (saveAsTable)
                {
                    message.AddMessage(_resourceManager.GetResource("CrimeAnalyst2", "TableCreated"));
                }
                else
                {
                    message.AddMessage(_resourceManager.GetResource("CrimeAnalyst2", "FCCreated"));
                }

                // Progress messages are added around the processing call so the user sees when the
                // long step starts and ends.
                message.AddMessage(_resourceManager.GetResource("CrimeAnalyst2", "Processing"));

                // Calculate crimes
                _processor.ProcessCrimeCounts(layer);

                //Check for cancelation after processing
                if (trackcancel != null && !trackcancel.Continue())
                {
                    saveAsTableValue.Empty();

                    message.AddAbort(_resourceManager.GetResource(c_resources, "FunctionCancelled"));
                    return;
                }

                message.AddMessage(_resourceManager.GetResource("CrimeAnalyst2", "ProcessingComplete"));

                //Pack output on parameter
                base.Execute(paramvalues, trackcancel, envMgr, message);

            }
            catch (ArgumentException argEx)
            {
                // All handled errors use code 2. The three known exception types report only their
                // message, while any other exception reports its full ToString text, including the
                // stack trace.
                message.AddError(2, argEx.Message);
            }
            catch (CACoreException coreEx)
            {
                message.AddError(2, coreEx.Message);
            }
            catch (CAToolsException toolsEx)
            {
                message.AddError(2, toolsEx.Message);
            }
            catch (Exception ex)
            {
                message.AddError(2, ex.ToString());
            }
            finally
            {
                // Every COM-facing local is released on both the success and the failure paths.
                gpMessages = null;
                gpMessage = null;
                gpUtils = null;
                layerParam = null;
                layerValue = null;
                adminAreasLayerParam = null;
                adminAreasLayerValue = null;
                transferFieldsParam = null;
                transferFieldsValue = null;
                outputLayerParam = null;
                saveAsTableParam = null;
                saveAsTableValue = null;
            }
        }


        // CreateParameters
        // used to build a parameter array that will be set as the function parameters
        // this is only called if _params is null (so each time the tool is opened).
        protected override IArray CreateParameters()
        {
            try
            {
                // No parameters are added beyond the base set, so this tool shares the base
                // parameter list.
                IArray gpParameters = base.CreateParameters();

                return gpParameters;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // On failure the error is shown and null is returned, which leaves _params null
                // for the callers that assign it.
                return null;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// This method adds all the administrative areas fields to the output parameter in the validate method.
        /// </summary>
        /// <param name="gpUtils"></param>
        /// <param name="valuesDict"></param>
        /// <param name="saveAsTable"></param>
        /// <param name="appSettings"></param>
        /// <param name="paramvalues"></param>
        private void AddSchemaToOutput(IGPUtilities gpUtils, Dictionary<string, IGPValue> valuesDict,
                                                 bool saveAsTable, CAApplicationSettings appSettings, IArray paramvalues)
        {
            object layer, layerfields;
            // Only the admin-area layer and its fields are needed to derive the output schema; the
            // crime layer is not read here.
            GPUtility.GetLayerFromGPLayer(valuesDict[_adminAreasLayerParamName], gpUtils, out layer, out layerfields);
            IDataElement parentContainer = (IDataElement)valuesDict[_saveAsParamName];

            // When the save-as value is empty, the container type stays at its zero enum value and
            // is passed to the processor as such.
            ZALLETIA.CrimeAnalyst.Core.CAUtility.CADataTypes parent = 0;
            IName thisContainer;

            if (!valuesDict[_saveAsParamName].IsEmpty())
            {
                thisContainer = gpUtils.CreateParentFromCatalogPath(parentContainer.CatalogPath);
                parent = GPUtility.DetermineContainerType(thisContainer);
            }

            // The carry fields come from the static base helper, which reads the same
            // transfer-fields table Execute walks by hand.
            List<CarryField> carryFields = GPCrimeCountsBase.GetCarryFields(valuesDict[_transferFieldsParamName], layerfields);

            if (!saveAsTable)
            {
                // Path, name and configKeyword are empty because this processor only builds field
                // definitions and writes no output.
                _processor = new CACrimeCountsProcessor(carryFields, "", "",
                                                        appSettings.SpatialReference,
                                                        appSettings.XYDomain,
                                                        parent, "", layer);
            }
            else
            {
                _processor = new CACrimeCountsProcessor(carryFields, "", "",
                                                        parent, "", layer);
            }

            // Simple is set on this schema-building processor before the field definitions are
            // created.
            _processor.Simple = true;

            object layerFieldsObj;
            ISpatialReference layerspatialref;
            // A feature layer is cast to ITableFields directly, and its spatial reference comes
            // from the layer's feature class. Any other object is treated as a feature class and
            // supplies its own Fields.
            if (layer is IFeatureLayer)
            {
                layerFieldsObj = (ITableFields)layer;
                IDisplayTable displaytable = (IDisplayTable)layer;
                IFeatureClass featureclass = ((IFeatureLayer)layer).FeatureClass;
                layerspatialref = ((IGeoDataset)featureclass).SpatialReference;
            }
            else
            {
                IFeatureClass featureclass = (IFeatureClass)layer;
                layerspatialref = ((IGeoDataset)featureclass).SpatialReference;
                layerFieldsObj = featureclass.Fields;
            }
            IFields fields;

            // Feature class output needs the admin-area spatial reference for its field
            // definitions, while table output uses only the source fields.
            if (!saveAsTable)
            {
                fields = _processor.CreateFieldsForFeatureclass(layerFieldsObj, layerspatialref, -1);
            }
            else
            {
                fields = _processor.CreateFieldsForTable(layerFieldsObj);
            }

            ((IDETable)parentContainer).Fields = fields;

            // The modified value is packed back into the save-as parameter so the updated schema
            // is visible after validation returns.
            gpUtils.PackGPValue((IGPValue)parentContainer, GPUtility.GetParameterByName(paramvalues, _saveAsParamName));
        }
        #endregion
    }
}
