/*
 * Defines a COM geoprocessing tool that reads a feature layer, a two-column table of field names
 * with exclude-nulls flags, a record-output option with a count, and an output table, then hands
 * them to CARepeatVictimisationCreator to build and fill that table. The host asks ParameterInfo
 * for definitions built by CreateParameters, calls Validate as values change, and calls Execute,
 * which re-runs Validate before doing any work. Validate rebuilds the field choice list from the
 * layer, checks the count against the chosen option, and sets the output table's schema through
 * AddSchemaToOutput. Parameter names and option texts are loaded once in the constructor and
 * matched as plain strings in both Validate and ExecuteFunction. The parameter array is built
 * lazily into _params, and repeatVictCreator is replaced by both AddSchemaToOutput and
 * ExecuteFunction.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Tools.RepeatVictimisation;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
    /// <summary>
    /// These attributes give the class its COM identity, and the ProgId is the name the function is
    /// registered under, so changing either changes how the class is found through COM.
    /// </summary>
    [Guid("764CF352-5383-4743-8AAD-C91B67E0A7EE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CrimeAnalyst.GPRepeatVictimisationAtt")]  
    class GPRepeatVictimisationAtt : IGPFunction
    {
        /// <summary>
        /// Resource section used for most text lookups here; a few lookups use the "CrimeAnalyst"
        /// or "CrimeAnalyst2" sections instead.
        /// </summary>
        private const string c_resources = "Geoprocessing";

        /// <summary>
        /// Parameter definitions built once by CreateParameters and reused by Validate and
        /// ExecuteFunction as the template passed to InternalValidate.
        /// </summary>
        private IArray _params = null;

        #region CA Tool GP Parameters
        /// <summary>
        /// The five parameter names below are assigned to the parameters in CreateParameters and
        /// looked up again by GetParameterByName, so both sides always read the same field values.
        /// </summary>
        private readonly string _layerParamName;
        private readonly string _fieldParamName;
        private readonly string _outputRecordsSelectorParamName;
        private readonly string _numberOfRecordsParamName;
        private readonly string _outputTableParamName;
        #endregion 

        #region Text for okOnly output records Selector
        /// <summary>
        /// Each option text serves as both the stored code and the shown label in the selector
        /// domain. ExecuteFunction maps option 1 to OffenderOnly, option 2 to NumberOfRecords and
        /// any other text to AllRecords, and Validate disables the record count for option 3.
        /// </summary>
        private readonly string _option1Text;
        private readonly string _option2Text;
        private readonly string _option3Text;
        #endregion

        /// <summary>
        /// Replaced on every schema refresh in AddSchemaToOutput, where it is built with an empty
        /// path and name, and again in ExecuteFunction, where it is built for the real output.
        /// </summary>
        private CARepeatVictimisationCreator repeatVictCreator;
        /// <summary>
        /// Set once in the constructor from the function factory and returned by FullName.
        /// </summary>
        private IName _fullName = null;
  
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Constructor
        /// </summary>
        public GPRepeatVictimisationAtt()
        {

            // The factory is asked for the function name under the same resource key that the Name
            // property returns, so the name object and the tool name share one resource entry.
            IGPFunctionFactory functionFactory = new GeoprocessingFactory.CAGPFunctionFactory();
            this._fullName = (IName)functionFactory.GetFunctionName((string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_Name"));
            _layerParamName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_InputLayerName");
            _fieldParamName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_FieldsName");
            _outputRecordsSelectorParamName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_OutputRecordsSelectorName");
            _numberOfRecordsParamName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_OutputRecordsNumberName");
            _outputTableParamName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_OutputTableName");
            _option1Text = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_RecordsOption1Text");
            _option2Text = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_RecordsOption2Text");
            _option3Text = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_RecordsOption3Text");
        }

        ~GPRepeatVictimisationAtt()
        {
            if (_fullName != null)
                _fullName = null;
            if (_params != null)
                _params = null;
        }

        #region IGPFunction Implementations
        /// <summary>
        /// Returns null, so no custom dialog class is named for this tool.
        /// </summary>
        public ESRI.ArcGIS.esriSystem.UID DialogCLSID
        {
            get { return null; }
        }

        /// <summary>
        /// DisplayName
        /// </summary>
        public string DisplayName
        {
            get
            {
                try
                {
                    // If the resource lookup throws, the exception is shown in a message box and
                    // an empty display name is returned rather than propagating the error to the
                    // host.
                    return (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_DisplayName");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    return "";
                }
            }
        }
  
        /// <summary>
        /// FullName
        /// </summary>
        public IName FullName
        {
            get
            {
                try
                {
                    // Returns the name object cached by the constructor; this line cannot throw,
                    // so the catch below is never reached by it.
                    return this._fullName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// HelpContext
        /// </summary>
        public int HelpContext
        {
            get { return 2054; }
        }

        /// <summary>
        /// HelpFile
        /// </summary>
        public string HelpFile
        {
            get
            {
                // The path is built as install directory, then a "Help" subfolder, then the file
                // name from the "CrimeAnalyst" section; for an install at C:\App with a help file
                // named x.chm this gives C:\App\Help\x.chm.
                string installDir = CAUtility.GetInstallPath();
                string helpFileDir = Path.Combine(installDir, "Help");
                string helpFile = Path.Combine(helpFileDir, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
                return helpFile;
            }
        }

        /// <summary>
        /// IsLicensed
        /// </summary>
        public bool IsLicensed()
        {
            // Licensing is decided entirely by CAUtility; this method adds no checks of its own.
            return CAUtility.CheckLicence();
        }

        /// <summary>
        /// MetadataFile
        /// </summary>
        public string MetadataFile
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_MetaData");
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return (string)this._resourceManager.GetResource(c_resources, "RepeatVictimAtt_Name");
            }
        }

        /// <summary>
        /// ParameterInfo
        /// </summary>
        public IArray ParameterInfo
        {
            get
            {
                try
                {
                    // Builds a fresh parameter array on every read, unlike Validate and
                    // ExecuteFunction, which build it once and keep it in _params. On failure the
                    // error is shown and null is returned.
                    return CreateParameters();
                }
                catch (Exception ex)
                {
                    MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)this._resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
            }
        }


        /// <summary>
        /// ExecuteFunction
        /// </summary>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            // All errors raised during execution are caught inside ExecuteFunction and reported
            // through message, so none escape to the caller.
            this.ExecuteFunction(paramvalues, trackcancel, envMgr, message);
        }

        /// <summary>
        /// GetRenderer
        /// </summary>
        public object GetRenderer(IGPParameter pParam)
        {
            try
            {
                // No custom renderer is supplied for any parameter.
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)this._resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            };
        }

        /// <summary>
        /// Validate
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // Runs three checks in turn: the record count against the selected option, the field
            // table against the layer's field list, and the output path and its schema. It then
            // merges their messages into the standard per-parameter result from InternalValidate.
            IGPUtilities gpUtils = new GPUtilitiesClass();
            IGPMessages validateMessages = null;
            IGPParameter outputsParam;
            IGPValueTable fieldsValTab = null;
            IGPCodedValueDomain fieldCodedDomain = null;
            IGPCodedValueDomain excludeNullsCodedDomain = null;
            IGPMessages processMessages = null;
            IGPMessage fieldWarningMessage = null;

            try
            {
                // Settings from the environment decide alphabetical field ordering and the default
                // directory for the output path.
                CAApplicationSettings appSettings = Geoprocessing.GPUtility.LoadApplicationSettings(envMgr);

                // Builds the definitions only once; later calls reuse the cached array.
                if (_params == null)
                    _params = CreateParameters();

                // The two boolean values become the coded choices of the exclude-nulls column and
                // the default written into a blank first row.
                IGPBoolean boolTrue = new GPBooleanClass();
                IGPBoolean boolFalse = new GPBooleanClass();
                boolTrue.Value = true;
                boolFalse.Value = false;

                //Validate record options
                IGPParameter outputRecordOption = GPUtility.GetParameterByName(paramvalues, _outputRecordsSelectorParamName);
                IGPValue optionValue = gpUtils.UnpackGPValue(outputRecordOption);
                // Option 3 forces the count to -1 and disables the count parameter, so
                // ExecuteFunction receives -1 with AllRecords.
                if (optionValue.GetAsText() == _option3Text)
                {
                    IGPParameter outputRecordNum = GPUtility.GetParameterByName(paramvalues, _numberOfRecordsParamName);
                    IGPValue numValue = gpUtils.UnpackGPValue(outputRecordNum);
                    IGPParameterEdit outputRecordNumEdit = (IGPParameterEdit)outputRecordNum;
                    // Marking the value as validated after this change keeps the forced -1 from
                    // being reported against the parameter.
                    numValue.SetAsText("-1");
                    outputRecordNumEdit.HasBeenValidated = true;
                    outputRecordNumEdit.Enabled = false;
                }
                else if (optionValue.GetAsText() == _option2Text)
                {
                    IGPParameter outputRecordNum = GPUtility.GetParameterByName(paramvalues, _numberOfRecordsParamName);
                    IGPValue numValue = gpUtils.UnpackGPValue(outputRecordNum);
                    IGPParameterEdit outputRecordNumEdit = (IGPParameterEdit)outputRecordNum;
                    // Option 2 accepts a count from 1 to 100 only; for example 150 or 0 produces a
                    // ValueOutOfRange error placed on the count parameter further down.
                    if (((IGPLong)numValue).Value < 1 || ((IGPLong)numValue).Value > 100)
                    {
                        fieldWarningMessage = new GPMessageClass();
                        fieldWarningMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                        fieldWarningMessage.Description = (string)_resourceManager.GetResource(c_resources, "ValueOutOfRange");

                        // A -1 here is left over from option 3, so it is cleared to let the user
                        // type a fresh number; the range error is still raised for this pass.
                        if (((IGPLong)numValue).Value == -1)
                        {
                            numValue.Empty();
                            outputRecordNumEdit.HasBeenValidated = true;
                        }
                    }
                    // Re-enables the count after option 3 may have disabled it.
                    outputRecordNumEdit.Enabled = true;
                }
                else
                {
                    IGPParameter outputRecordNum = GPUtility.GetParameterByName(paramvalues, _numberOfRecordsParamName);
                    IGPValue numValue = gpUtils.UnpackGPValue(outputRecordNum);
                    IGPParameterEdit outputRecordNumEdit = (IGPParameterEdit)outputRecordNum;
                    // For option 1 or any other text the count has a lower bound of 1 and no upper
                    // bound; a -1 left by option 3 is cleared as in the option 2 branch.
                    if (((IGPLong)numValue).Value < 1)
                    {
                        fieldWarningMessage = new GPMessageClass();
                        fieldWarningMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                        fieldWarningMessage.Description = (string)_resourceManager.GetResource(c_resources, "ValueOutOfRange");

                        if (((IGPLong)numValue).Value == -1)
                        {
                            numValue.Empty();
                            outputRecordNumEdit.HasBeenValidated = true;
                        }
                    }
                    outputRecordNumEdit.Enabled = true;
                }

                // The layer value and output parameter are read here, before the field table,
                // because the field domain built below depends on the layer and the output schema
                // depends on both.
                IGPParameter layersParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
                IGPValue gpLayersValue = gpUtils.UnpackGPValue(layersParam);
                outputsParam = GPUtility.GetParameterByName(paramvalues, _outputTableParamName);

                IGPParameterEdit paramEdit2 = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _fieldParamName);
                IGPParameter fieldParam = (IGPParameter)paramEdit2;
                fieldsValTab = (IGPValueTable)gpUtils.UnpackGPValue(fieldParam);

                if (gpLayersValue != null)
                {
                    // Only string and date fields of the input layer are offered as choices in the
                    // field table.
                    IGPFieldDomain fieldDomain = new GPFieldDomainClass();
                    {
                        fieldDomain.AddType(esriFieldType.esriFieldTypeString);
                        fieldDomain.AddType(esriFieldType.esriFieldTypeDate);
                        // MakeList returns the layer's fields matching the types added above; when
                        // it returns null no domain is set and the field parameter keeps its
                        // previous domain.
                        IArray fieldDepends = fieldDomain.MakeList(gpLayersValue);

                        if (fieldDepends != null)
                        {
                            // With FieldAlphaOrder set, the field list is sorted before codes are
                            // added, so the choices appear in alphabetical order.
                            if (appSettings.FieldAlphaOrder)
                                CAUtility.SortFieldArray(fieldDepends);

                            IGPCompositeDomain fieldDomainComposite = new GPCompositeDomainClass();
                            IGPCodedValueDomain notReqdFieldCodedDomain = new GPCodedValueDomainClass();
                            excludeNullsCodedDomain = new GPCodedValueDomainClass();

                            fieldCodedDomain = new GPCodedValueDomainClass();
                            // The DontUse entry is added before any field name, so it is always
                            // the first choice in the column 0 list.
                            fieldCodedDomain.AddStringCode((string)_resourceManager.GetResource(c_resources, "DontUse"), (string)_resourceManager.GetResource(c_resources, "DontUse"));

                            // Each field name is used both as the stored code and as its shown
                            // label.
                            for (int i = 0; i < fieldDepends.Count; i++)
                            {
                                IGPString dsName = new GPStringClass();
                                IField fieldVar = (IField)fieldDepends.get_Element(i);
                                dsName.Value = fieldVar.Name;
                                fieldCodedDomain.AddCode((IGPValue)dsName, fieldVar.Name);
                            }
                            IGPString notReqdValue = new GPStringClass();
                            string notReqdR = (string)_resourceManager.GetResource(c_resources, "NotRequiredString");
                            notReqdValue.Value = notReqdR;
                            notReqdFieldCodedDomain.AddCode((IGPValue)notReqdValue, notReqdR);

                            // The exclude-nulls column offers exactly two codes, true and false,
                            // each with its own resource label.
                            excludeNullsCodedDomain.AddCode((IGPValue)boolTrue, (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_ExcludeNullsTrue"));
                            excludeNullsCodedDomain.AddCode((IGPValue)boolFalse, (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_ExcludeNullsFalse"));

                            fieldDomainComposite.AddDomain((IGPDomain)fieldCodedDomain);
                            fieldDomainComposite.AddDomain((IGPDomain)excludeNullsCodedDomain);

                            // The composite domain's first member governs column 0 (field name)
                            // and the second governs column 1 (exclude nulls), matching the column
                            // order set in CreateParameters.
                            if (fieldParam.Enabled)
                                paramEdit2.Domain = (IGPDomain)fieldDomainComposite;
                            else
                            {
                                // When the field parameter is disabled, column 0 is limited to the
                                // single NotRequired code while column 1 keeps its true and false
                                // choices.
                                fieldDomainComposite.ReplaceDomain(0, (IGPDomain)notReqdFieldCodedDomain);
                                paramEdit2.Domain = (IGPDomain)fieldDomainComposite;
                            }
                        }
                    }
                }

                // The table is checked only when it has at least one row. Column 0 is checked
                // against the field codes built above, which are null if the layer value was null.
                if (!((IGPValue)fieldsValTab).IsEmpty() && fieldsValTab.RecordCount > 0)
                {
                    if (GPUtility.ValidateGPValueTableAgainstDomain(fieldsValTab, fieldCodedDomain, fieldParam.DisplayName, out processMessages))
                    {
                        // A blank exclude-nulls cell in the first row is set to false and packed
                        // back, so the parameter shows the default; only row 0 is filled this way.
                        if (fieldsValTab.GetValue(0, 1).GetAsText() == "")
                        {
                            fieldsValTab.SetValue(0, 1, (IGPValue)boolFalse);
                            gpUtils.PackGPValue((IGPValue)fieldsValTab, fieldParam);
                        }

                        // Runs only if the field names passed. Both calls write processMessages,
                        // so messages from a failed first check are kept, and otherwise those of
                        // this second check are the ones appended at the end.
                        GPUtility.ValidateGPValueTableAgainstSecondDomain(fieldsValTab, excludeNullsCodedDomain, fieldParam.DisplayName, out processMessages);
                    }
                }

                // The output value is decoded as a table data element so its path and fields can
                // be inspected and changed.
                IDataElement outputDE = (IDataElement)gpUtils.DecodeDETable(outputsParam.Value);
                // The schema is only rebuilt when the host asks for updated values, and
                // ExecuteFunction passes false, so at run time the schema set during earlier
                // validation is used as it stands.
                if (updateValues && !gpLayersValue.IsEmpty())
                    AddSchemaToOutput(gpLayersValue, gpUtils, outputDE, appSettings, outputsParam, fieldsValTab);

                IGPMessage outputMessage = null;
                // Path checks run only once an output path has been typed.
                if (outputsParam.Value.GetAsText().Length > 0)
                {
                    // Check output is valid first
                    if (GPUtility.CheckOutputValue(ref outputDE, appSettings.DefaultDirectory) == false)
                    {
                        outputMessage = new GPMessageClass();
                        outputMessage.Description = (string)_resourceManager.GetResource(c_resources, "PathIsNotValid");
                        outputMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                    }
                    else
                    {
                        try
                        {
                            // The parent container of the output path decides the table type; when
                            // it resolves to None, the output is turned into the type produced by
                            // ChangeOutputTypeToDEDbaseTable and packed back into the parameter.
                            IName outputName = gpUtils.CreateParentFromCatalogPath(outputDE.CatalogPath);
                            if (GPUtility.DetermineContainerType(outputName) == CAUtility.CADataTypes.None)
                            {

                                gpUtils.PackGPValue(GPUtility.ChangeOutputTypeToDEDbaseTable((IGPValue)outputDE), outputsParam);

                            }
                        }
                        catch
                        {
                            // Any failure while resolving the output's parent becomes an
                            // ErrorOutFCInvalid error on the output parameter.
                            outputMessage = new GPMessageClass();
                            outputMessage.Description = (string)_resourceManager.GetResource(c_resources, "ErrorOutFCInvalid");
                            outputMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                        }

                    }

                }

                // InternalValidate returns one message per parameter in the order of _params, so
                // index 3 is the record count and index 4 is the output table, as built in
                // CreateParameters.
                validateMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);

                if (outputMessage != null)
                {
                    // The path error replaces the output table's standard message; reordering the
                    // parameters in CreateParameters would send it to the wrong parameter.
                    validateMessages.Replace(4, outputMessage);
                }

                if (fieldWarningMessage != null)
                {
                    // The range error replaces the record count's standard message at index 3.
                    validateMessages.Replace(3, fieldWarningMessage);
                }

                if (processMessages != null)
                {
                    // Field table messages are appended after the per-parameter messages rather
                    // than replacing one of them.
                    validateMessages.AddMessages(processMessages);
                }

                return validateMessages;
            }
            catch (Exception ex)
            {
                // On any exception the error is shown in a message box and whatever
                // validateMessages holds is returned, which is null if the failure came before
                // InternalValidate.
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)this._resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return validateMessages;
            };
        } 
        #endregion

        /// <summary>
        /// Re-validates, reads every parameter, resolves the chosen field names to indexes, creates
        /// the output table and then fills it with the summary. Each failure is reported as an
        /// error message rather than thrown.
        /// </summary>
        private void ExecuteFunction(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            try
            {
                CAApplicationSettings appSettings = Geoprocessing.GPUtility.LoadApplicationSettings(envMgr);

                if (_params == null)
                    _params = CreateParameters();

                // Validation is repeated without updating values, so a host calling Execute
                // directly still gets the range, field and path checks.
                IGPMessages validateResult = Validate(paramvalues, false, envMgr);
                IGPMessage message2 = (IGPMessage)validateResult;
                // The collection is read through its single-message interface; when that reports
                // an error, the validation result is passed to the output messages and no table is
                // created.
                if (message2.IsError())
                {
                    message.Add(message2);
                    return;
                }

                IGPUtilities gpUtils = new GPUtilitiesClass();
                IGPParameter layersParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
                IGPValue layerGPValue = gpUtils.UnpackGPValue(layersParam);
                IFeatureClass resultFC;
                IQueryFilter queryFilter;
                gpUtils.DecodeFeatureLayer(layerGPValue, out resultFC, out queryFilter);

                IGPParameter tableOutputParam = GPUtility.GetParameterByName(paramvalues, _outputTableParamName);
                IGPValue tableGPValue = gpUtils.UnpackGPValue(tableOutputParam);

                IGPParameter repeatFieldsParam = GPUtility.GetParameterByName(paramvalues, _fieldParamName);
                IGPValueTable fieldValueTab = (IGPValueTable)gpUtils.UnpackGPValue(repeatFieldsParam);

                IGPParameter outputRecOptions = GPUtility.GetParameterByName(paramvalues, _outputRecordsSelectorParamName);
                IGPValue outRecordOption = gpUtils.UnpackGPValue(outputRecOptions);
                string recordOptionValue = outRecordOption.GetAsText();

                CARepeatVictimisationCreator.ReportType outputRecords;

                // Any selector text other than options 1 and 2, including option 3, falls through
                // to AllRecords.
                if (recordOptionValue == _option1Text)
                {
                    outputRecords = CARepeatVictimisationCreator.ReportType.OffenderOnly;
                }
                else if (recordOptionValue == _option2Text)
                {
                    outputRecords = CARepeatVictimisationCreator.ReportType.NumberOfRecords;
                }
                else
                {
                    outputRecords = CARepeatVictimisationCreator.ReportType.AllRecords;
                }

                IGPParameter numberOfRecordsParam = GPUtility.GetParameterByName(paramvalues, _numberOfRecordsParamName);
                IGPValue numOfRecordValue = gpUtils.UnpackGPValue(numberOfRecordsParam);
                IGPLong numOfRecord = (IGPLong)numOfRecordValue;
                // With AllRecords this holds -1, forced by Validate; with the other options it
                // holds the user's value of at least 1.
                int noOfRecords = numOfRecord.Value;

                object tableName;
                object tableWS;
                // The workspace object returned here is the field source that GetFieldList
                // searches by alias.
                Geoprocessing.GPUtility.GetLayerFromGPLayer(layerGPValue, gpUtils, out tableName, out tableWS);

                ArrayList fieldList;
                ArrayList excludeNulls;
                // Names that cannot be resolved only add a FieldNotFound message; execution
                // continues with the fields that were found.
                GetFieldList(fieldValueTab, tableWS, out fieldList, out excludeNulls, message);

                // Checks for cancellation before anything is written, so cancelling here leaves no
                // output table.
                if (trackcancel != null)
                {
                    if (!trackcancel.Continue())
                        return;
                }

                message.AddMessage((string)_resourceManager.GetResource(c_resources, "Analysing"));

                // Called before the table is created, with the environment settings and the output
                // value.
                GPUtility.CheckForFCOverwrite(envMgr, tableGPValue, gpUtils);

                IDataElement outputDElement = (IDataElement)tableGPValue;
                IName outputFolder = gpUtils.CreateParentFromCatalogPath(outputDElement.CatalogPath);
                // The configKeyword environment text is passed unchanged to the creator as part of
                // the table storage settings.
                string configKeyword = envMgr.FindEnvironment("configKeyword").Value.GetAsText();

                // The container type of the output's parent folder decides what kind of table the
                // creator makes; CreateOutputTable must run before FieldSummarise, which writes
                // into that table.
                repeatVictCreator = new CARepeatVictimisationCreator(outputDElement.GetPath(), outputDElement.Name, Geoprocessing.GPUtility.DetermineContainerType(outputFolder), configKeyword, tableName, appSettings, false);
                repeatVictCreator.CreateOutputTable(fieldList);

                message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "TableCreated"));

                repeatVictCreator.FieldSummarise(fieldList, excludeNulls, outputRecords, noOfRecords);

                if (trackcancel != null)
                {
                    if (!trackcancel.Continue())
                        return;
                }

            }
            catch (ArgumentException ae)
            {
                // Known exception types report only their message, under error code 2; any other
                // exception below reports its full ToString, including the stack trace.
                message.AddError(2, ae.Message);
                return;
            }
            catch (CACoreException cae)
            {
                message.AddError(2, cae.Message);
                return;
            }
            catch (CAToolsException cate)
            {
                message.AddError(2, cate.Message);
                return;
            }
            catch (Exception ex)
            {
                message.AddError(2, ex.ToString());
                return;
            }
        }

        /// <summary>
        /// Parameter order is fixed here: 0 input layer, 1 field table, 2 record option, 3 record
        /// count, 4 output table. Validate depends on indexes 3 and 4 when it replaces messages.
        /// </summary>
        private IArray CreateParameters()
        {
            IArray auxParamArray = null;

            try
            {
                auxParamArray = new ArrayClass();

                #region Hidden Parameters
                // These UIDs name the custom controls used to edit the field table and the record
                // option selector.
                ESRI.ArcGIS.esriSystem.UID uidRepeatVictimFields = new UIDClass();
                uidRepeatVictimFields.Value = "CrimeAnalyst.CAGPFieldsSelection";

                ESRI.ArcGIS.esriSystem.UID uidOptionSelector = new UIDClass();
                uidOptionSelector.Value = "CrimeAnalyst.CAGPOutputRecordsOption";
                #endregion

                #region Input Layer

                IGPBoolean trueBoolean = new GPBooleanClass();
                IGPBoolean falseBoolean = new GPBooleanClass();

                trueBoolean.Value = true;
                falseBoolean.Value = false;

                // The field table has two columns, a string field name and a boolean exclude-nulls
                // flag, and both the column type and the default value list them in that order.
                IGPValueTableType gpMultiVarType = new GPValueTableTypeClass();
                IGPValueTable defaultFieldVarTab = new GPValueTableClass();

                IGPDataType stringVar = new GPStringTypeClass();
                gpMultiVarType.AddDataType(stringVar, (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_FieldsDisplayName"), 5, null);

                IGPDataType trueFalseVar = new GPBooleanTypeClass();
                gpMultiVarType.AddDataType(trueFalseVar, (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_ExcludeNullsDisplayName"), 5, null);

                defaultFieldVarTab.AddDataType(stringVar);
                defaultFieldVarTab.AddDataType(trueFalseVar);
                ((IGPValue)defaultFieldVarTab).Empty();

                IGPParameterEdit inputLayer = new GPParameterClass();
                inputLayer.Name = _layerParamName;
                inputLayer.DisplayName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_InputLayerDisplayName");
                inputLayer.Enabled = true;
                inputLayer.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                inputLayer.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                inputLayer.DataType = new GPFeatureLayerTypeClass();
                inputLayer.Value = new GPFeatureLayerClass();
                auxParamArray.Add(inputLayer);

                // The field table depends on the input layer, so it is revalidated, and its choice
                // list rebuilt, whenever the layer changes.
                IBStringArray enumRVFieldsDependency = new ESRI.ArcGIS.Geoprocessing.EnumBSTRClass();
                enumRVFieldsDependency.AddString(_layerParamName);

                #endregion

                #region Repeat Victim Fields
                IGPParameterEdit repeatVictimFieldsParam = new GPParameterClass();
                repeatVictimFieldsParam.Name = _fieldParamName;
                string repeatVictimFieldsDisplayName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_FieldDisplayName");
                repeatVictimFieldsParam.DisplayName = repeatVictimFieldsDisplayName;
                repeatVictimFieldsParam.Enabled = true;
                repeatVictimFieldsParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                repeatVictimFieldsParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                repeatVictimFieldsParam.DataType = (IGPDataType)gpMultiVarType;
                repeatVictimFieldsParam.ControlCLSID = uidRepeatVictimFields;
                repeatVictimFieldsParam.Value = (ESRI.ArcGIS.Geodatabase.IGPValue)defaultFieldVarTab;

                // The column 0 domain starts empty; Validate later replaces the whole composite
                // with one holding the layer's field names.
                IGPCompositeDomain excludeNullsCompositeDomain = new GPCompositeDomainClass();
                IGPCodedValueDomain columnCodedDomain = new GPCodedValueDomainClass();
                IGPCodedValueDomain excludeCodedDomain = new GPCodedValueDomainClass();

                excludeCodedDomain.AddCode((IGPValue)trueBoolean, (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_ExcludeNullsTrue"));
                excludeCodedDomain.AddCode((IGPValue)falseBoolean, (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_ExcludeNullsFalse"));

                excludeNullsCompositeDomain.AddDomain((IGPDomain)columnCodedDomain);
                excludeNullsCompositeDomain.AddDomain((IGPDomain)excludeCodedDomain);

                repeatVictimFieldsParam.Domain = (IGPDomain)excludeNullsCompositeDomain;
                repeatVictimFieldsParam.ParameterDependencies = (IEnumBSTR)enumRVFieldsDependency;
                auxParamArray.Add(repeatVictimFieldsParam);

                #endregion

                #region Output Records Selector

                IGPParameterEdit optionParam = new GPParameterClass();
                optionParam.Name = _outputRecordsSelectorParamName;
                string optionParamDisplayName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_outputRecordsSelectorDisplayName");
                optionParam.DisplayName = optionParamDisplayName;
                optionParam.Enabled = true;
                optionParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                optionParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                optionParam.DataType = new GPStringTypeClass();
                IGPCodedValueDomain optionCodedDomain = new GPCodedValueDomainClass();
                optionCodedDomain.AddStringCode(_option1Text, _option1Text);
                optionCodedDomain.AddStringCode(_option2Text, _option2Text);
                optionCodedDomain.AddStringCode(_option3Text, _option3Text);
                optionParam.Domain = (IGPDomain)optionCodedDomain;
                optionParam.ControlCLSID = uidOptionSelector;
                // The selector starts on option 1.
                optionParam.Value = optionCodedDomain.get_Value(0);
                auxParamArray.Add(optionParam);

                #endregion

                #region Number of Records

                // The record count depends on the selector, so changing the option triggers
                // revalidation of the count and the enable or disable logic in Validate.
                IBStringArray enumnumOfRecordDependency = new ESRI.ArcGIS.Geoprocessing.EnumBSTRClass();
                enumnumOfRecordDependency.AddString(_outputRecordsSelectorParamName);

                IGPParameterEdit numOfRecordParam = new GPParameterClass();
                numOfRecordParam.Name = _numberOfRecordsParamName;
                numOfRecordParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_outputRecordsDisplayName");
                numOfRecordParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                numOfRecordParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                numOfRecordParam.DataType = new GPLongTypeClass();
                // Enabled is not set here; Validate enables or disables this parameter from the
                // selected option.
                numOfRecordParam.Value = new GPLongClass();
                numOfRecordParam.ParameterDependencies = (IEnumBSTR)enumnumOfRecordDependency;
                auxParamArray.Add(numOfRecordParam);

                #endregion

                #region Output Table

                IGPParameterEdit tableParam = new GPParameterClass();
                tableParam.Name = _outputTableParamName;
                string tableParamDisplayName = (string)_resourceManager.GetResource(c_resources, "RepeatVictimAtt_OutputTableDisplayName");
                tableParam.DisplayName = tableParamDisplayName;
                tableParam.Enabled = true;
                tableParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                tableParam.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
                tableParam.DataType = new DETableTypeClass();
                tableParam.Value = new DETableClass();
                auxParamArray.Add(tableParam);

                #endregion 

                return auxParamArray;
            }
            finally
            {
                // Setting the local to null does not affect the caller, because the returned
                // reference is already evaluated before this block runs.
                auxParamArray = null;
            }
        }

        /// <summary>
        /// Builds the output table's field list during validation, so the output parameter shows
        /// the schema before the tool runs.
        /// </summary>
        private void AddSchemaToOutput(IGPValue gpLayerValue, IGPUtilities gpUtils, IDataElement saveAsDE, CAApplicationSettings appSettings, IGPParameter gpOutputTableParam, IGPValueTable gpFieldsValueTable)
        {
            try
            {
                object gpLayer;
                object workspace;

                Geoprocessing.GPUtility.GetLayerFromGPLayer(gpLayerValue, gpUtils, out gpLayer, out workspace);

                CAUtility.CADataTypes outputType = CAUtility.CADataTypes.None;
                // An empty output value leaves the container type as None.
                if (!((IGPValue)saveAsDE).IsEmpty())
                {
                    IName outputName = gpUtils.CreateParentFromCatalogPath(saveAsDE.CatalogPath);
                    outputType = Geoprocessing.GPUtility.DetermineContainerType(outputName);
                }

                // The creator is built with an empty path, name and keyword because it is used
                // here only to produce field definitions.
                repeatVictCreator = new CARepeatVictimisationCreator("", "", outputType, "", gpLayer, appSettings, false);

                ArrayList fieldListIndex;
                ArrayList excludeNullPassOn;
                // Messages go to a throwaway collection, so FieldNotFound notes raised while
                // building the schema never appear in validation results.
                GetFieldList(gpFieldsValueTable, workspace, out fieldListIndex, out excludeNullPassOn, new GPMessagesClass());

                IFields newFields = repeatVictCreator.CreateFieldsForTable(fieldListIndex);
                ((IDETable)saveAsDE).Fields = newFields;
                gpUtils.PackGPValue((IGPValue)saveAsDE, gpOutputTableParam);
            }
            catch
            {
                // Exceptions are rethrown unchanged and reach the catch in Validate, which shows
                // them in a message box.
                throw;
            }
        }

        /// <summary>
        /// Resolves each row's field name, by alias, to an index in the layer. Unknown names add a
        /// FieldNotFound message and are left out of fieldList. Only resolved rows add their column 1
        /// boolean to excludeNulls.
        /// </summary>
        private void GetFieldList(IGPValueTable gpFieldsValueTable, object fields, out ArrayList fieldList, out ArrayList excludeNulls, IGPMessages message)
        {
            // The two lists stay aligned by position: entry n of excludeNulls belongs to entry n
            // of fieldList. For rows ("A", true), ("Missing", false), ("B", false) where Missing
            // is not found, fieldList holds A's and B's indexes, excludeNulls holds true and
            // false, and one message is added.
            fieldList = new ArrayList();
            excludeNulls = new ArrayList();
            int fieldIndex = 0;

            for (int i = 0; i < gpFieldsValueTable.RecordCount; i++)
            {
                // The field source is searched as ITableFields when it has that interface and
                // otherwise cast to IFields; a source with neither interface raises
                // InvalidCastException.
                if (fields is ITableFields)
                {
                    fieldIndex = CAUtility.FindFieldByAlias((ITableFields)fields, gpFieldsValueTable.GetValue(i, 0).GetAsText());
                    if (fieldIndex == -1)
                    {
                        message.AddMessage((string)_resourceManager.GetResource(c_resources, "FieldNotFound") + " - " + gpFieldsValueTable.GetValue(i, 0).GetAsText());
                    }
                    else
                        fieldList.Add(fieldIndex);
                }
                else
                {
                    fieldIndex = CAUtility.FindFieldByAlias((IFields)fields, gpFieldsValueTable.GetValue(i, 0).GetAsText());
                    if (fieldIndex == -1)
                    {
                        message.AddMessage((string)_resourceManager.GetResource(c_resources, "FieldNotFound") + " - " + gpFieldsValueTable.GetValue(i, 0).GetAsText());
                    }
                    else
                        fieldList.Add(fieldIndex);
                }
                // Column 1 is cast to GPBoolean for every row, found or not, so a row whose cell
                // is not a boolean throws even when its field was not found.
                GPBoolean gpBin = (GPBoolean)gpFieldsValueTable.GetValue(i, 1);
                if (fieldIndex != -1)
                    excludeNulls.Add(((IGPBoolean)gpBin).Value);
            }
        }
    }
}
