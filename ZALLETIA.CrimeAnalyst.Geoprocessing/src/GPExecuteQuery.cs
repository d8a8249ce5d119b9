using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;


namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
    /// <summary>
    /// Executes a saved query against a feature class or standalone table.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("EDD968E5-63A6-488c-8C0D-2108A8FB0FBB")]
    [ProgId("CrimeAnalyst.GPExecuteQuery")]
    public class GPExecuteQuery : IGPFunction
    { 
    #region private fields
        // Resource constants
        private const string c_resources = "Geoprocessing";
        private const string c_queryResources = "Queries";

        // Function name
        private IName _fullName;

        // Function parameters
        private IArray _params;

        /// <summary>
        /// These three names come from resources, and the same strings identify the parameters in
        /// CreateParameters, Validate and ExecuteFunction, so all three lookups must agree.
        /// </summary>
        private readonly string _inputClassParamName;
        private readonly string _queryParamName;
        private readonly string _outputClassParamName;
    #endregion

        /// <summary>
        /// The CAResourceManager for the plugin.
        /// </summary>
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Constructor for Geoprocessing function - Initializes function and parameter names.
        /// </summary>
        /// 
        public GPExecuteQuery()
        {
            // If any resource lookup fails, the error is shown and the remaining names stay null,
            // so later parameter lookups by name will not find their parameters.
            try
            {
                IGPFunctionFactory functionFactory = new ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory.CAGPFunctionFactory();

                // The function name is resolved through the add-in's function factory so that
                // FullName refers to the same registered name as the Name property.
                _fullName = (IName)functionFactory.GetFunctionName((string)_resourceManager.GetResource(c_resources, "ExecuteQuery_Name"));
                _inputClassParamName = (string)_resourceManager.GetResource(c_resources, "ExecuteQuery_InputClassName");
                _queryParamName = (string)_resourceManager.GetResource(c_resources, "ExecuteQuery_QueryName");
                _outputClassParamName = (string)_resourceManager.GetResource(c_resources, "ExecuteQuery_OutputClassName");
            }
            catch (Exception ex)
            {
                // The full exception text is shown because the constructor runs while the tool is
                // being loaded, where a thrown exception would leave no message for the user.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Destructor for function object to release native COM resources referenced.
        /// </summary>
        ~GPExecuteQuery()
        {
            // Dropping these references lets the COM objects they hold be released once the
            // finalizer has run.
            _fullName = null;
            _params = null;
        }

        #region Overriden Class Methods

        /// <summary>
        /// Gets the dialog <see cref="ESRI.ArcGIS.esriSystem.UID">UID</see> for this function.
        /// </summary>
        /// <value>When implemented, the <see cref="ESRI.ArcGIS.esriSystem.UID">UID</see> of a ClassExtension Object that provides the dialog for this function; <code>null</code> otherwise.</value>
        public UID DialogCLSID
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the display name for this function.
        /// </summary>
        /// <value>The human-friendly name of the function as it appears within the GeoProcessor user interface.</value>
        public string DisplayName
        {
            get
            {
                try
                {
                    return (string)_resourceManager.GetResource(c_resources, "ExecuteQuery_DisplayName");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
            }
        }

        /// <summary>
        /// Executes the function.
        /// </summary>
        /// <param name="paramvalues">Parameter values for this function as an <see cref="ESRI.ArcGIS.esriSystem.IArray">IArray</see>.</param>
        /// <param name="trackcancel"><see cref="ESRI.ArcGIS.esriSystem.ITrackCancel">ITrackCancel</see> interface for cancelling the tool.</param>
        /// <param name="envMgr">Geoprocessing <see cref="ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager">IGPEnvironmentManager</see> for storing environment within GP.</param>
        /// <param name="message">Object to store messages in <see cref="ESRI.ArcGIS.Geodatabase.IGPMessages">IGPMessages</see> format.</param>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            ExecuteFunction(paramvalues, trackcancel, envMgr, message);
        }

        /// <summary>
        /// Gets the full name of the function. 
        /// </summary>
        /// <value>A  <see cref="ESRI.ArcGIS.esriSystem.IName">IName</see> representing the fully qualified name of the function (can be null).</value>
        public IName FullName
        {
            get
            {
                try
                {
                    return _fullName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns an interface pointer dependent on the parameter requested.
        /// </summary>
        /// <param name="pParam">The parameter for which the renderer needs to be returned.</param>
        /// <returns>An interface pointer to be used by the GeoProcessor as a renderer for this parameter.</returns>
        public object GetRenderer(IGPParameter pParam)
        {
            return null;
        }

        /// <summary>
        /// Gets the help document's Help Context ID.
        /// </summary>
        /// <value>The help topic ID in the help file associated with the function.</value>
        public int HelpContext
        {
            get
            {
                // This value must match a topic ID in the help file returned by HelpFile.
                return 3002;
            }
        }

        /// <summary>
        /// Gets the full path to the help file.
        /// </summary>
        /// <value>The fully qualified path to the help file associated with the function. This value can contain environment variables and must handle localization appropriately.</value>
        public string HelpFile
        {
            get
            {
                // Retrieve the location where the plugin is installed.
                string installPath = CAUtility.GetInstallPath();
                // Build the path to the help file.
                string helpFolder = Path.Combine(installPath, "Help");
                // The help file is expected in a Help folder under the add-in's install path, and
                // its file name comes from resources.
                string helpFile = Path.Combine(helpFolder, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));

                return helpFile;
            }
        }

        /// <summary>
        /// Reports whether the function is licensed for execution.
        /// </summary>
        /// <returns><code>true</code> if the function is licensed for execution; <code>false</code> otherwise.</returns>
        public bool IsLicensed()
        {
            return CAUtility.CheckLicence();
        }

        /// <summary>
        /// Name of the metadata file associated with this function.
        /// </summary>
        /// <value>The fully qualified path to a file to be loaded into the main item metadata for the function; can be <code>null</code>.</value>
        public string MetadataFile
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "ExecuteQuery_MetaData");
            }
        }

        /// <summary>
        /// Gets the name of the function (as defined at 1.0). 
        /// </summary>
        /// <value>A simple name of the function.</value>
        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "ExecuteQuery_Name");
            }
        }

        /// <summary>
        /// <para>Describes the parameters of the Geoprocessing function through an array of <see cref="ESRI.ArcGIS.Geoprocessing.IGPParameter">IGPParameter</see> objects .</para>
        /// </summary>
        /// <remarks>
        /// <para>Please note that only <see cref="ESRI.ArcGIS.Geoprocessing.IGPParameter">IGPParameter</see> objects are avaialble through this interface. Users are free to use their own logic within <see cref="IGPFunction">IGPFunction</see> to assign custom property 
        /// sets or additional values to any parameter.</para>
        /// If a GPParameter is multivalued, the IMultiValue interface determines the list of values for the parameter.
        /// 
        /// Parameters that require dependency checking on other internal parameters need to invoke the AddDependency method on the IGPParamter instance. This ensures that the dependency parameter is internally updated along with the parameter.
        /// </remarks>
        ///     <value>An <see cref="ESRI.ArcGIS.esriSystem.IArray">IArray</see> of IGPParameters.</value>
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
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }

            }
        }

        /// <summary>
        /// Performs validation on the internal values of the parameters.
        /// </summary>
        /// <param name="paramvalues">Parameter values for this function.</param>
        /// <param name="updateValues">Flag to indicate a new instance of function.</param>
        /// <param name="envMgr">The Geoprocessor Environment Manager.</param>
        /// <returns><see cref="ESRI.ArcGIS.Geodatabase.IGPMessages">IGPMessages</see> indicating any warning and errors back to the GeoProcessor.</returns>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // The message indices used further down (1 for the query and 2 for the output) follow
            // the parameter order set in CreateParameters: input 0, query 1, output 2. Reordering
            // the parameters there means changing every Replace and GetMessage index here.
            IGPParameterEdit queryParam;
            IGPParameterEdit outputParam;
            IGPParameter outputParameter; 
            IGPMessages validateMessages = new GPMessagesClass();
            IGPUtilities gpUtils = new GPUtilitiesClass();
            IGPCompositeDataType outputType;

            try
            {
                // Parameters are built lazily, so Validate can run before ExecuteFunction and
                // before ParameterInfo has been read.
                if (_params == null)
                    _params = CreateParameters();

                validateMessages.InitializeMessages(_params.Count);

                // Load the values into a dictionary for easier processing.
                Dictionary<string, IGPValue> values = GPUtility.ExtractParameterValues(paramvalues, gpUtils, envMgr);

                // Retrieve the parameters that need to be modified.
                queryParam = (IGPParameterEdit)(GPUtility.GetParameterByName(paramvalues, _queryParamName));
                outputParam = (IGPParameterEdit)(GPUtility.GetParameterByName(paramvalues, _outputClassParamName));
                outputParameter = (IGPParameter)outputParam;

                // Load the queries into the domain.
                CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);
                // The query list is rebuilt on every validation, so queries added to the standard
                // or user directories appear without reopening the tool.
                queryParam.Domain = (IGPDomain)LoadQueriesIntoDomain(appSettings);

                // Get the output data element.
                IDataElement output = (IDataElement)values[_outputClassParamName];

                // Check to see if the input is a standalone table.
                bool inputIsTable = !((values[_inputClassParamName] is IGPFeatureLayer | values[_inputClassParamName] is IDEFeatureClass));

                // Output type and fields are only rewritten when the geoprocessor asks for value
                // updates. ExecuteFunction calls with false so the user's chosen output is not
                // changed at run time.
                if (updateValues)
                {
                    // Change the output type depending on whether or not the input was a table or shapefile.

                    outputType = (IGPCompositeDataType)outputParameter.DataType;
                    // There is no Feature Class output type for a table input.
                    if (inputIsTable & outputType.get_DataType(0) is IDEFeatureClassType)
                    {
                        // The composite type holds a single entry at index 0. It is replaced
                        // rather than added to, so the output offers exactly one kind of dataset,
                        // matching the input.
                        outputType.RemoveDataType(0);
                        outputType.AddDataType(new DETableTypeClass());
                    }
                    // There is no Table output type for a Feature Class input.
                    else if (!inputIsTable & !(outputType.get_DataType(0) is IDEFeatureClassType))
                    {
                        outputType.RemoveDataType(0);
                        outputType.AddDataType(new DEFeatureClassTypeClass());
                    }

                    // Assign the field information from the input to the output so that it can be populated during runtime.
                    if (!values[_inputClassParamName].IsEmpty())
                    {
                        // Get the fields from a feature layer.
                        IFields inputFields;
                        // A feature layer whose DEFeatureClass is null falls through to the table
                        // checks. If none of them match, the output fields are left unchanged.
                        if (values[_inputClassParamName] is IGPFeatureLayer && ((IGPFeatureLayer)values[_inputClassParamName]).DEFeatureClass != null)
                            inputFields = ((IDETable)((IGPFeatureLayer)values[_inputClassParamName]).DEFeatureClass).Fields;
                        // Get the fields from a table.
                        else if (values[_inputClassParamName] is IDETable)
                            inputFields = ((IDETable)values[_inputClassParamName]).Fields;
                        // Get the fields from a table view that is based on a table.
                        else if (values[_inputClassParamName] is IGPTableView && ((IGPTableView)values[_inputClassParamName]).DETable != null)
                            inputFields = ((IGPTableView)values[_inputClassParamName]).DETable.Fields;
                        else
                            inputFields = null;

                        if (inputFields != null)
                        {
                            ((IDETable)output).Fields = inputFields;
                            // The edited data element must be packed back into the parameter,
                            // otherwise the copied fields would not show on the output parameter.
                            gpUtils.PackGPValue((IGPValue)output, outputParameter);
                        }
                    }
                }

                // Validate the path and file name of the resulting data set.
                IGPMessage outputMessage = null;

                // An empty output path is left to InternalValidate, which reports the missing
                // required value. The path check only runs once something has been entered.
                if (values[_outputClassParamName].GetAsText().Length > 0)
                {
                    // CheckOutputValue takes the output by reference and may replace it, for
                    // example by resolving the path against the default directory, before its
                    // catalog path is read below.
                    if (!GPUtility.CheckOutputValue(ref output, appSettings.DefaultDirectory))
                    {
                        outputMessage = new GPMessageClass();
                        outputMessage.Description = (string)_resourceManager.GetResource(c_resources, "PathIsNotValid");
                        outputMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                    }
                    else
                    {
                        // Try to create the output type.
                        try
                        {
                            // Creating the parent name from the catalog path fails when the
                            // location cannot hold the output, and the catch below turns that
                            // failure into an error on the output parameter.
                            IName tempName = gpUtils.CreateParentFromCatalogPath(output.CatalogPath);

                            // Make sure items are in the correct spatial data format.
                            if (GPUtility.DetermineContainerType(tempName) == CAUtility.CADataTypes.Filesystem)
                            {
                                // A file system folder can only hold a dBASE table or a shapefile,
                                // so the output type is switched to match the input.
                                if (inputIsTable)
                                    gpUtils.PackGPValue(GPUtility.ChangeOutputTypeToDEDbaseTable((IGPValue)output), outputParameter);
                                else
                                    gpUtils.PackGPValue(GPUtility.ChangeOutputTypeToShapefile((IGPValue)output), outputParameter);
                            }
                        }
                        catch
                        {
                            // Any failure while resolving or converting the output is reported as
                            // one invalid-output error rather than passed on to the user.
                            outputMessage = new GPMessageClass();
                            outputMessage.Description = (string)_resourceManager.GetResource(c_resources, "ErrorOutFCInvalid");
                            outputMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                        }
                    }
                }

                // Have the default validation occur.
                validateMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);

                // Don't run if there is an error.
                if (outputMessage != null)
                    validateMessages.Replace(2, outputMessage);
                   
                // Check the query to see if it is valid.
                if (!(values[_inputClassParamName].IsEmpty() | values[_queryParamName].IsEmpty()))
                {
                    // The query is only tested when the default validation found nothing wrong
                    // with the query parameter itself, such as a value outside the domain.
                    if (!validateMessages.GetMessage(1).IsError())
                    {
                        // Testing the query builds a real selection set on the input, so
                        // validation reads from the data source each time it runs with both values
                        // filled in.
                        bool validWhereClause = ValidateQueryAgainstInput(values[_queryParamName], values[_inputClassParamName], appSettings, gpUtils);
                        if (!validWhereClause)
                        {
                            IGPMessage message = new GPMessageClass();
                            message.Description = (string)_resourceManager.GetResource(c_queryResources, "ExpressionValid");
                            message.Type = esriGPMessageType.esriGPMessageTypeError;
                            // Replacing message 1 puts the error on the query parameter, so the
                            // tool cannot run with a query that fails against the chosen input.
                            validateMessages.Replace(1, message);
                        }
                    }
                }

                return validateMessages;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // On an unexpected error the messages gathered so far are returned, which may be
                // only the initialized, empty set.
                return validateMessages;
            }
            finally
            {
                queryParam = null;
                gpUtils = null;
                outputType = null;
                outputParam = null;
                outputType = null;
            }
        }
        #endregion

    #region private Methods

        /// <summary>
        /// Executes the Geoprocessing function.
        /// </summary>
        /// <param name="paramvalues">Parameter values for this function.</param>
        /// <param name="trackcancel">Object which implements the <see cref="ESRI.ArcGIS.esriSystem.ITrackCancel">ITrackCancel</see> interface for cancelling the tool.</param>
        /// <param name="envMgr">The <see cref="ESRI.ArcGIS.Geoprocessing.IGPEnvironmentManager">IGPEnvironmentManager</see> for storing data within the GeoProcessor.</param>
        /// <param name="message">Object to store messages in <see cref="ESRI.ArcGIS.Geodatabase.IGPMessages">IGPMessages</see> format.</param>
        private void ExecuteFunction(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            IGPUtilities gpUtils = new GPUtilitiesClass();
            ISelectionSet selectedSet;
            IGPMessages validateMessages;
            IGPMessage validateMessage;
            IDataElement output;
            IName parentName;

            try
            {
                CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

                // Create the parameters.
                if (_params == null)
                    _params = CreateParameters();

                // Perform validation.
                validateMessages = Validate(paramvalues, false, envMgr);
                // The message collection is read as a single message so that IsError reflects the
                // combined state of the validation.
                validateMessage = (IGPMessage)validateMessages;
                if (validateMessage.IsError())
                {
                    // Validation errors are copied into the run messages before stopping, so the
                    // reason the tool did not run appears in its output.
                    message.Add(validateMessage);
                    return;
                }
            
                // Extract the parameters from the array into a dictionary for easier processing.
                Dictionary<string, IGPValue> values = GPUtility.ExtractParameterValues(paramvalues, gpUtils, envMgr);

                // Find the file containing the where clause.
                string filePath = CAExecuteQueryHelper.GetFilePathOfQuery(appSettings.StandardQueryDirectory, appSettings.UserQueryDirectory, values[_queryParamName].GetAsText());
                string whereClause = CAExecuteQueryHelper.GetQueryTextFromPath(filePath);

                // Check continue point.
                if (trackcancel != null && !trackcancel.Continue()) return;
            
                // Log that the function is starting.
                message.AddMessage((string)_resourceManager.GetResource(c_resources, "Selecting"));

                // Create the selection set.
                // Get the table from the GPLayer, table view, or IGPValue
                object databaseTable = GPUtility.GetTableFromGPTableView(values[_inputClassParamName], gpUtils);
                // Layers and table views are selected through IDisplayTable so that any definition
                // query or existing selection on the layer applies. Anything else is treated as a
                // plain ITable.
                if (databaseTable is IDisplayTable)
                    selectedSet = CAExecuteQueryHelper.CreateSelectionSet(whereClause, (IDisplayTable)databaseTable);
                else
                    selectedSet = CAExecuteQueryHelper.CreateSelectionSet(whereClause, (ITable)databaseTable);

                // Don't attempt to export results if there are no records in the selection set.
                if (selectedSet.Count <= 0)
                {
                    // An empty result only produces a warning, and no output dataset is created.
                    message.AddWarning((string)_resourceManager.GetResource(c_resources, "NoRecords"));
                    return;
                }

                // Check continue point.
                if (trackcancel != null && !trackcancel.Continue()) return;

                // Determine what to do with the output dataset if it exists.
                GPUtility.CheckForFCOverwrite(envMgr, values[_outputClassParamName], gpUtils);

                message.AddMessage((string)_resourceManager.GetResource(c_resources, "Exporting"));

                // Get the output data element
                output = (IDataElement)values[_outputClassParamName];
                
                // Create the parent folder.
                parentName = gpUtils.CreateParentFromCatalogPath(output.CatalogPath);
                string configKeyword;

                // The configuration keyword comes from the geoprocessing environment and is passed
                // on to the export when the output is created.
                configKeyword = envMgr.FindEnvironment("configKeyword").Value.GetAsText();

                // Perform the export.
                if (databaseTable is IFeatureLayer | databaseTable is IFeatureClass)
                {
                    // The container type of the parent decides how the exported feature class is
                    // written: a file system folder or a geodatabase.
                    IFeatureClass outputFC = CADataUtility.ExportFCSelectionSet(selectedSet, output.GetPath(), GPUtility.DetermineContainerType(parentName), 
                        output.Name, configKeyword);
                    // The new feature class is not used here, so its COM reference is released
                    // straight away to avoid holding a lock on the output.
                    CAUtility.ReleaseComObject(outputFC);

                    message.AddMessage((string)_resourceManager.GetResource(c_resources, "FCCreated"));
                }
                else
                {
                    CADataUtility.ExportTableSelectionSet(selectedSet, output.GetPath(), GPUtility.DetermineContainerType(parentName), 
                        output.Name, configKeyword);
                    message.AddMessage((string)_resourceManager.GetResource(c_resources, "TableCreated"));
                }
            }
            catch (ArgumentException arEx)
            {
                // Each known exception type reports only its message. Unexpected exceptions below
                // report the full text, including the stack trace.
                message.AddError(2, arEx.Message);
            }
            catch (CACoreException caExc)
            {
                message.AddError(2, caExc.Message);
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
                gpUtils = null;
                selectedSet = null;
                validateMessages = null;
                validateMessage = null;
                output = null;
                parentName = null;
            }
        }

        /// <summary>
        /// Validates the query against the input values.
        /// </summary>
        /// <param name="queryValue">The query <see cref="ESRI.ArcGIS.Geodatabase.IGPValue">IGPValue</see> Object.</param>
        /// <param name="inputValue">The input <see cref="ESRI.ArcGIS.Geodatabase.IGPValue">IGPValue</see> Object.</param>
        /// <param name="appSettings">The <see cref="CAApplicationSettings">CAApplicationSettings</see> object.</param>
        /// <param name="gpUtils">The <see cref="ESRI.ArcGIS.Geoprocessing.IGPUtilities">IGPUtilities</see> Object.</param>
        /// <returns>A boolean indicating if the query was valid against the input.</returns>
        private bool ValidateQueryAgainstInput(IGPValue queryValue, IGPValue inputValue, CAApplicationSettings appSettings, IGPUtilities gpUtils)
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            string filePath = CAExecuteQueryHelper.GetFilePathOfQuery(appSettings.StandardQueryDirectory, appSettings.UserQueryDirectory, queryValue.GetAsText());
            string whereClause = CAExecuteQueryHelper.GetQueryTextFromPath(filePath);
            queryFilter.WhereClause = whereClause;

            // Get the table from the GPLayer, table view, or IGPValue.
            object databaseTable = GPUtility.GetTableFromGPTableView(inputValue, gpUtils);

            // Try to create a selection set.
            try
            {
                // Validity is judged only by whether building the selection succeeds. Any
                // exception, including a bad field name or bad syntax, counts as an invalid query.
                if (databaseTable is IDisplayTable)
                    CAExecuteQueryHelper.CreateSelectionSet(whereClause, (IDisplayTable)databaseTable);
                else
                    CAExecuteQueryHelper.CreateSelectionSet(whereClause, (ITable)databaseTable);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the query parameters for this function.
        /// </summary>
        /// <returns>An <see cref="ESRI.ArcGIS.esriSystem.IArray">IArray</see> of <see cref="ESRI.ArcGIS.Geoprocessing.IGPParameter">IGPParameter</see> objects representing each parameter of the function.</returns>
        private IArray CreateParameters()
        {
            IArray paramArray;
            IGPParameterEdit3 queryClass;
            IGPParameterEdit3 inputTable;
            IGPParameterEdit3  outputClass;
            UID selectorCLSID = new UIDClass();
            
            try
            {                
                // Initialize the parameter array.
                paramArray = new ESRI.ArcGIS.esriSystem.ArrayClass();                

                // Create and initialize the input class parameter.
                inputTable = new GPParameterClass();
                inputTable.Name = _inputClassParamName;
                inputTable.DisplayName = (string)this._resourceManager.GetResource(c_resources, "ExecuteQuery_InputClassDisplayName");
                inputTable.Enabled = true;
                inputTable.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                inputTable.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                inputTable.DataType = new GPTableViewTypeClass();
                // The input starts with an empty table view value, so the required check reports
                // it as missing until the user picks a table or layer.
                inputTable.Value = new GPTableViewClass();
                paramArray.Add(inputTable);

                // Create and initialize the query parameter.
                queryClass = new GPParameterClass();
                queryClass.Name = _queryParamName;
                queryClass.DisplayName = (string)this._resourceManager.GetResource(c_resources, "ExecuteQuery_QueryDisplayName");
                queryClass.Enabled = true;
                queryClass.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                queryClass.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                queryClass.DataType = new GPStringTypeClass();
                queryClass.Value = new GPStringClass();
                // The query parameter uses a custom control, registered under this ProgId, to pick
                // a saved query instead of using a plain text box.
                selectorCLSID.Value = "CrimeAnalyst.CAGPQuerySelector";
                queryClass.ControlCLSID = selectorCLSID;
                paramArray.Add(queryClass);

                // Create and initialize the output class parameter.
                outputClass = new GPParameterClass();
                outputClass.Name = _outputClassParamName;
                outputClass.DisplayName = (string)this._resourceManager.GetResource(c_resources, "ExecuteQuery_OutputClassDisplayName");
                outputClass.Enabled = true;
                outputClass.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
                outputClass.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                // A table is the only output type currently allowed with a table.  Spatial is updated when an input is specified.
                IGPCompositeDataType outputTypes = new GPCompositeDataTypeClass();
                // The output starts as a table type. Validate switches it to a feature class once
                // a spatial input is chosen.
                outputTypes.AddDataType(new DETableTypeClass());
                outputClass.DataType = (IGPDataType)outputTypes;
                outputClass.Value = new DETableClass();
                // The dependency on the input makes the geoprocessor refresh the output when the
                // input changes, which lets Validate copy the fields and the type across.
                outputClass.AddDependency(_inputClassParamName);
                paramArray.Add(outputClass);                

                return paramArray;
            }
            finally
            {
                paramArray = null;
                queryClass = null;
                inputTable = null;
                outputClass = null;
            }
        }

        /// <summary>
        /// Loads the queries into the coded value domain.
        /// </summary>
        /// <param name="appSettings">A <see cref="CAApplicationSettings">CAApplicationSettings</see> object.</param>
        /// <returns>An <see cref="ESRI.ArcGIS.Geodatabase.IGPCodedValueDomain">IGPCodedValueDomain</see> containing all the saved queries.</returns>
        private IGPCodedValueDomain LoadQueriesIntoDomain(CAApplicationSettings appSettings)
        {
            // Get the queries from their locations.
            StringCollection queries = CAExecuteQueryHelper.GetQueries(appSettings.StandardQueryDirectory, appSettings.UserQueryDirectory);

            // Create a coded domain.
            IGPCodedValueDomain domain = new GPCodedValueDomainClass();
            IGPString queryParams;
            // Each query name is used as both the code and its label. If no queries are found, the
            // domain is empty and no query value can pass validation.
            foreach (string query in queries)
            {
                queryParams = new GPStringClass();
                queryParams.Value = query;
                domain.AddCode((IGPValue)queryParams, query);
            }

            return domain;
        }
        #endregion
    }
}
