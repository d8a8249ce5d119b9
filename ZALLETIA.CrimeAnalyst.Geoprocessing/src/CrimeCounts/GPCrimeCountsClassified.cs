/*
 * Adds per-category incident counts to a copy of an administration areas layer, as a geoprocessing
 * tool. Categories come from one of two sources: the unique values of a string field in the points
 * layer, or a named classification loaded through LoadCCClassifications, whose elements can each
 * stand for several values. ValidateValues rebuilds the domains of the dependent parameters on
 * every pass, and when updateValues is set it builds a temporary CACrimeCountsProcessor to write
 * the output schema. Execute builds the real processor, creates the output, counts the points,
 * then writes an unmatched-values report. _processor is shared by both paths, and each path
 * replaces it before use.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataSourcesFile;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.CrimeCounts
{
	/// <summary>
	/// Creates a copy of the specified administration areas layer with the
	/// volumes of incidents in a number of specified categories added as new attributes.
	/// </summary>
	[ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[Guid("10152BB0-981C-4f07-A2C5-2BDA10BB18DD")]
	[ProgId("CrimeAnalyst.GPCrimeCountsClassified")]
	public class GPCrimeCountsClassified : GPCrimeCountsBase
	{
		#region Class Constants

		/// <summary>
		/// These hold the parameter names read from resources. They serve as the Name of each
		/// parameter built in CreateParameters and as the lookup key in the values dictionary and
		/// in GetParameterByName, so the two uses must stay in step.
		/// </summary>
		private readonly string _classificationMethodParamName;
		private readonly string _classificationParamName;
		private readonly string _classificationFieldParamName;
		private readonly string _classesParamName;
		private readonly string _classifyByParamName;
		private readonly string _unmatchedValuesParamName;

		#endregion Class Constants

		#region Constructors

		/// <summary>
		/// Constructs a GPCrimeCountsClassified object.
		/// </summary>
		public GPCrimeCountsClassified() : base()
		{
			// Every name is loaded before the try block, so the parameter names are set even when
			// the function name lookup below fails.
			_classificationMethodParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationMethodName");
			_classificationParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationName");
			_classificationFieldParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationFieldName");
			_classesParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassesName");
			_classifyByParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassifyByName");
			_unmatchedValuesParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_UnmatchedValuesName");

			// A failure here is shown in a message box instead of being thrown, so construction
			// still completes and _fullName keeps whatever value it had before the assignment.
			try
			{
				IGPFunctionFactory gpFunctionFactory = new CAGPFunctionFactory();
				// Uses the same resource key that the Name property returns, so the function name
				// found by the factory matches the tool's own name.
				_fullName = (IName)gpFunctionFactory.GetFunctionName((string)_resourceManager.GetResource(c_resources, "CrimeCountsClassified_Name"));
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		#endregion Constructors

		#region System Overrides

		/// <summary>
		/// Gets the name of the tool.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				// A failed resource lookup is reported in a dialog, and the property then returns
				// an empty string instead of throwing.
				try
				{
					return (string)_resourceManager.GetResource(c_resources, "CrimeCountsClassified_DisplayName");
				}
				catch (Exception e)
				{
					System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
					return "";
				}
			}
		}

		/// <summary>
		/// Gets the location of the metadata file for this tool.
		/// </summary>
		public override string MetadataFile
		{
			get
			{
				return (string)_resourceManager.GetResource(c_resources, "CrimeCountsClassified_MetaData");
			}
		}

		/// <summary>
		/// Gets the name of the tool.
		/// </summary>
		public override string Name
		{
			get
			{
				return (string)_resourceManager.GetResource(c_resources, "CrimeCountsClassified_Name");
			}
		}

		/// <summary>
		/// Executes the core logic.
		/// </summary>
		/// <param name="paramvalues">Parameter values object of this geoprocessing tool.</param>
		/// <param name="trackcancel">Track cancel for checking the cancel status of the tool.</param>
		/// <param name="envMgr">Environment of the tool.</param>
		/// <param name="message">GPMessages object to add the tool messages.</param>
		public override void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
		{
			// Execute first validates, then reads the parameters, builds the processor, creates
			// the output, counts the points, and finally reports. A cancel check sits between each
			// of the main stages.
			IGPMessages gpMessages = null;

			IGPMessage gpMessage = null;
			IGPUtilities gpUtils = new GPUtilitiesClass();

			try
			{
				// load application settings
				CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

				// create the parameters if there is not any
				if (_params == null)
				{
					// Validate works against _params, so an instance whose parameters were never
					// created builds them here first.
					_params = this.CreateParameters();
				}

				// validate the parameters
				gpMessages = this.Validate(paramvalues, false, envMgr);
				// The returned messages object is tested as a single message. If it reports an
				// error, it is passed on as a whole and the method returns before any output
				// exists.
				gpMessage =  (IGPMessage)gpMessages;

				// check for errors
				if (gpMessage.IsError())
				{
					message.Add(gpMessage);
					return;
				}

				// extract all parameters
				System.Collections.Generic.Dictionary<string, IGPValue> valuesDict = GPUtility.ExtractParameterValues(paramvalues, gpUtils, envMgr);

				// get the points layer
				Object pointsLayer, adminAreasLayer, carryFieldsSource;
				// The points layer comes from the first layer parameter. The admin areas overload
				// also returns the object that GetCarryFields reads the carried fields from.
				GPUtility.GetLayerFromGPLayer( valuesDict[_layerParamName], gpUtils, out pointsLayer);
				GPUtility.GetLayerFromGPLayer( valuesDict[_adminAreasLayerParamName], gpUtils, out adminAreasLayer, out carryFieldsSource);

                // True means the output is a table. This flag picks the processor constructor
                // below and, at the end, the message that is written.
                bool saveAsTable = ((IGPBoolean)valuesDict[_outputTypeParamName]).Value;

				// get fields to carry
				System.Collections.Generic.List<CarryField> carryFields = GetCarryFields( valuesDict[_transferFieldsParamName], carryFieldsSource);

				// check for overwrite and change to calculated value if necessary
				CheckForOverwrite( (IGeoProcessorSettings)envMgr, valuesDict[_saveAsParamName], gpUtils);

				// get the result data element
				IDataElement outputDataElement = (IDataElement)valuesDict[_saveAsParamName];
				// The parent of the output catalog path decides the container type that is passed
				// to the processor.
				IName outputDataElementAsName = gpUtils.CreateParentFromCatalogPath(outputDataElement.CatalogPath);

				// create the processor
			    string configKeyword = envMgr.FindEnvironment("configKeyword").Value.GetAsText();

                if (!saveAsTable)
				{
					// A feature class output takes the spatial reference and XY domain from the
					// application settings. The table constructor below takes neither.
					_processor = new CACrimeCountsProcessor( carryFields, outputDataElement.GetPath(), outputDataElement.Name,
															 appSettings.SpatialReference, appSettings.XYDomain,
															 GPUtility.DetermineContainerType( outputDataElementAsName), configKeyword, adminAreasLayer );
				}
				else
				{
					_processor = new CACrimeCountsProcessor( carryFields, outputDataElement.GetPath(), outputDataElement.Name,
															 GPUtility.DetermineContainerType( outputDataElementAsName),configKeyword, adminAreasLayer );
				}

				_processor.CancelTracker = trackcancel;
				_processor.Simple = false;

                // This is the text of the classification field parameter. The processor receives
                // it as the field that the per-category counts are taken from.
                _processor.ClassificationField = valuesDict[_classificationFieldParamName].GetAsText();

				IGPParameter classesParam = GPUtility.GetParameterByName( paramvalues, _classesParamName);
				IGPValueTable gpClassesValueTable = (IGPValueTable)valuesDict[_classesParamName];

				// True is the default set in CreateParameters and selects attribute-based
				// categories, where each row of the classes table is one field value. False
				// selects a named classification, whose elements are expanded into their value
				// lists.
				bool classificationMethod = ((IGPBoolean)valuesDict[_classificationMethodParamName]).Value;

				if (classificationMethod)
				{
					// For example, class rows "BURGLARY" and "THEFT" become two output fields
					// whose search values are "'BURGLARY'" and "'THEFT'".
					_processor.OutFieldNames = this.CreateOutputFieldList(gpClassesValueTable);
				}
				else
				{
					IGPString gpClassificationName = (IGPString)valuesDict[_classificationParamName];
					// The domain of the classes parameter lets the overload map each row's
					// displayed text back to its coded alias before it looks up the classification
					// element.
					_processor.OutFieldNames = this.CreateOutputFieldList( (IGPCodedValueDomain)classesParam.Domain, gpClassesValueTable, envMgr, gpClassificationName);
				}

				// At this point nothing has been written, so a cancel here returns quietly. It
				// neither clears the output value nor adds an abort message.
				if ( (trackcancel != null) && !trackcancel.Continue() )
				{
					return;
				}

				// create output
				_processor.CreateOutputClass();

				if ( (trackcancel != null) && !trackcancel.Continue() )
				{
					// The output class now exists, so a cancel empties the output parameter value
					// and reports the abort.
					valuesDict[_saveAsParamName].Empty();
					message.AddAbort((string)_resourceManager.GetResource(c_resources, "FunctionCancelled"));
					return;
				}

				if (saveAsTable)
				{
					message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "TableCreated"));
				}
				else
				{
					message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "FCCreated"));
				}

				message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "Processing"));

				// process the input
				_processor.ProcessCrimeCounts(pointsLayer);

				if ( (trackcancel != null) && !trackcancel.Continue() )
				{
					valuesDict[_saveAsParamName].Empty();
					message.AddAbort((string)_resourceManager.GetResource(c_resources, "FunctionCancelled"));
					return;
				}

				// processing has completed
				message.AddMessage((string)_resourceManager.GetResource("CrimeAnalyst2", "ProcessingComplete"));

				//	refresh the map in ArcMap
				base.Execute(paramvalues, trackcancel, envMgr, message);

                // Only in named-classification mode is the classify-by alias (and the normalise-by
                // field) translated into the actual output field names held in the processor's
                // field list.
                if (!classificationMethod)
				{
					GetClassifyNormaliseFields(valuesDict[_classifyByParamName]);
				}

				// check for unmatched values and compile report is need be
				this.CreateUnmatchedReport( ref message, valuesDict[_unmatchedValuesParamName], (IGeoProcessorSettings)envMgr, gpUtils, pointsLayer);
			}
			catch (CACoreException e)
			{
				// The tool's own exception types report just their message, while any other
				// exception reports its full text including the stack trace. Every case uses error
				// code 2.
				message.AddError(2, e.Message);
			}
			catch (CAToolsException e)
			{
				message.AddError(2, e.Message);
			}
			catch (Exception e)
			{
				message.AddError(2, e.ToString());
			}
			finally
			{
				gpMessages = null;
				gpMessage = null;
				gpUtils = null;
			}
		}

		/// <summary>
		/// Creates the parameters for this tool.
		/// </summary>
		/// <returns>Parameter array with the parameters for this tool.</returns>
		protected override IArray CreateParameters()
		{
			// Starts from the base parameter array and inserts the new parameters at fixed
			// positions 3, 4, 5, 6 and 9, then appends the report parameter at the end. Each
			// insert shifts the later parameters, so these positions depend on the base order and
			// on the order of the inserts here.
			IArray gpParameters = null;
			IGPParameterEdit classificationMethodParam,classificationParam, classificationFieldParam, classesParam, classifyByParam, unmatchedValuesReportParam;
			IGPBoolean trueValueObject, falseValueObject;
			IGPCodedValueDomain boolCodedValueDomain, classificationMethodCodedValueDomain;
			IGPValueTableType classesValueTableType;
			IGPDataType stringGPDataType;
			IGPValueTable classesGPValueTable;
			UID classificationMethodUID = new UIDClass();
			UID classesParamUID = new UIDClass();

			try
			{
				// Create a parameter array and populate it with the parameters for this tool
				gpParameters = base.CreateParameters();

				// create the required output gp types
				trueValueObject = new GPBooleanClass();
				// Two separate boolean objects act as the codes of the two-choice domain for the
				// classification method.
				falseValueObject = new GPBooleanClass();
				trueValueObject.Value = true;
				falseValueObject.Value = false;

				classificationMethodParam = new GPParameterClass();
				classificationMethodParam.Name = _classificationMethodParamName;
				classificationMethodParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationMethodDisplayName");
				classificationMethodParam.Enabled = true;
				classificationMethodParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				classificationMethodParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				classificationMethodParam.DataType = new GPBooleanTypeClass();
				// The default is true, so a new tool starts in attribute-based mode.
				classificationMethodParam.Value = (IGPValue)trueValueObject;
				boolCodedValueDomain = new GPCodedValueDomainClass();
				boolCodedValueDomain.AddCode((IGPValue)trueValueObject, (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationMethodTrue"));
				boolCodedValueDomain.AddCode((IGPValue)falseValueObject, (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationMethodFalse"));
				classificationMethodParam.Domain = (IGPDomain)boolCodedValueDomain;
				classificationMethodUID.Value = "CrimeAnalyst.CAGPClassificationMethod";
				// This custom control replaces the default boolean editor for the method choice.
				classificationMethodParam.ControlCLSID = classificationMethodUID;
				gpParameters.Insert(3, classificationMethodParam);

				classificationParam = new GPParameterClass();
				classificationParam.Name = _classificationParamName;
				classificationParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationDisplayName");
				// The parameter starts disabled. ValidateValues enables it whenever the method is
				// false.
				classificationParam.Enabled = false;
				classificationParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				classificationParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				classificationParam.DataType = new GPStringTypeClass();
				// The dependency makes the geoprocessing framework revalidate this parameter when
				// the method changes, and ValidateValues then reloads its list of classifications.
				classificationParam.AddDependency(_classificationMethodParamName);
				gpParameters.Insert(4, classificationParam);

				classificationFieldParam = new GPParameterClass();
				classificationFieldParam.Name = _classificationFieldParamName;
				classificationFieldParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassificationFieldDisplayName");
				classificationFieldParam.Enabled = true;
				classificationFieldParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				classificationFieldParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				classificationFieldParam.DataType = new GPStringTypeClass();
				// This parameter depends on the points layer, so its list of string fields is
				// rebuilt in ValidateValues when the layer changes.
				classificationFieldParam.AddDependency(_layerParamName);
				gpParameters.Insert(5, classificationFieldParam);

				classesValueTableType = new GPValueTableTypeClass();
				stringGPDataType = new GPStringTypeClass();
				// The classes value table has a single string column with width 60.
				// CreateOutputFieldList reads that column through CAOutputCCCoded.alias.
				classesValueTableType.AddDataType(stringGPDataType, (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClasessDT"), 60, null);
				classesGPValueTable = new GPValueTableClass();
				classesGPValueTable.AddDataType(stringGPDataType);
				((IGPValue)classesGPValueTable).Empty();

				classesParam = new GPParameterClass();
				classesParam.Name = _classesParamName;
				classesParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassesDisplayName");
				classesParam.Enabled = true;
				classesParam.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				classesParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				classesParam.DataType = (IGPDataType)classesValueTableType;
				classesParam.Value = (IGPValue)classesGPValueTable;
				// The classes list is rebuilt when the admin areas layer or the method changes,
				// because ValidateValues recreates its coded domain from scratch.
				classesParam.AddDependency(_adminAreasLayerParamName);
				classesParam.AddDependency(_classificationMethodParamName);
				classesParamUID.Value = "CrimeAnalyst.CAGPExtendedCheckedListBox";
				classesParam.ControlCLSID = classesParamUID;
				gpParameters.Insert(6, classesParam);

				classifyByParam = new GPParameterClass();
				classifyByParam.Name = _classifyByParamName;
				classifyByParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_ClassifyByDisplayName");
				// Classify-by starts disabled. ValidateValues enables it only when the output is a
				// feature class.
				classifyByParam.Enabled = false;
				classifyByParam.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				classifyByParam.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				classifyByParam.DataType = new GPStringTypeClass();
				classifyByParam.Category = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_Symbolisation");
				classificationMethodCodedValueDomain = new GPCodedValueDomainClass();
				IGPString strCAGPTotal = new GPStringClass();
				// At first the only choice is the total field, which is also the default value.
				// SetupClassifyAndNormaliseDomains later adds one entry for each selected class.
				strCAGPTotal.Value = _totalField;
				classificationMethodCodedValueDomain.AddCode((IGPValue)strCAGPTotal, _totalField);
				classifyByParam.Domain = (IGPDomain)classificationMethodCodedValueDomain;
				classifyByParam.AddDependency(_outputTypeParamName);
				classifyByParam.AddDependency(_classesParamName);
				classifyByParam.Value = (IGPValue)strCAGPTotal;
				gpParameters.Insert(9, classifyByParam);

				unmatchedValuesReportParam = new GPParameterClass();
				unmatchedValuesReportParam.Name = _unmatchedValuesParamName;
				unmatchedValuesReportParam.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_UnmatchedValuesDisplayName");
				unmatchedValuesReportParam.Enabled = true;
				unmatchedValuesReportParam.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				// This is an optional output text file. ValidateValues forces its type to text
				// file and checks that its folder exists.
				unmatchedValuesReportParam.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
				unmatchedValuesReportParam.DataType = new DETextFileTypeClass();
				unmatchedValuesReportParam.Value = new DETextFileClass();
				// It is added with Add rather than Insert, so it stays the last parameter.
				gpParameters.Add(unmatchedValuesReportParam);

				return gpParameters;
			}
			catch (Exception e)
			{
				// On failure the error is shown in a dialog and null is returned in place of a
				// parameter array.
				System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				// The return value has already been evaluated when finally runs, so nulling
				// gpParameters does not affect the array handed to the caller.
				gpParameters = null;
				classificationMethodParam = null;
				classificationParam = null;
				classesParam = null;
				classifyByParam = null;
				unmatchedValuesReportParam = null;
				trueValueObject = null;
				falseValueObject = null;
				boolCodedValueDomain = null;
				classificationMethodCodedValueDomain = null;
				classesValueTableType = null;
				stringGPDataType = null;
				classesGPValueTable = null;
				classificationMethodUID =  null;
				classesParamUID = null;
			}
		}

		/// <summary>
		/// Allows the tool to dynamically adapt to other parameters.
		/// </summary>
		/// <param name="paramvalues">The array of parameters.</param>
		/// <param name="updateValues">A Boolean indicating whether the tool is updating derived values. Use these to make any dynamic changes to the parameters before returning from UpdateParameters.</param>
		/// <param name="envMgr">Geoprocessing environment the dependency is being enforced for.</param>
		/// <returns>IGPMessagesBase object with the validation errors or warnings.</returns>
		protected override IGPMessages ValidateValues(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
		{
			// ValidateValues has no catch block, so any exception thrown while reading values or
			// building domains reaches the caller.
			IGPMessages gpMessages = null;
			IGPUtilities gpUtils = new GPUtilitiesClass();
			IGPCodedValueDomain cadomainClass;
			IGPParameterEdit classificationParam, classificationFieldParam, classesParam, classifyByParam, normaliseByParam;
			IGPParameter minParam, outputTypeParam;
			IGPMessages parentMessages = null; // these are the messages from the base class
			IGPMessages symbolisationParamMessages = null;
			System.Collections.ArrayList  classesList = null;
			bool classificationMethod = true;

			try
			{
				// load application settings
				CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

				// Base validation runs first, and its messages are merged in at the end with the
				// messages produced after the domains here change.
				parentMessages = base.ValidateValues(paramvalues, updateValues, envMgr);

				// Get the base validation messages
				gpMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);

				// Extract all parameters
				System.Collections.Generic.Dictionary<string, IGPValue> valuesDict = GPUtility.ExtractParameterValues(paramvalues, gpUtils, envMgr);

				// get all the parameters
				normaliseByParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _normaliseByParamName);
				classifyByParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _classifyByParamName);
				classificationParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _classificationParamName);
				classificationFieldParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _classificationFieldParamName);
				IGPParameter classificationMethodParam = GPUtility.GetParameterByName(paramvalues, _classificationMethodParamName);
				classesParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _classesParamName);
				IGPParameter outputCounts = GPUtility.GetParameterByName(paramvalues, _outputTypeParamName);
				// minParam is the classes parameter under another name. It is passed on so that
				// the selected rows can be validated against the classes domain.
				minParam  = (IGPParameter)classesParam;
				outputTypeParam  = (IGPParameter)outputCounts;
				IGPParameter unmatchedValuesReportParameter  = GPUtility.GetParameterByName( paramvalues, _unmatchedValuesParamName);

				classificationMethod = ((IGPBoolean)valuesDict[_classificationMethodParamName]).Value;
				// The classification dropdown can be used only in named-classification mode.
				classificationParam.Enabled = !classificationMethod;

                CACrimeCountsClasses ccClassifications;

                if (!classificationMethod)
				{
                    // The named classifications are loaded again on every validation pass, and the
                    // same list is later used to fill the classes domain.
                    ccClassifications = LoadCCClassifications(envMgr);
					classesList = ccClassifications.Classifications;
					LoadClassificationsDomain(ref classificationParam, classesList, updateValues);
				}
				else
				{
					// In attribute mode the classification parameter still gets a domain that
					// marks it as not required, although it is disabled.
					GPUtility.AddNotRequiredDomain(ref classificationParam, updateValues);
				}

				// Setup the classification field domain on change of layer parameter
				if ((valuesDict[_layerParamName] != null) && (!valuesDict[_layerParamName].IsEmpty()) )
				{
					// The string-field list is rebuilt only when the points layer has a value.
					SetUpClassificationFieldDomain( valuesDict[_layerParamName], ref classificationFieldParam, appSettings.FieldAlphaOrder);
				}

				// The classes domain is rebuilt from scratch. If neither branch below applies, it
				// is left empty, which clears the choices.
				cadomainClass = new GPCodedValueDomainClass();

                IGPString strValueClassificationFieldName = (IGPString)valuesDict[_classificationFieldParamName];
				if ( classificationMethod && (strValueClassificationFieldName != null) && (!String.IsNullOrEmpty(strValueClassificationFieldName.Value))
					&& (valuesDict[_layerParamName] != null) && (!valuesDict[_layerParamName].IsEmpty()) )
				{
					// there has ben no error with the layer field, so add unique values to the domain
                    IGPMessage errorMsg = (IGPMessage)gpMessages.Messages.get_Element(0);
					// Unique values are read from the layer only when the first message from the
					// first validation pass is not an error.
					if ( !errorMsg.IsError() )
					{
                        AddUniqueValuesToDomain(ref cadomainClass, ((IGPString)valuesDict[_classificationFieldParamName]).Value, valuesDict[_layerParamName], gpUtils);
					}
				}
				else if (!classificationMethod && (valuesDict[_classificationParamName] != null) && (!valuesDict[_classificationParamName].IsEmpty()))
				{
					// In named mode, the classes become the elements of the selected
					// classification instead of field values.
					AddClassificationsToDomain(ref cadomainClass, ((IGPString)valuesDict[_classificationParamName]).Value, classesList);
				}
                classesParam.Domain = (IGPDomain)cadomainClass;

				bool saveAsTable = ((IGPBoolean)valuesDict[_outputTypeParamName]).Value;
				// Classification symbology applies only to a feature class output, so the
				// parameter is disabled when the output is a table.
				classifyByParam.Enabled = !saveAsTable;

                // setup the normalise and classify domains
                symbolisationParamMessages = SetupClassifyAndNormaliseDomains( ref normaliseByParam, ref classifyByParam, (IGPValueTable)valuesDict[_classesParamName], minParam);

				// add schema to out put data element
				if (updateValues && (!valuesDict[_layerParamName].IsEmpty()) && (!valuesDict[_adminAreasLayerParamName].IsEmpty()) )
				{
					// A throwaway processor builds the output fields, and these are written into
					// the output data element so that its schema is known before Execute runs.
					AddSchemaToOutput( gpUtils, valuesDict, saveAsTable, appSettings, paramvalues, classificationMethod, envMgr);
				}

				IGPMessage outputPathMsg  = null;
				// A report path was entered. The value is first forced to the text file type, and
				// its folder is then checked. If the folder is missing, an error message is
				// prepared for the report parameter.
				if (unmatchedValuesReportParameter.Value.GetAsText().Length > 0)
				{
					// check if the path is an existing directory path
					IGPValue outputLocation = gpUtils.UnpackGPValue(unmatchedValuesReportParameter);
					gpUtils.PackGPValue( GPUtility.ChangeOutputTypeToTextFile( outputLocation), unmatchedValuesReportParameter);

					if (!System.IO.Directory.Exists( System.IO.Path.GetDirectoryName(unmatchedValuesReportParameter.Value.GetAsText() )))
					{
						outputPathMsg = new GPMessageClass();
                        outputPathMsg.Type = esriGPMessageType.esriGPMessageTypeError;
                        outputPathMsg.Description = (string)_resourceManager.GetResource(c_resources, "PathIsNotValid");
					}
				}

				// Validation is run again so that the messages reflect the domains just rebuilt.
				// The base messages and the symbolisation messages are then merged over it.
				gpMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);
				if (parentMessages != null)
				{
					gpMessages = GPUtility.MergeGPMessages( gpMessages, parentMessages, paramvalues.Count );
				}
				if (symbolisationParamMessages != null)
				{
					gpMessages = GPUtility.MergeGPMessages( gpMessages, symbolisationParamMessages, paramvalues.Count);
				}
				if (outputPathMsg != null)
				{
					// Message index 11 is the one shown against the report parameter, so the path
					// error replaces whatever validation put there.
					gpMessages.Replace(11, outputPathMsg);
				}
                // An error is added when the classes value and the normalise-by value have the
                // same text, so the same category cannot be chosen for both.
                if (!valuesDict[_classesParamName].IsEmpty() &
                    !valuesDict[_normaliseByParamName].IsEmpty() && (valuesDict[_classesParamName].GetAsText() == valuesDict[_normaliseByParamName].GetAsText()))
				{
					gpMessages.AddError(-1, (string)_resourceManager.GetResource( c_resources, "CrimeCounts_NormalError"));
				}

				return gpMessages;
			}
			finally
			{
				gpMessages = null;
				gpUtils = null;
				cadomainClass = null;
				classificationParam = null;
				classificationFieldParam = null;
				classesParam = null;
				classifyByParam = null;
				normaliseByParam = null;
                minParam = null;
			}
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Builds a new classify-by domain but adds to the existing normalise-by domain. Both get
		/// the total field first, then one entry for each selected class. The returned messages
		/// stay null unless the classes table is non-empty and was checked against the classes
		/// domain.
		/// </summary>
		private IGPMessages SetupClassifyAndNormaliseDomains( ref IGPParameterEdit normaliseByParam, ref IGPParameterEdit classifyByParam,
																IGPValueTable classesValueTable, IGPParameter classesParam)
		{
			IGPCodedValueDomain classifyCodedDomain, normaliseCodedDomain;
			IGPMessages messages = null;

			classifyCodedDomain = new GPCodedValueDomainClass();
			normaliseCodedDomain = (IGPCodedValueDomain)((IGPParameter)normaliseByParam).Domain;

			IGPString classifyValue = new GPStringClass();
			classifyValue.Value = _totalField;
			classifyCodedDomain.AddCode((IGPValue)classifyValue, _totalField);
			// The same total value object is added as a code in both domains.
			normaliseCodedDomain.AddCode((IGPValue)classifyValue, _totalField);
			// Per-row entries are added only if every selected row passes validation against the
			// classes domain. Otherwise both lists keep just the total field.
			if ( !((IGPValue)classesValueTable).IsEmpty() && (classesValueTable.RecordCount > 0) &&
				 GPUtility.ValidateGPValueTableAgainstDomain(classesValueTable, (IGPCodedValueDomain)classesParam.Domain, classesParam.DisplayName, out messages))
			{
				for (int i = 0; i < classesValueTable.RecordCount; i++)
				{
					IGPString classesItem = new GPStringClass();
                    string strValue = classesValueTable.GetValue(i, (int)CAOutputCCCoded.alias).GetAsText();
					classesItem.Value = strValue;
					IGPValue availableValue = ((IGPCodedValueDomain)classesParam.Domain).FindValue(strValue);
					// Text that is not a value in the classes domain is kept as typed.
					if (availableValue == null) // check if the value is related to a special case (eg total for the CCCoded)
					{
						classesItem.Value = strValue;
					}
					else
					{
						IGPCodedValueDomain codedDomainClasses = (IGPCodedValueDomain)classesParam.Domain;
						for (int j = 0; j < codedDomainClasses.CodeCount; j++)
						{
							// When a domain entry's name matches the row text, both the code value
							// and the display name become that entry's value text.
							if (codedDomainClasses.get_Name(j) == strValue)
							{
								classesItem.Value = codedDomainClasses.get_Value(j).GetAsText();
								strValue = codedDomainClasses.get_Value(j).GetAsText();
								break;
							}
						}
					}
					classifyCodedDomain.AddCode((IGPValue)classesItem, strValue);
					normaliseCodedDomain.AddCode((IGPValue)classesItem, strValue);
				}
			}
			classifyByParam.Domain = (IGPDomain)classifyCodedDomain;
			normaliseByParam.Domain = (IGPDomain)normaliseCodedDomain;

			return messages;
		}

		/// <summary>
		/// Finds the classification by exact name and adds one code for each of its elements. If no
		/// item matches, the new instance stays selected, and its elements are added only if its
		/// name is non-null.
		/// </summary>
		private void AddClassificationsToDomain(ref IGPCodedValueDomain codedDomainClasses, string selectedClassificationName, System.Collections.ArrayList classes)
		{
			if ((selectedClassificationName != null) && (!String.IsNullOrEmpty(selectedClassificationName)))
			{
				Classification selectedClassification = new Classification();
				foreach (Classification item in classes)
				{
					if (item.name == selectedClassificationName)
					{
						selectedClassification = item;
						break;
					}
				}
				if (selectedClassification.name != null)
				{
					foreach (ClassificationElement element in selectedClassification.elements)
					{
						IGPString classesItem = new GPStringClass();
						// The code value is the alias itself, and its name has spaces replaced by
						// underscores. For example, alias "Vehicle Crime" is given the name
						// "Vehicle_Crime" with the value "Vehicle Crime".
						string strValue = element.alias.Replace(" ", "_");
						classesItem.Value = element.alias;
						codedDomainClasses.AddCode((IGPValue)classesItem, strValue);
					}
				}
			}
		}

		/// <summary>
		/// Reads the distinct values of the classification field from the points layer's cursor and
		/// adds each one as a code whose value and name are the same text.
		/// </summary>
		private void AddUniqueValuesToDomain(ref IGPCodedValueDomain codedDomainClasses, string classificationField, IGPValue layerValue, IGPUtilities gpUtils)
		{
			object layer;
			int fieldIndex;

			ICursor cursor = GPUtility.GetInputCursor(layerValue, gpUtils, out layer);
            if (layerValue is IDEFeatureClass)
            {
                // The field is found by alias name, either through the feature class fields or
                // through the layer's table fields, depending on the type of the layer value.
                fieldIndex = ((IFields)layer).FindFieldByAliasName(classificationField);
            }
            else
            {
                fieldIndex = CAUtility.FindFieldByAlias((ITableFields)layer, classificationField);
            }

            // If the alias is not found, the domain is left without codes, so no classes can be
            // offered.
            if (fieldIndex >= 0)
			{
				System.Collections.ArrayList values = CADataUtility.GetUniqueValues(0, cursor, fieldIndex, (CAProgressDialog)null);

                foreach (string item in values)
                {
                    IGPString classesItem = new GPStringClass();
                    classesItem.Value = item;
                    codedDomainClasses.AddCode((IGPValue)classesItem, item);
                }
            }
        }

        private void SetUpClassificationFieldDomain(IGPValue pointLayerValue, ref IGPParameterEdit classificationFieldParam, bool sorted)
		{
	        // set up the combo box for selecting the field for classification - only use string fields
			IGPFieldDomain fieldDomain = new GPFieldDomainClass();
	        fieldDomain.AddType(esriFieldType.esriFieldTypeString);
	        // Only fields of string type are listed, which limits the classification to text
	        // fields.
	        IArray stringFields = fieldDomain.MakeList(pointLayerValue);

			// If the field list comes back null, the parameter keeps its previous domain.
			if (stringFields != null)
			{
				if (sorted)
				{
					// The fields are sorted only when the application's field alpha order setting
					// is on.
					CAUtility.SortFieldArray(stringFields);
				}
	            IGPCodedValueDomain stringFieldDomain = new GPCodedValueDomainClass();
	            for (int i=0; i<stringFields.Count; i++)
	            {
                    IGPString classificationsItem = new GPStringClass();
	                IField field = (IField)stringFields.get_Element(i);
	                classificationsItem.Value = field.Name;
	                stringFieldDomain.AddCode((IGPValue)classificationsItem, field.Name);
	            }
				classificationFieldParam.Domain = (IGPDomain)stringFieldDomain;
			}
		}

		/// <summary>
		/// Builds a processor with an empty path, name and config keyword purely to produce the
		/// output field list, then packs that list into the output parameter's schema. This
		/// overwrites _processor, which Execute later replaces with its own.
		/// </summary>
		private void AddSchemaToOutput( IGPUtilities gpUtils, System.Collections.Generic.Dictionary<string, IGPValue> valuesDict, bool saveAsTable,
										CAApplicationSettings appSettings, IArray paramvalues, bool attributeBased, IGPEnvironmentManager envMgr)
		{
			Object anyLayer, adminAreasLayer;
			GPUtility.GetLayerFromGPLayer( valuesDict[_adminAreasLayerParamName], gpUtils, out anyLayer, out adminAreasLayer);

			IDataElement outputDataElement = (IDataElement)valuesDict[_saveAsParamName];

			// The container type stays 0 while no output path has been entered.
			CAUtility.CADataTypes outputType = 0;
			if (!((IGPValue)outputDataElement).IsEmpty())
			{
				IName outputDataElementAsName = gpUtils.CreateParentFromCatalogPath(outputDataElement.CatalogPath);
				outputType = GPUtility.DetermineContainerType( outputDataElementAsName);
			}

			// get fields to carry
			System.Collections.Generic.List<CarryField> carryFields = GetCarryFields( valuesDict[_transferFieldsParamName], adminAreasLayer);

			if (!saveAsTable)
			{
				_processor = new CACrimeCountsProcessor( carryFields, "", "", appSettings.SpatialReference, appSettings.XYDomain, outputType, "", anyLayer );
			}
			else
			{
				_processor = new CACrimeCountsProcessor( carryFields, "", "", outputType, "", anyLayer );
			}

			_processor.Simple = false;
			IGPParameter classesParam = GPUtility.GetParameterByName( paramvalues, _classesParamName);
			IGPValueTable gpClassesValueTable = (IGPValueTable)valuesDict[_classesParamName];
			if (attributeBased)
			{
				_processor.OutFieldNames = this.CreateOutputFieldList(gpClassesValueTable);
			}
			else
			{
				IGPString gpSelectedClassificationName = (IGPString)valuesDict[_classificationParamName];
				// If no classification is selected, the output field names are not set on this
				// processor.
				if (gpSelectedClassificationName != null)
				{
					_processor.OutFieldNames = this.CreateOutputFieldList((IGPCodedValueDomain)classesParam.Domain, gpClassesValueTable, envMgr, gpSelectedClassificationName);
				}
			}

			ISpatialReference srOut;
			object outTableFields;
			ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass;
			// The input fields and the spatial reference are read through the layer when the
			// object is a feature layer, and directly from the feature class otherwise.
			if (anyLayer is ESRI.ArcGIS.Carto.IFeatureLayer)
			{
				outTableFields = (ITableFields)anyLayer;
				ESRI.ArcGIS.Carto.IDisplayTable displayTable = (ESRI.ArcGIS.Carto.IDisplayTable)anyLayer;
				featureClass = ((ESRI.ArcGIS.Carto.IFeatureLayer)anyLayer).FeatureClass;
				srOut = ((IGeoDataset)featureClass).SpatialReference;
			}
			else
			{
				featureClass = (ESRI.ArcGIS.Geodatabase.IFeatureClass)anyLayer;
				srOut = ((IGeoDataset)featureClass).SpatialReference;
				outTableFields = featureClass.Fields;
			}

			IFields outputFields;
			if (!saveAsTable)
			{
				// A feature class output gets geometry-capable fields built with the input's
				// spatial reference. A table output gets table fields only.
				outputFields = _processor.CreateFieldsForFeatureclass( outTableFields, srOut, -1);
			}
			else
			{
				outputFields = _processor.CreateFieldsForTable( outTableFields);
			}

			((IDETable)outputDataElement).Fields = outputFields;
			gpUtils.PackGPValue((IGPValue)outputDataElement, GPUtility.GetParameterByName( paramvalues, _saveAsParamName));
		}

		/// <summary>
		/// Turns the classify-by alias into the processor's actual field name, and does the same
		/// for the normalise-by field, by matching aliases in OutFieldNames. For example, alias
		/// "THEFT" with actualName "THEFT_1" gives _classifyByField "THEFT_1". A field is matched
		/// against the normalise-by alias only if it does not match the classify-by alias.
		/// </summary>
		private void GetClassifyNormaliseFields(IGPValue classifyByValue)
		{
			_classifyByField = classifyByValue.GetAsText();

			foreach (CrimeCountsField field in _processor.OutFieldNames)
			{
				if (field.alias == _classifyByField)
				{
					_classifyByField = field.actualName;
				}
				else if (field.alias == _normaliseByField)
				{
					_normaliseByField = field.actualName;
				}
			}
		}

		/// <summary>
		/// Adds each classification name as both the code value and the name. When values are being
		/// updated and the user has not altered the parameter, the first entry is selected as the
		/// default.
		/// </summary>
		private void LoadClassificationsDomain(ref IGPParameterEdit classificationsParam, System.Collections.ArrayList classes, bool updateValues)
		{
			IGPString classificationsItem = new GPStringClass();
			IGPCodedValueDomain codedValueDomain = new GPCodedValueDomainClass();
			// add classifications to the coded value list to populate the combo box
			foreach (Classification classification in classes)
			{
				classificationsItem = new GPStringClass();
				classificationsItem.Value = classification.name;
				codedValueDomain.AddCode((IGPValue)classificationsItem, classification.name);
			}
			classificationsParam.Domain = (IGPDomain)codedValueDomain;

			if ( updateValues && (codedValueDomain.CodeCount > 0) && !((IGPParameter)classificationsParam).Altered)
			{
				// display and set the 1st value in the dropdown, if none selected
				classificationsParam.Value = codedValueDomain.get_Value(0);
			}
			classificationsItem = null;
		}

		/// <summary>
		/// Builds the report text from the processor's unmatched count. The values are shown in the
		/// messages only when the count is positive, while the file, if one was requested, is
		/// written in both cases.
		/// </summary>
		private void CreateUnmatchedReport( ref IGPMessages messages, IGPValue unMatchedReportValue, IGeoProcessorSettings gpSettings, IGPUtilities gpUtils, object pointsLayer)
		{
			long unmatchedValues = _processor.TotalUnmatched;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (unmatchedValues > 0)
			{
				// there has been some unmatched values, get all unmatched values details
				string[] unmatchedRecords = _processor.ShowValuesUnMatched( null, pointsLayer);
				sb.AppendLine((string)_resourceManager.GetResource( c_resources, "CrimeCounts_ValuesNotMatched"));
				sb.AppendLine();

				foreach (string unmatchedValue in unmatchedRecords)
				{
					sb.AppendLine(unmatchedValue);
				}

				// display the unique values in the message area
				messages.AddMessage(sb.ToString());
			}
			else
			{
				sb.AppendLine((string)_resourceManager.GetResource( c_resources, "CrimeCounts_NoUnmatched"));
			}

			//write out the report text to the data element
			if (!unMatchedReportValue.IsEmpty())
			{
				try
				{
					// Overwrite checking and file writing failures are wrapped in
					// CAToolsException, so Execute reports only their message.
					this.CheckForOverwrite( gpSettings, unMatchedReportValue, gpUtils);
				}
				catch (Exception e)
				{
					throw new CAToolsException((string)_resourceManager.GetResource( c_resources, "CrimeCounts_NotGenerateReport") + " " + e.Message, e);
				}
				IDataElement unMatchedReport = (IDataElement)unMatchedReportValue;
				try
				{
					using (System.IO.StreamWriter sw = System.IO.File.CreateText(unMatchedReport.CatalogPath))
					{
						sw.Write(sb);
						sw.Close();
					}
				}
				catch (Exception e)
				{
					throw new CAToolsException((string)_resourceManager.GetResource( c_resources, "CrimeCounts_NotGenerateReport") + " " + e.Message, e);
				}
				// After the file is written, the parameter value is emptied.
				unMatchedReportValue.Empty();
			}
		}

		/// <summary>
		/// Creates a list of CrimeCountsFields from the specified GP value table.
		/// </summary>
		/// <param name="gpClassesValueTable">GP value table to read from.</param>
		/// <returns>CrimeCountsFields object lists.</returns>
		private System.Collections.Generic.List<CrimeCountsField> CreateOutputFieldList(IGPValueTable gpClassesValueTable)
		{
			// In attribute mode each table row is a single value. For example, alias O'Brien has
			// its quote doubled, giving search value 'O''Brien'. A null alias concatenates as
			// empty, giving ''.
			string alias;
			System.Collections.Generic.List<CrimeCountsField> outputFields = new System.Collections.Generic.List<CrimeCountsField>();

			for (int i = 0; i < gpClassesValueTable.RecordCount; i++)
			{
				CrimeCountsField outputField = new CrimeCountsField();
                alias = gpClassesValueTable.GetValue(i, (int)CAOutputCCCoded.alias).GetAsText();
                outputField.alias = alias;
                outputField.searchValues = "'" + (alias == null ? alias : alias.Replace("'", "''")) + "'";
				outputField.actualName = "";
				outputFields.Add(outputField);
			}
			return outputFields;
		}

        /// <summary>
		/// Creates a list of CrimeCountsFields from the specified GP value table and classification.
		/// </summary>
		/// <param name="classesDomain">The codedvaluedomain of the classes.</param>
		/// <param name="gpClassesValueTable">GP value table to read from.</param>
		/// <param name="gpSelectedClassificationName">The classification to filter values by.</param>
		/// <param name="envMgr">GP environment to read from.</param>
		/// <returns>CrimeCountsFields object lists.</returns>
		private System.Collections.Generic.List<CrimeCountsField> CreateOutputFieldList(IGPCodedValueDomain classesDomain, IGPValueTable gpClassesValueTable, IGPEnvironmentManager envMgr, IGPString gpSelectedClassificationName)
		{
			// In named mode each selected row is resolved to a classification element, and all of
			// that element's values are joined into one quoted, comma-separated search list.
			string alias;
			System.Collections.Generic.List<CrimeCountsField> outputFields = new System.Collections.Generic.List<CrimeCountsField>();

			// get the available classifications
            CACrimeCountsClasses ccClassifications = LoadCCClassifications(envMgr);
            System.Collections.ArrayList classes = ccClassifications.Classifications;

			IGPValue gpValue, gpCodedvalue;
			ClassificationElement classificationElement;
			Classification selectedClassification = new Classification();
			// The classification is matched by exact name. If none matches, the new instance stays
			// in use for the element lookups.
			foreach (Classification item in classes)
			{
				if (item.name == gpSelectedClassificationName.Value)
				{
					selectedClassification = item;
					break;
				}
			}

			for (int i = 0; i < gpClassesValueTable.RecordCount; i++)
			{
				CrimeCountsField outputField = new CrimeCountsField();
                gpValue = gpClassesValueTable.GetValue(i, (int)CAOutputCCCoded.alias);
				// If the row text is a value in the classes domain, that domain value becomes the
				// alias; otherwise the row text is used as it stands.
				gpCodedvalue = classesDomain.FindValue(gpValue.GetAsText());
				if (gpCodedvalue == null)
				{
					alias = gpValue.GetAsText();
				}
				else
				{
					alias = gpCodedvalue.GetAsText();
				}
                outputField.alias = alias;

				// get the element
				classificationElement = ClassificationElement.FindElementByAlias( selectedClassification.elements, alias);

				// add the possible values as the search fields
				System.Collections.ArrayList values = classificationElement.possibleValues ?? new System.Collections.ArrayList();
				ClassificationElement.GetElementValues( classificationElement, ref values);

				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				string escapedStringValue;
				foreach (string str in values)
				{
					if (str.IndexOf("'") != -1)
					{
						escapedStringValue = str.Replace("'", "''");
					}
					else
					{
						escapedStringValue = str;
					}
					sb.Append("'" + escapedStringValue + "',");
				}
                // For example, values A and B's are built as 'A','B''s', and the trailing comma is
                // trimmed. An empty value list gives an empty string.
                outputField.searchValues = sb.ToString().TrimEnd(new char[] { ',' });
                outputField.actualName = "";
				outputFields.Add(outputField);
			}
			return outputFields;
		}

		#endregion
	}
}
