using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Tools;


namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	/// <summary>
	/// Registered for COM under this GUID and ProgID with no class interface, so the geoprocessing
	/// framework can create the function by these identities; they must stay stable once
	/// registered.
	/// </summary>
	[Guid("AF96D5FE-5DA3-4410-8DEC-6D9B19B9837E")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("CrimeAnalyst.GPSelectByDateTime")]
	public class GPSelectByDateTime: IGPFunction
	{
		#region Variables

		/// <summary>
		/// Resource set for every tool-specific string; shared error text and titles come from the
		/// "CrimeAnalyst" set instead.
		/// </summary>
		private const string c_resources = "Geoprocessing";
		/// <summary>
		/// Parameter names are read from resources once, in the constructor. CreateParameters gives
		/// parameters these names, and Validate, ExecuteFunction and SetupSearchConditions find
		/// them again through GPUtility.GetParameterByName, so each pair stays in step as long as
		/// both sides use these fields.
		/// </summary>
		private readonly string _layerParamName;
		private readonly string _selectionMethodParamName;
		private readonly string _dateFormatParamName;
		private readonly string _dateRecordingParamName;
		private readonly string _fromDateParamName;
		private readonly string _toDateParamName;
		private readonly string _fromTimeParamName;
		private readonly string _toTimeParamName;
		private readonly string _outputParamName;
		/// <summary>
		/// Category names group the optional parameters into date, time-of-day and day-of-week
		/// sections of the tool dialog.
		/// </summary>
		private readonly string _selectByDateCategoryName;
		private readonly string _searchDateParamName;
		private readonly string _endDateParamName;
		private readonly string _startAndEndTimesParamName;
		private readonly string _selectByTimeofDayCategoryName;
		private readonly string _timeOfDayParamName;
		private readonly string _selectDayOfWeekCategoryName;
		private readonly string _dayOfWeekParamName;

		/// <summary>
		/// Function name object obtained from the factory in the constructor and handed back
		/// unchanged by FullName.
		/// </summary>
		private IName _fullName = null;
		/// <summary>
		/// Cached parameter definitions. Validate and ExecuteFunction create them on first use and
		/// pass them to InternalValidate as the reference definitions for the incoming values.
		/// </summary>
		private IArray _params = null;
		private CAResourceManager _resourceManager = CAResourceManager.Instance;

		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Looks up the function name and every parameter and category name. If any lookup throws,
		/// a message box reports it and the remaining name fields stay null.
		/// </summary>
		public GPSelectByDateTime()
		{
			try
			{
				// The factory resolves the resource-named function into the IName object that the
				// framework reads through FullName.
				IGPFunctionFactory gpFunctionFactory = new GeoprocessingFactory.CAGPFunctionFactory() as IGPFunctionFactory;
				this._fullName = (IName)gpFunctionFactory.GetFunctionName(_resourceManager.GetResource(c_resources, "SelectByDateTime_Name"));

				this._layerParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputLayerName");
				this._selectionMethodParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SelectionMethodName");
				this._dateFormatParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputDateFormatName");
				this._dateRecordingParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputDateRecordingName");
				this._fromDateParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputFromDateName");
				this._toDateParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputToDateName");
				this._fromTimeParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputFromTimeName");
				this._toTimeParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputToTimeName");
				this._outputParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_OutputName");
				this._selectByDateCategoryName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SelectByDateCategory");
				this._searchDateParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SearchDateName");
				this._endDateParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_EndDateName");
				this._startAndEndTimesParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_StartAndEndTimesName");
				this._selectByTimeofDayCategoryName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SelectByTimeCategory");
				this._timeOfDayParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_TimeOfDayName");
				this._selectDayOfWeekCategoryName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SelectByDayCategory");
				this._dayOfWeekParamName = _resourceManager.GetResource(c_resources, "SelectByDateTime_DayOfWeekName");
			}
			catch (Exception ex)
			{
				// The message joins the shared error text, the short title and the full exception
				// text, including the stack trace, and uses the short title as the caption.
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		/// <summary>
		/// Drops the COM references held by this instance when it is finalized.
		/// </summary>
		~GPSelectByDateTime()
		{
			this._fullName = null;
			this._params = null;
		}

		#endregion

		#region IGPFunction Members

		public UID DialogCLSID
		{
			get { return null; } // Use default dialog
		}
		/// <summary>
		/// Localized tool name shown in the framework. If the lookup fails, an empty string is
		/// returned after the error box.
		/// </summary>
		public string DisplayName
		{
			get
			{
				try
				{
					return _resourceManager.GetResource(c_resources, "SelectByDateTime_DisplayName");
				}
				catch (Exception ex)
				{
					MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
					return "";
				}
			}
		}
		/// <summary>
		/// All work happens in ExecuteFunction, which reports failures through the message object
		/// rather than by throwing.
		/// </summary>
		public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
		{
			this.ExecuteFunction(paramvalues, trackcancel, envMgr, message);
		}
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
					MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
					return null;
				}
			}
		}
		public object GetRenderer(IGPParameter pParam)
		{
			return null;
		}
		public int HelpContext
		{
			get { return 2056; }
		}
		/// <summary>
		/// Joins the install path, a "Help" folder and the resource-named help file; for an install
		/// path P and file name F the result is P\Help\F.
		/// </summary>
		public string HelpFile
		{
			get
			{
				string strInstallLocation = CAUtility.GetInstallPath();
				string helpPath = Path.Combine(Path.Combine(strInstallLocation, "Help"), _resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
				return helpPath;
			}
		}
		/// <summary>
		/// Licensing is decided entirely by CAUtility.CheckLicence.
		/// </summary>
		public bool IsLicensed()
		{
			return CAUtility.CheckLicence();
		}
		public string MetadataFile
		{
			get { return _resourceManager.GetResource(c_resources, "SelectByDateTime_MetaData"); }
		}
		public string Name
		{
			get { return _resourceManager.GetResource(c_resources, "SelectByDateTime_Name"); }
		}
		/// <summary>
		/// Builds a new parameter array on every call, unlike Validate and ExecuteFunction, which
		/// reuse the cached _params. Returns null if building fails.
		/// </summary>
		public IArray ParameterInfo
		{
			get
			{
				try
				{
					return this.CreateParameters();
				}
				catch (Exception ex)
				{
					MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
					return null;
				}
			}
		}
		/// <summary>
		/// Called with updateValues true while the user edits and with false from ExecuteFunction.
		/// Enabling, field domains, defaults and the output description are adjusted in place on
		/// paramvalues, and the validation messages are returned.
		/// </summary>
		public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
		{
			IGPUtilities gpUtilities = new GPUtilitiesClass();
			IGPMessages validateMessages = null;
			try
			{
				CAApplicationSettings config = GPUtility.LoadApplicationSettings(envMgr);

				// Lazily builds the reference definitions that InternalValidate checks the values
				// against.
				if (this._params == null)
					this._params = this.CreateParameters();
				// This first result is replaced by the second InternalValidate call further down,
				// after domains and values have been changed.
				validateMessages = gpUtilities.InternalValidate(this._params, paramvalues, updateValues, true, envMgr);

				// Date options
				IGPParameter dateSearchParam = GPUtility.GetParameterByName(paramvalues, this._searchDateParamName);
				IGPValue searchValue = gpUtilities.UnpackGPValue(dateSearchParam);
				// A search date counts as selected when its text is non-empty; this decides
				// whether the end date and start/end times can be used.
				bool isDateSelected = !String.IsNullOrEmpty(searchValue.GetAsText());

				// Date format options
				IGPParameter dateFormatParam = GPUtility.GetParameterByName(paramvalues, this._dateFormatParamName);
				// The date-format and date-recording options are both booleans from coded domains;
				// CreateParameters gives each a default of true.
				bool isDMYFormat = ((IGPBoolean)gpUtilities.UnpackGPValue(dateFormatParam)).Value;

				// Date Recording options
				IGPParameter dateRecordingParam = GPUtility.GetParameterByName(paramvalues, this._dateRecordingParamName);
				bool isCombDate = ((IGPBoolean)gpUtilities.UnpackGPValue(dateRecordingParam)).Value;

				// To date option
				IGPParameterEdit toDateParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._toDateParamName);
				// Reduces to !isCombDate, so the to-date field is offered only when the recording
				// option is false, whatever the format option is.
				toDateParam.Enabled = (isDMYFormat & !isCombDate) || (!isDMYFormat & !isCombDate);

				// From Time Input
				IGPParameterEdit fromTimeParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._fromTimeParamName);
				// Reduces to !isDMYFormat, so the from-time field depends only on the format
				// option.
				fromTimeParam.Enabled = (!isDMYFormat & isCombDate) || (!isDMYFormat & !isCombDate);

				// To Time Input
				IGPParameterEdit toTimeParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._toTimeParamName);
				// Needs both options false. With the defaults (both true), the to-date, from-time
				// and to-time fields are all disabled, which matches their initial state in
				// CreateParameters.
				toTimeParam.Enabled = !isDMYFormat & !isCombDate;

				// Set new parameters
				IGPParameterEdit endDateParameter = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._endDateParamName);
				// End date and start/end times stay disabled until a search date is entered.
				endDateParameter.Enabled = (isDateSelected) ? true : false;

				IGPParameterEdit timeParameter = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._startAndEndTimesParamName);
				timeParameter.Enabled = (isDateSelected) ? true : false;

				// Feature Layer input tests.
				IGPParameter inputFilter = GPUtility.GetParameterByName(paramvalues, this._layerParamName);
				IGPValue inputValue = gpUtilities.UnpackGPValue(inputFilter);
				// Field lists can only be built once an input layer or table has been given.
				if (inputValue != null)
				{
					// Create the domain for date searching from the input featureclass/table
					IGPFieldDomain dateFieldDom = new GPFieldDomainClass();
					// Only string and date fields are offered as date and time sources.
					dateFieldDom.AddType(esriFieldType.esriFieldTypeString);
					dateFieldDom.AddType(esriFieldType.esriFieldTypeDate);

					// MakeList returns the input's fields whose types are in this domain.
					IArray fields = dateFieldDom.MakeList(inputValue); // List of fields of feature class

					if (fields != null)
					{
						// Sort the list
						if (config.FieldAlphaOrder)
						{
							// Reorders the candidate fields when the configuration asks for
							// alphabetical order, so the dropdowns list them that way.
							CAUtility.SortFieldArray(fields);
						}

						// Create permenant domain to act as a backup if input feature class is null
						IGPCodedValueDomain dateFieldDomName = new GPCodedValueDomainClass();
						IGPCodedValueDomain dateFieldDomNotRequired = new GPCodedValueDomainClass();
						// Create coded value domain and populate it with the field objects
						for (int i = 0; i < fields.Count; i++)
						{
							IGPString fieldName = new GPStringClass();
							IField field = (IField)fields.get_Element(i);
							fieldName.Value = field.Name;
							// Each field's name serves as both the stored code value and the label
							// shown.
							dateFieldDomName.AddCode((IGPValue)fieldName, field.Name);
						}

						// Create the 'Not required' option for the domain.
						IGPString fieldNameNotRequired = new GPStringClass();
						// A single-entry domain holding the localized "not required" text is used
						// for whichever field parameters are disabled.
						string notRequiredString = _resourceManager.GetResource(c_resources, "NotRequiredString");
						fieldNameNotRequired.Value = notRequiredString;
						dateFieldDomNotRequired.AddCode((IGPValue)fieldNameNotRequired, notRequiredString);

						// From Date Input
						IGPParameterEdit fromDateParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._fromDateParamName);
						// An enabled field parameter gets the field list. A disabled one gets the
						// placeholder as its only choice, so the required parameter still holds a
						// value from its domain.
						if (((IGPParameter)fromDateParam).Enabled)
						{
							fromDateParam.Domain = (IGPDomain)dateFieldDomName;
							// The configured default field is applied only while updating and only
							// if the user has not changed the value, so a user's choice is never
							// overwritten.
							if (updateValues && !((IGPParameter)fromDateParam).Altered)
								GPUtility.SetDefaultValue(fromDateParam, config.DefaultFromDateFields, fields);
						}
						else
						{
							fromDateParam.Domain = (IGPDomain)dateFieldDomNotRequired;
							// The placeholder is written as the value only while updating; during
							// execution (updateValues false) the values are left as they came.
							if (updateValues)
								gpUtilities.PackGPValue((IGPValue)fieldNameNotRequired, fromDateParam);
						}

						// To Date Input
						IGPParameterEdit toDateFieldParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._toDateParamName);
						// Same enabled/disabled handling as the from-date field, with the
						// configured default to-date field names.
						if (((IGPParameter)toDateFieldParam).Enabled)
						{
							toDateFieldParam.Domain = (IGPDomain)dateFieldDomName;
							if (updateValues && !((IGPParameter)toDateFieldParam).Altered)
								GPUtility.SetDefaultValue(toDateFieldParam, config.DefaultToDateFields, fields);
						}
						else
						{
							toDateFieldParam.Domain = (IGPDomain)dateFieldDomNotRequired;
							if (updateValues)
								gpUtilities.PackGPValue((IGPValue)fieldNameNotRequired, toDateFieldParam);
						}

						// From Time Input
						IGPParameterEdit fromTimeFieldParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._fromTimeParamName);
						// Same handling, with the configured default from-time field names.
						if (((IGPParameter)fromTimeFieldParam).Enabled)
						{
							fromTimeFieldParam.Domain = (IGPDomain)dateFieldDomName;
							if (updateValues && !((IGPParameter)fromTimeFieldParam).Altered)
								GPUtility.SetDefaultValue(fromTimeFieldParam, config.DefaultFromTimeFields, fields);
						}
						else
						{
							fromTimeFieldParam.Domain = (IGPDomain)dateFieldDomNotRequired;
							if (updateValues)
								gpUtilities.PackGPValue((IGPValue)fieldNameNotRequired, fromTimeFieldParam);
						}

						// To Time Input
						IGPParameterEdit toTimeFieldParam = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, this._toTimeParamName);
						// Same handling, with the configured default to-time field names.
						if (((IGPParameter)toTimeFieldParam).Enabled)
						{
							toTimeFieldParam.Domain = (IGPDomain)dateFieldDomName;
							if (updateValues && !((IGPParameter)toTimeFieldParam).Altered)
								GPUtility.SetDefaultValue(toTimeFieldParam, config.DefaultToTimeFields, fields);
						}
						else
						{
							toTimeFieldParam.Domain = (IGPDomain)dateFieldDomNotRequired;
							if (updateValues)
								gpUtilities.PackGPValue((IGPValue)fieldNameNotRequired, toTimeFieldParam);
						}
					}
				}

				IGPParameter outputFC = GPUtility.GetParameterByName(paramvalues, this._outputParamName);
				IGPParameterEdit outputFCParamEdit = (IGPParameterEdit)outputFC;

				// Update the output featural dataset with the name of output feature class
				if (updateValues && !inputValue.IsEmpty())
				{
					IDataElement outputFCName = (IDataElement)gpUtilities.DecodeDETable(outputFC.Value);
					IFields table2InputFields = null;
					// The fields are taken from the data element behind the input, which can be a
					// feature layer's feature class, a table, or a table view's table. Any other
					// kind leaves the output unchanged.
					if (inputValue is IGPFeatureLayer && ((IGPFeatureLayer)inputValue).DEFeatureClass != null)
						table2InputFields = ((IDETable)((IGPFeatureLayer)inputValue).DEFeatureClass).Fields;
					else if (inputValue is IDETable)
						table2InputFields = ((IDETable)inputValue).Fields;
					else if (inputValue is IGPTableView && ((IGPTableView)inputValue).DETable != null)
						table2InputFields = ((IGPTableView)inputValue).DETable.Fields;
					else
						table2InputFields = null;

					if (table2InputFields != null)
					{
						((IDETable)outputFCName).Fields = table2InputFields;
						gpUtilities.PackGPValue((IGPValue)outputFCName, outputFC);
					}
				}

				// Check for invalid path
				IGPMessage errorMessage = null;
				// The path is checked only when some output text has been entered; an empty output
				// is left to InternalValidate.
				if (outputFC.Value.GetAsText().Length > 0)
				{
					IDataElement outputFCDataElement = (IDataElement)gpUtilities.DecodeDETable(outputFC.Value);
					// CheckOutputValue receives the element by reference against the configured
					// default directory; a false result becomes a path error.
					if (!(GPUtility.CheckOutputValue(ref outputFCDataElement, config.DefaultDirectory)))
					{
						errorMessage = new GPMessageClass();
						errorMessage.Description = _resourceManager.GetResource(c_resources, "PathIsNotValid");
						errorMessage.Type = esriGPMessageType.esriGPMessageTypeError;
					}
					else
					{
						try
						{
							// An exception while resolving the parent container lands in the catch
							// below as an invalid-output error.
							IName parentName = gpUtilities.CreateParentFromCatalogPath(outputFCDataElement.CatalogPath);
							CAUtility.CADataTypes parentType = GPUtility.DetermineContainerType(parentName);

							// If an invalid catalog path is entered, Workspace type returns,
							// If so change to shapefile
							if (parentType == CAUtility.CADataTypes.Workspace)
							{
								gpUtilities.PackGPValue(GPUtility.ChangeOutputTypeToShapefile((IGPValue)outputFCDataElement), outputFC);
							}
						}
						catch
						{
							errorMessage = new GPMessageClass();
							errorMessage.Description = _resourceManager.GetResource(c_resources, "ErrorOutFCInvalid");
							errorMessage.Type = esriGPMessageType.esriGPMessageTypeError;
						}
					}
				}

				// Validate once more after changing the coded value domain
				validateMessages = gpUtilities.InternalValidate(this._params, paramvalues, updateValues, true, envMgr);
				if (errorMessage != null)
				{
					// Index 8 is the output parameter's position in the array built by
					// CreateParameters, so the path error replaces the message produced for the
					// output.
					validateMessages.Replace(9 - 1, errorMessage);
				}

				IGPParameter dayWeekParam = GPUtility.GetParameterByName(paramvalues, this._dayOfWeekParamName);
				bool isDayWeekEmpty = gpUtilities.UnpackGPValue(dayWeekParam).IsEmpty();

				IGPParameter timeOfDayParam = GPUtility.GetParameterByName(paramvalues, this._timeOfDayParamName);
				// isTimeOfDayParam is true when the time-of-day table is empty.
				bool isTimeOfDayParam = gpUtilities.UnpackGPValue(timeOfDayParam).IsEmpty();

				// At least one criterion is required: a search date, one or more weekdays, or a
				// time-of-day range. Otherwise a general error is added.
				if (!(isDateSelected) & isDayWeekEmpty & isTimeOfDayParam)
				{
					validateMessages.AddError(-1, _resourceManager.GetResource(c_resources, "SelectByDateTime_ErrorSelection"));
				}
				return validateMessages;
			}

			catch (Exception ex)
			{
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				// Returns whatever messages were produced before the exception; this is null if
				// the failure came before the first InternalValidate.
				return validateMessages;
			}
		}

		#endregion

		#region Private Functions
		/// <summary>
		/// Builds the fourteen parameter definitions in a fixed order. Positions matter: Validate
		/// replaces the message at index 8, the output. On failure the partly filled array, or
		/// null, is returned after an error box.
		/// </summary>
		private IArray CreateParameters()
		{
			IArray parameters = null;

			IGPParameterEdit param0;
			IGPParameterEdit param1;
			IGPParameterEdit param2;
			IGPParameterEdit param3;
			IGPParameterEdit param4;
			IGPParameterEdit param5;
			IGPParameterEdit param6;
			IGPParameterEdit param7;
			IGPParameterEdit param8;
			IGPParameterEdit param9;
			IGPParameterEdit param10;
			IGPParameterEdit param11;
			IGPParameterEdit param12;
			IGPParameterEdit param13;
			IBStringArray dependentList;

			// Done individually as required per field input
			UID dateFormat = new UIDClass();
			UID dateRecording = new UIDClass();
			UID startAndEndTimesUID = new UIDClass();
			UID calendarUID = new UIDClass();
			UID timeUID = new UIDClass();
			UID dayWeekListUID = new UIDClass();

			try
			{
				// Create the data types
				// Day selection available if times are recorded
				IGPValueTableType timeRangeDateValueTableType = new GPValueTableTypeClass();
				IGPDataType timeOfDataType = new GPStringTypeClass();
				timeRangeDateValueTableType.AddDataType(timeOfDataType,
							_resourceManager.GetResource(c_resources, "SelectByDateTime_TimeOfDayDT"),
							5, null);
				IGPValueTable defaultTimeRange = new GPValueTableClass();
				defaultTimeRange.AddDataType(timeOfDataType);
				((IGPValue)defaultTimeRange).Empty();

				// Create the data types
				// Day selection available if times are recorded
				IGPValueTableType timeValueTableType = new GPValueTableTypeClass();
				IGPDataType oneTimeOfDataType = new GPStringTypeClass();
				timeValueTableType.AddDataType(oneTimeOfDataType,
							_resourceManager.GetResource(c_resources, "SelectByDateTime_StartAndEndTimesDT"),
							5, null);
				IGPValueTable defaultTime = new GPValueTableClass();
				defaultTime.AddDataType(oneTimeOfDataType);
				((IGPValue)defaultTime).Empty();

				// This has to be defined at a higher level than the searchParams list (due to order of display).
				IGPValueTableType dayWeekListValueTableType = new GPValueTableTypeClass();
				IGPDataType dayWeekListDataType = new GPStringTypeClass();
				dayWeekListValueTableType.AddDataType(dayWeekListDataType,
							_resourceManager.GetResource(c_resources, "SelectByDateTime_DayOfWeekDT"),
							10, null);
				IGPValueTable defaultValueTable = new GPValueTableClass();
				defaultValueTable.AddDataType(dayWeekListDataType);
				((IGPValue)defaultValueTable).Empty();

				// We create empty values of date data type that will serve as defaults
				IGPValue defdate = new GPDateClass();
				defdate.Empty();

				// True and false values used both as coded values in the two option domains and,
				// through input, as the default true for both options.
				IGPBoolean input = new GPBooleanClass();
				IGPBoolean output = new GPBooleanClass();
				input.Value = true;
				output.Value = false;

				// Input parameters
				parameters = new ESRI.ArcGIS.esriSystem.ArrayClass();

				// Index 0: the required input layer. Its virtual table domain restricts what may
				// be picked.
				param0 = new GPParameterClass();
				param0.Name = this._layerParamName;
				param0.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputLayerDisplayName");
				param0.Enabled = true;
				param0.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param0.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param0.DataType = (IGPDataType)new GPFeatureLayerTypeClass();
				param0.Value = (IGPValue)new ESRI.ArcGIS.Geoprocessing.GPFeatureLayerClass();
				IGPVirtualTableDomain param0Domain = new GPVirtualTableDomainClass();
				param0.Domain = (IGPDomain)param0Domain;
				parameters.Add(param0);

				// Index 1: selection method. ExecuteFunction compares its text with the literal
				// "CreateSelection" and inverts the selection for any other value.
				param1 = new GPParameterClass();
				param1.Name = this._selectionMethodParamName;
				param1.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SelectionMethodDisplayName");
				param1.Enabled = true;
				param1.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param1.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param1.DataType = (IGPDataType)new GPStringTypeClass();

				IGPCodedValueDomain selMethodDomain = new GPCodedValueDomainClass();
				selMethodDomain.AddStringCode("CreateSelection", _resourceManager.GetResource(c_resources, "SelectByDateTime_SelMethodCreate"));
				selMethodDomain.AddStringCode("RemoveSelection", _resourceManager.GetResource(c_resources, "SelectByDateTime_SelMethodRemove"));

				param1.Domain = (IGPDomain)selMethodDomain;
				// Defaults to the first code, "CreateSelection".
				param1.Value = selMethodDomain.get_Value(0);
				parameters.Add(param1);

				// Index 2: the date-format option, a boolean shown with the control registered as
				// CrimeAnalyst.CAGPDateFormat.
				param2 = new GPParameterClass();
				param2.Name = this._dateFormatParamName;
				param2.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputDateFormatDisplayName");
				param2.Enabled = true;
				param2.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param2.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param2.DataType = (IGPDataType)new GPBooleanTypeClass();
				param2.Value = (IGPValue)input;

				IGPCodedValueDomain param2Domain = new GPCodedValueDomainClass();
				param2Domain.AddCode((IGPValue)input,
						_resourceManager.GetResource(c_resources, "SelectByDateTime_FormatTrue"));
				param2Domain.AddCode((IGPValue)output,
						_resourceManager.GetResource(c_resources, "SelectByDateTime_FormatFalse"));
				param2.Domain = (IGPDomain)param2Domain;
				dateFormat.Value = "CrimeAnalyst.CAGPDateFormat";
				param2.ControlCLSID = dateFormat;
				parameters.Add(param2);

				// Index 3: the date-recording option, a boolean shown with its own registered
				// control.
				param3 = new GPParameterClass();
				param3.Name = this._dateRecordingParamName;
				param3.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputDateRecordingDisplayName");
				param3.Enabled = true;
				param3.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param3.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param3.DataType = (IGPDataType)new GPBooleanTypeClass();
				param3.Value = (IGPValue)input;

				IGPCodedValueDomain param3Domain = new GPCodedValueDomainClass();
				param3Domain.AddCode((IGPValue)input,
						_resourceManager.GetResource(c_resources, "SelectByDateTime_RecordingTrue"));
				param3Domain.AddCode((IGPValue)output,
						_resourceManager.GetResource(c_resources, "SelectByDateTime_RecordingFalse"));
				param3.Domain = (IGPDomain)param3Domain;
				dateRecording.Value = "CrimeAnalyst.CAGPDateRecording";
				param3.ControlCLSID = dateRecording;
				parameters.Add(param3);

				// The four field parameters depend on the layer, date-format and date-recording
				// parameters, the three values Validate reads to decide their enabling and field
				// lists.
				dependentList = new EnumBSTRClass();
				dependentList.AddString(this._layerParamName);
				dependentList.AddString(this._dateFormatParamName);
				dependentList.AddString(this._dateRecordingParamName);

				// Index 4: from-date field. No Enabled value is set here, so Validate's check at
				// runtime decides its domain.
				param4 = new GPParameterClass();
				param4.Name = this._fromDateParamName;
				param4.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputFromDateDisplayName");
				param4.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param4.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param4.DataType = (IGPDataType)new GPStringTypeClass();
				param4.ParameterDependencies = (IEnumBSTR)dependentList;
				param4.Value = (IGPValue)new GPStringClass();
				parameters.Add(param4);

				// Index 5: to-date field, disabled at first to match the default option values.
				param5 = new GPParameterClass();
				param5.Name = this._toDateParamName;
				param5.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputToDateDisplayName");
				param5.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param5.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param5.DataType = (IGPDataType)new GPStringTypeClass();
				param5.ParameterDependencies = (IEnumBSTR)dependentList;
				param5.Enabled = false;
				parameters.Add(param5);

				// Index 6: from-time field, disabled at first.
				param6 = new GPParameterClass();
				param6.Name = this._fromTimeParamName;
				param6.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputFromTimeDisplayName");
				param6.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param6.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param6.DataType = (IGPDataType)new GPStringTypeClass();
				param6.ParameterDependencies = (IEnumBSTR)dependentList;
				param6.Enabled = false;
				parameters.Add(param6);

				// Index 7: to-time field, disabled at first.
				param7 = new GPParameterClass();
				param7.Name = this._toTimeParamName;
				param7.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_InputToTimeDisplayName");
				param7.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param7.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param7.DataType = (IGPDataType)new GPStringTypeClass();
				param7.ParameterDependencies = (IEnumBSTR)dependentList;
				param7.Enabled = false;
				parameters.Add(param7);

				// Index 8: the required output feature class. Its position is what Validate's
				// message replacement relies on.
				param8 = new GPParameterClass();
				param8.Name = this._outputParamName;
				param8.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_OutputDisplayName");
				param8.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				param8.DataType = (IGPDataType)new DEFeatureClassTypeClass();
				param8.Enabled = true;
				param8.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
				param8.Value = (IGPValue)new DEFeatureClassClass();
				parameters.Add(param8);

				// 8 + 1
				param9 = new GPParameterClass();
				param9.Name = this._searchDateParamName;
				param9.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_SearchDateDisplayName");
				param9.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				param9.DataType = (IGPDataType)new GPDateTypeClass();
				param9.Enabled = true;
				param9.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param9.Category = this._selectByDateCategoryName;
				param9.Value = defdate;
				calendarUID.Value = "CrimeAnalyst.CAGPCalendar";
				param9.ControlCLSID = calendarUID;
				parameters.Add(param9);

				// 8 + 2
				param10 = new GPParameterClass();
				param10.Name = this._endDateParamName;
				param10.DisplayName = _resourceManager.GetResource(c_resources, "SelectByDateTime_EndDateDisplayName");
				param10.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				param10.DataType = (IGPDataType)new GPDateTypeClass();
				param10.Enabled = false;
				param10.Category = this._selectByDateCategoryName;
				param10.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param10.Value = defdate;
				param10.AddDependency(this._searchDateParamName);
				param10.ControlCLSID = calendarUID;
				parameters.Add(param10);

				// 8 + 3
				param11 = new GPParameterClass();
				param11.Name = this._startAndEndTimesParamName;
				string param11Name = _resourceManager.GetResource(c_resources, "SelectByDateTime_StartAndEndTimesDisplayName");
				param11.DisplayName = param11Name;
				param11.Enabled = true;
				param11.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				param11.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param11.Category = this._selectByDateCategoryName;
				param11.DataType = timeValueTableType as IGPDataType;
				param11.Value = defaultTime as IGPValue;
				startAndEndTimesUID.Value = "CrimeAnalyst.CAGPStartAndEndTimes";
				param11.ControlCLSID = startAndEndTimesUID;
				param11.AddDependency(this._searchDateParamName);
				parameters.Add(param11);

				// 8 + 4
				param12 = new GPParameterClass();
				param12.Name = this._timeOfDayParamName;
				string param12Name = _resourceManager.GetResource(c_resources, "SelectByDateTime_TimeOfDayDisplayName");
				param12.DisplayName = param12Name;
				param12.Enabled = true;
				param12.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				param12.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param12.Category = this._selectByTimeofDayCategoryName;
				param12.DataType = timeRangeDateValueTableType as IGPDataType;
				param12.Value = defaultTimeRange as IGPValue;
				timeUID.Value = "CrimeAnalyst.CAGPTimeOfDay";
				param12.ControlCLSID = timeUID;
				param12.DisplayOrder = 12;
				parameters.Add(param12);

				// 8 + 5
				param13 = new GPParameterClass();
				param13.Name = this._dayOfWeekParamName;
				string param13Name = _resourceManager.GetResource(c_resources, "SelectByDateTime_DayOfWeekDisplayName");
				param13.DisplayName = param13Name;
				param13.Enabled = true;
				param13.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				param13.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param13.Category = this._selectDayOfWeekCategoryName;
				param13.DataType = dayWeekListValueTableType as IGPDataType;
				param13.Value = defaultValueTable as IGPValue;
				dayWeekListUID.Value = "CrimeAnalyst.CAGPDayOfTheWeek";
				param13.ControlCLSID = dayWeekListUID;
				param13.DisplayOrder = 13;
				parameters.Add(param13);

				return parameters;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return parameters;
			}
		}
		/// <summary>
		/// Runs the tool. The order is validate, resolve input and output, read field indexes,
		/// build search settings, select, optionally invert, check the count and cancellation, then
		/// export. Every failure ends as an error message with code 2, never as a thrown exception.
		/// </summary>
		private void ExecuteFunction(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
		{
			IGPMessages returnMessages = null;
			IGPMessage errorMessage = null;
			IGPParameter inParam = null;
			IGPParameter outParam = null;
			IGPValue inputValue = null;
			IGPUtilities gpUtilities = new GPUtilitiesClass();
			ICursor inCursor = null;
			IDataElement outputFCName = null;
			IName outputFCParentName = null;
			IGPParameter selectionParam = null;
			IGPValue selectionValue = null;

			IDEFeatureClass outputFC = null;
			IGPValue outputValue = null;

			DateFieldIndexes gpDateTimeFieldIndexes;
			DateFieldTypes gpDateTimeFieldTypes;

			ISelectionSet newSelSet = null;
			ISelectionSet allSelSet = null;
			ISelectionSet combinedSet = null;

			try
			{
				string _currentConfigKeyword;

				CAApplicationSettings config = GPUtility.LoadApplicationSettings(envMgr);

				if (this._params == null)
				{
					this._params = this.CreateParameters();
				}

				// Validation runs with updateValues false, so only checks are made and no
				// parameter values are rewritten.
				returnMessages = Validate(paramvalues, false, envMgr);
				errorMessage = returnMessages as IGPMessage;
				// The returned messages are viewed as one message; if it is an error, it is passed
				// to the caller's messages and nothing is selected or written.
				if (errorMessage.IsError())
				{
					// Function call has failed so send the error messages back to ArcGIS
					message.Add(errorMessage);
					return;
				}

				inParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
				inputValue = gpUtilities.UnpackGPValue(inParam); //Feature Layer input
				outParam = GPUtility.GetParameterByName(paramvalues, _outputParamName);
				outputValue = gpUtilities.UnpackGPValue(outParam);
				outputFC = (IDEFeatureClass)outputValue;

				// Get the input cursor and define return fieldIndexes
				// Date selection criteria
				object fields;
				// Opens a cursor on the input and also returns its field collection, whose
				// interface depends on the input kind.
				inCursor = GPUtility.GetInputCursor(inputValue, gpUtilities, out fields);

				// A feature class input supplies IFields and anything else supplies ITableFields,
				// so the matching overload is used to find the date and time field indexes and
				// types.
				if (inputValue is IDEFeatureClass)
				{
					GPUtility.GetDateTimeFieldIndexesAndTypes(
						(IFields)fields,
						out gpDateTimeFieldIndexes,
						out gpDateTimeFieldTypes,
						paramvalues,
						gpUtilities,
						this._fromDateParamName,
						this._toDateParamName,
						this._fromTimeParamName,
						this._toTimeParamName);
				}
				else
				{
					GPUtility.GetDateTimeFieldIndexesAndTypes(
						(ITableFields)fields,
						out gpDateTimeFieldIndexes,
						out gpDateTimeFieldTypes,
						paramvalues,
						gpUtilities,
						this._fromDateParamName,
						this._toDateParamName,
						this._fromTimeParamName,
						this._toTimeParamName);
				}

				DateSearchParameters dateSearchParams;
				DateSearchValues dateSearchValues;
				// An ArgumentException thrown here, such as a start date after the end date, is
				// reported through the ArgumentException handler below.
				bool boolParams = SetupSearchConditions(paramvalues, gpUtilities, out dateSearchParams, out dateSearchValues);
				if (!boolParams)
				{
					return;
				}

				// Check for cancelled
				if (trackcancel != null && !trackcancel.Continue())
				{
					return;
				}

				newSelSet = GPUtility.CreateEmptySelectionSet(inputValue, gpUtilities);
				// newSelSet starts empty and receives the matches; allSelSet is the set that the
				// inverted method is combined against.
				allSelSet = GPUtility.SelectAll(inputValue, gpUtilities);

				message.AddMessage(_resourceManager.GetResource(c_resources, "Selecting"));

				DateTimeSelection dtSelectionFunctions = new DateTimeSelection(config);
				// Scans the cursor and adds each matching record to newSelSet, which is passed by
				// reference.
				dtSelectionFunctions.GetSelectionDateTime(inCursor, ref newSelSet, gpDateTimeFieldTypes, gpDateTimeFieldIndexes, dateSearchParams, dateSearchValues);

				// Selection Method
				selectionParam = GPUtility.GetParameterByName(paramvalues, this._selectionMethodParamName);
				selectionValue = gpUtilities.UnpackGPValue(selectionParam);

				//If new selection
				if (selectionValue.GetAsText() != "CreateSelection")
				{
					// The symmetric difference keeps ids found in exactly one set; for all =
					// {1,2,3,4} and new = {2,4} the result is {1,3}, the records that did not
					// match.
					allSelSet.Combine(newSelSet, esriSetOperation.esriSetSymDifference, out combinedSet);
				}
				else
				{
					combinedSet = newSelSet;
				}

				// Check that some records have been found
				if (combinedSet.Count <= 0)
				{
					message.AddWarning(_resourceManager.GetResource(c_resources, "NoRecords"));
					return;
				}

				// Check for cancelled
				if (trackcancel != null && !trackcancel.Continue())
				{
					return;
				}

				// Overwrite handling for an existing output runs before the export.
				GPUtility.CheckForFCOverwrite(envMgr, outputValue, gpUtilities);

				message.AddMessage(_resourceManager.GetResource(c_resources, "Exporting"));
				outputFCName = (IDataElement)outputFC;
				outputFCParentName = gpUtilities.CreateParentFromCatalogPath(outputFCName.CatalogPath);
				// The environment's configuration keyword is passed on to the export as text.
				_currentConfigKeyword = (envMgr.FindEnvironment("configKeyword") as IGPEnvironment).Value.GetAsText();
				// Writes the combined set to the output's path and name, using the container type
				// found from the output's parent catalog path.
				CADataUtility.ExportFCSelectionSet(combinedSet, outputFCName.GetPath(), GPUtility.DetermineContainerType(outputFCParentName), outputFCName.Name, _currentConfigKeyword);
				message.AddMessage(_resourceManager.GetResource(c_resources, "FCCreated"));
			}
			catch (ArgumentException ex)
			{
				// Known exception types report only their message text.
				message.AddError(2, ex.Message);
			}
			catch (CACoreException ex)
			{
				message.AddError(2, ex.Message);
			}
			catch (CAToolsException ex)
			{
				message.AddError(2, ex.Message);
			}
			catch (System.Exception ex)
			{
				// Any other exception is reported with its full text, including the stack trace.
				message.AddError(2, ex.ToString());
			}

			finally
			{
				// Releases every local COM reference whether the run succeeded, returned early or
				// failed.
				returnMessages = null;
				errorMessage = null;
				inParam = null;
				outParam = null;
				inputValue = null;
				gpUtilities = null;
				inCursor = null;
				outputFCName = null;
				outputFCParentName = null;
				selectionParam = null;
				selectionValue = null;
				outputFC = null;
				outputValue = null;
				newSelSet = null;
				combinedSet = null;
				allSelSet = null;
			}
		}
		/// <summary>
		/// Turns parameter values into flags (searchParams) and bounds (searchValues) for
		/// DateTimeSelection. Returns true unless it throws; an end date before the start date
		/// raises an ArgumentException.
		/// </summary>
		private bool SetupSearchConditions(IArray paramvalues, IGPUtilities gpUtils, out DateSearchParameters searchParams, out DateSearchValues searchValues)
		{
			searchParams = new DateSearchParameters();
			searchValues = new DateSearchValues();

			//Date selection criteria
			IGPParameter searchDateParam = GPUtility.GetParameterByName(paramvalues, this._searchDateParamName);
			IGPValue searchDateValue = gpUtils.UnpackGPValue(searchDateParam);
			// The date criterion is active only when a search date has non-empty text.
			if ((searchDateValue != null) && (!String.IsNullOrEmpty(searchDateValue.GetAsText())))
			{
				// The date is converted to text and parsed back, so the conversion depends on the
				// current culture's date format.
				searchValues.searchFromDate = DateTime.Parse(((IGPDate)searchDateValue).Value.ToString());
				searchParams.checkByDate = true;

				IGPParameter endDateParam = GPUtility.GetParameterByName(paramvalues, this._endDateParamName);
				IGPValue endDateValue = gpUtils.UnpackGPValue(endDateParam);
				if ((endDateValue != null) && (!String.IsNullOrEmpty(endDateValue.GetAsText())))
				{
					searchValues.searchToDate = DateTime.Parse(((IGPDate)endDateValue).Value.ToString());
					searchParams.rangeDate = true;

					// An end date earlier than the start date is rejected; equal dates are
					// allowed.
					if (searchValues.searchFromDate.CompareTo(searchValues.searchToDate) > 0)
					{
						throw new ArgumentException(this._resourceManager.GetResource(c_resources, "SelectByDateTime_GreaterDateError"));
					}
				}
				else
				{
					searchParams.rangeDate = false;
					// With no end date, the search covers the single start day.
					searchValues.searchToDate = searchValues.searchFromDate;
				}

				IGPParameter timeRangeParam = GPUtility.GetParameterByName(paramvalues, this._startAndEndTimesParamName);
				IGPValue timeRangeValue = gpUtils.UnpackGPValue(timeRangeParam);

				// Check that a time has been selected
				if (timeRangeValue != null && !timeRangeValue.IsEmpty())
				{
					searchParams.checkByDateTimes = true;
					IGPValueTable timeUI = (IGPValueTable)timeRangeValue;
					// Row 0 holds the start time and row 1 the end time, both read from column 0.
					searchValues.searchFromTime = TimeSpan.Parse(timeUI.GetValue(0, 0).GetAsText());
					searchValues.searchToTime = TimeSpan.Parse(timeUI.GetValue(1, 0).GetAsText());

					// When both dates fall on the same day and the start time is later, the end
					// date moves to the next day. For example, day D from 22:00 to 06:00 becomes D
					// 22:00 to D+1 06:00. Equal times do not roll over.
					if ((searchValues.searchFromDate.Date.CompareTo(searchValues.searchToDate.Date) == 0) & (searchValues.searchFromTime.CompareTo(searchValues.searchToTime) >= 1))
						searchValues.searchToDate = searchValues.searchToDate.AddDays(1);

					// Combined bounds keep hours and minutes only; seconds are set to zero.
					searchValues.searchFromDateComb = new DateTime(searchValues.searchFromDate.Year,
						searchValues.searchFromDate.Month, searchValues.searchFromDate.Day,
						searchValues.searchFromTime.Hours, searchValues.searchFromTime.Minutes, 0);

					searchValues.searchToDateComb = new DateTime(searchValues.searchToDate.Year,
						searchValues.searchToDate.Month, searchValues.searchToDate.Day,
						searchValues.searchToTime.Hours, searchValues.searchToTime.Minutes, 0);
				}
				else
				{
					searchParams.checkByDateTimes = false;
					// Without times, the combined bounds are midnight of the start and end days.
					searchValues.searchFromDateComb = new DateTime(searchValues.searchFromDate.Year,
						searchValues.searchFromDate.Month, searchValues.searchFromDate.Day);

					searchValues.searchToDateComb = new DateTime(searchValues.searchToDate.Year,
						searchValues.searchToDate.Month, searchValues.searchToDate.Day);
				}
			}
			else
			{
				searchParams.checkByDate = false;
			}

			// Time of Day Selection
			IGPParameter timeParam = GPUtility.GetParameterByName(paramvalues, this._timeOfDayParamName);
			IGPValue timeValue = gpUtils.UnpackGPValue(timeParam);
			// The time-of-day range uses the same searchFromTime and searchToTime fields. When
			// both this and the start/end times are given, the fields end up with these values,
			// while the combined bounds built above stay as they were.
			if (timeValue != null && !timeValue.IsEmpty())
			{
				searchParams.checkByTime = true;
				IGPValueTable timeUI = (IGPValueTable)timeValue;
				searchValues.searchFromTime = TimeSpan.Parse(timeUI.GetValue(0, 0).GetAsText());
				searchValues.searchToTime = TimeSpan.Parse(timeUI.GetValue(1, 0).GetAsText());
			}
			else
			{
				searchParams.checkByTime = false;
			}

			// Day Of Week Selection
			IGPParameter dayParam = GPUtility.GetParameterByName(paramvalues, this._dayOfWeekParamName);
			IGPValue dayValue = gpUtils.UnpackGPValue(dayParam);
			searchValues.searchDays = new List<DayOfWeek>();
			if (dayValue != null)
			{
				if (!dayValue.IsEmpty())
				{
					IGPValueTable dayUI = (IGPValueTable)dayValue;
					// Each table row names a weekday that CADateTimeUtility turns into a .NET
					// DayOfWeek; duplicate rows are added as they are.
					for (int j = 0; j < dayUI.RecordCount; j++)
						searchValues.searchDays.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek(dayUI.GetValue(j, 0).GetAsText()));
				}
			}

			// The weekday criterion is active when at least one day was listed.
			if (searchValues.searchDays.Count > 0)
				searchParams.checkByWeek = true;
			else
				searchParams.checkByWeek = false;

			IGPParameter dateFormatParam = GPUtility.GetParameterByName(paramvalues, this._dateFormatParamName);
			bool isDMYFormat = ((IGPBoolean)gpUtils.UnpackGPValue(dateFormatParam)).Value;
			// seperateDateTime is set to the inverse of the date-format option.
			searchParams.seperateDateTime = !isDMYFormat; //Search Values.

			// There is no false path; invalid input ends in an exception, which the caller's
			// handlers report.
			return true;
		}
		#endregion
	}
}
