/*
 * Shared base for geoprocessing tools that take a point or multipoint layer and a polygon layer,
 * with fields to transfer, an output-type switch, an output location and a normalise-by choice for
 * symbolising the result. CreateParameters defines the six parameters and their dependencies.
 * Validate runs ValidateValues while the user edits: it refills the transfer-field and
 * normalise-by lists from the polygon layer and swaps the save-as data type between table and
 * feature class. Execute stores the classify and normalise fields and the colour settings in
 * instance fields, and GetRenderer later turns them into a renderer using _processor. Execute must
 * therefore run before GetRenderer for those values to be present.
 */
namespace ZALLETIA.CrimeAnalyst.Geoprocessing.CrimeCounts
{
    using System;
    using System.Windows.Forms;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.DataSourcesFile;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.Framework;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Geoprocessing;
    using ESRI.ArcGIS.esriSystem;
    using System.Collections.Generic;
    using ZALLETIA.CrimeAnalyst.Tools;
    using ZALLETIA.CrimeAnalyst.Core;

    /// <summary>
    /// Summary description for GPCrimeCounts.
    /// </summary>
    public abstract class GPCrimeCountsBase : IGPFunction
    {
        /// <summary>
        /// Resource section for parameter names, display names and validation messages.
        /// </summary>
        protected const string c_resources = "Geoprocessing";
        /// <summary>
        /// Resource section for the total field name and the None and Shape Area choices.
        /// </summary>
        protected const string c_CCresources = "CrimeCounts";

        protected CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Parameter names come from resources in the constructor, so CreateParameters,
        /// ValidateValues and Execute find each parameter by the same resource text.
        /// </summary>
        protected readonly string _layerParamName;
        protected readonly string _adminAreasLayerParamName;
        protected readonly string _transferFieldsParamName;
        protected readonly string _outputTypeParamName;
        protected readonly string _saveAsParamName;
        protected readonly string _normaliseByParamName;

        /// <summary>
        /// Resource display values: _totalField is both the default classify field and a
        /// normalise-by choice, while _none and _shapeArea are special normalise-by entries that
        /// GetRenderer translates into real field names.
        /// </summary>
        protected readonly string _totalField;
        protected readonly string _none;
        protected readonly string _shapeArea;

        /// <summary>
        /// Returned as-is by FullName.
        /// </summary>
        protected IName _fullName;
        /// <summary>
        /// Parameter template built lazily by ValidateValues on its first run.
        /// </summary>
        protected IArray _params;
        /// <summary>
        /// GetRenderer reads its output feature class, database type and carry fields. While it or
        /// its output feature class is null, GetRenderer returns null.
        /// </summary>
        protected ICACrimeCountsProcessor _processor;

        /// <summary>
        /// Set by Execute for feature-class output. GetRenderer then rewrites _normaliseByField
        /// from a display choice into the field name used in the output.
        /// </summary>
        protected string _classifyByField;
        protected string _normaliseByField;

        /// <summary>
        /// Symbolisation settings copied from the application settings by Execute and passed to the
        /// renderer by GetRenderer.
        /// </summary>
        private bool _CCInverted;
        private string _CCColourRamp;
        private decimal _CCClasses;

        /// <summary>
        /// Resolves every parameter name and special value once per instance, before any parameter
        /// is built or looked up.
        /// </summary>
        public GPCrimeCountsBase()
        {
            _layerParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_InputLayerName");
            _adminAreasLayerParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_AdminAreasLayerName");
            _transferFieldsParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_TransferFieldsName");
            _outputTypeParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_OutputTypeName");
            _saveAsParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_SaveAsName");
            _normaliseByParamName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_NormaliseByName");

            _totalField = (string)_resourceManager.GetResource(c_CCresources, "TotalFieldName");
            _none = (string)_resourceManager.GetResource(c_CCresources, "None");
            _shapeArea = (string)_resourceManager.GetResource(c_CCresources, "ShapeArea");
        }

        // Display properties

        public abstract string DisplayName { get; }
        public abstract string MetadataFile { get; }
        public abstract string Name { get; }

        /// <summary>
        /// Virtual so a subclass can supply a dialog class id. The base returns none.
        /// </summary>
        public virtual UID DialogCLSID
        {
            get { return null; }
        }


        /// <exclude/>
        public virtual void Execute(IArray paramvalues, ITrackCancel trackcancel,
            IGPEnvironmentManager envMgr, IGPMessages message)
        {
            // Reads only the output-type parameter. Feature-class output (false) is the one case
            // that records the classify field, the normalise field and the colour settings for
            // GetRenderer. Table output leaves the fields from any earlier run unchanged.
            IGPUtilities3 gpUtilities3 = new GPUtilities() as IGPUtilities3;

            // load application settings
            CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

            // get out type
            IGPParameter pOutType = GPUtility.GetParameterByName(paramvalues, _outputTypeParamName);
            // True means table output: ValidateValues maps true to a table data type and false to
            // a feature-class data type.
            bool outType = ((IGPBoolean)gpUtilities3.UnpackGPValue(pOutType)).Value;

            if (!outType)
            {
                IGPParameter pNormaliseBy = GPUtility.GetParameterByName(paramvalues, _normaliseByParamName);

                // Classification always uses the total field. The normalise value is the raw text
                // selected, for example the _none or _shapeArea display value or a transferred
                // field's name, which GetRenderer resolves later.
                _classifyByField = _totalField;
                _normaliseByField = ((IGPString)gpUtilities3.UnpackGPValue(pNormaliseBy)).Value;

                _CCInverted = appSettings.CCInverted;
                _CCColourRamp = appSettings.CCColourRamp;
                _CCClasses = appSettings.CCClasses;
            }
        }

        /// <exclude/>
        public IName FullName
        {
            // Returns the stored name. Any exception is reported in a message box and yields null.
            get
            {
                try
                {
                    return _fullName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " 
                        + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
            }
        }

        /// <exclude/>
        public virtual object GetRenderer(IGPParameter pParam)
        {
            // Acts only on the save-as parameter once the processor has an output feature class.
            // It maps the stored normalise choice to an output field name and builds a renderer
            // over the total field.
            try
            {
                // Specify a renderer for the output point feature class if required.
                if (pParam.Name == _saveAsParamName && _processor != null && _processor.OutFeatureClass != null)
                {
                    // The Shape Area choice becomes the geometry area field, whose name depends on
                    // the output's database type: "Shape.Area" for the two SDE-style types and
                    // "Shape_Area" otherwise.
                    if (_normaliseByField == _shapeArea)
                    {
                        if (_processor.DBTypeFC == CAUtility.CADataTypes.SDE_Point || _processor.DBTypeFC == CAUtility.CADataTypes.CASDEDataset)
                        {
                            _normaliseByField = "Shape.Area";
                        }
                        else
                        {
                            _normaliseByField = "Shape_Area";
                        }
                    }
                    else if (_normaliseByField == _none)
                    {
                        // None becomes an empty field name.
                        _normaliseByField = "";
                    }
                    else
                    {
                        // Any other choice is a transferred field, and CarryField.GetNewName maps
                        // it to the name it has in the output among the processor's carry fields.
                        _normaliseByField = CarryField.GetNewName(_processor.CarryFields, _normaliseByField);
                    }

                    // Falls back to the total field when Execute never set a classify field, for
                    // example after a table-output run.
                    if (String.IsNullOrEmpty(_classifyByField))
                    {
                        _classifyByField = _totalField;
                    }

                    return CACrimeCountsProcessor.CreateRenderer(_classifyByField, _classifyByField,
                        _normaliseByField, _normaliseByField, _processor.OutFeatureClass as ITable,
                        _CCClasses, _CCColourRamp, _CCInverted);
                }

                return null;
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and return null, so the output is added without a
                // custom renderer.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        public int HelpContext
        {
            get { return 3001; }//CAHelpCrimeCntExisting
        }

        public string HelpFile
        {
            get {
                string sInstallPath;
                string sHelpDirPath;
                string sHelpFile;

                // The help path is the install path, then a "Help" folder, then the help file name
                // from resources.
                sInstallPath = CAUtility.GetInstallPath();

                sHelpDirPath = System.IO.Path.Combine(sInstallPath, "Help");
                sHelpFile = (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile");
                string sHelpPath = System.IO.Path.Combine(sHelpDirPath, sHelpFile);
                return sHelpPath;
            }
        }

        /// <exclude/>
        public bool IsLicensed()
        {
            // Licensing is delegated entirely to CAUtility.CheckLicence.
            return CAUtility.CheckLicence();
        }

        /// <exclude/>
        public IArray ParameterInfo
        {
            get
            {
                try
                {
                    // Builds a fresh parameter array on every read. A failure is shown in a
                    // message box and returns null.
                    return CreateParameters();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                        + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
            }
        }

        /// <exclude/>
        public IGPMessages Validate(IArray paramvalues, bool updateValues,
            IGPEnvironmentManager envMgr)
        {
            try
            {
                // All validation work happens in ValidateValues. Any exception is shown to the
                // user and returns null in place of a message list.
                return ValidateValues(paramvalues, updateValues, envMgr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        protected virtual IGPMessages ValidateValues(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // Runs on each parameter change. It rebuilds the drop-down domains from the polygon
            // layer, keeps the save-as data type consistent with the output type, and checks the
            // output path, returning one message slot per parameter.
            IGPUtilities3 gpUtilities3 = new GPUtilities() as IGPUtilities3;
            IGPParameter pAdminAreaLyr, pOutType;
            IGPParameterEdit pNormaliseBy;
            IGPValue gpAdminAreaLyrVal;
            IGPFieldDomain fieldDomain;
            IGPCodedValueDomain codedDomain;
            IGPString gpStringDomain;
            IField field;
            IArray fieldArray;
            IGPParameterEdit pCarryFldsEdit;
            IGPParameter pSaveAs;
            IGPCompositeDataType cpdt;
            IGPMessages messageList = new GPMessages();
            bool validationOutput;
            IDataElement cleanedOutput;

            try
            {
                // load application settings
                CAApplicationSettings appSettings = GPUtility.LoadApplicationSettings(envMgr);

                if (_params == null)
                    _params = CreateParameters();

                // get out type param
                pOutType = GPUtility.GetParameterByName(paramvalues, _outputTypeParamName);
                // True means table output, matching Execute.
                validationOutput = ((IGPBoolean)gpUtilities3.UnpackGPValue(pOutType)).Value;

                // get save as
                int saveAsIndex;
                // The save-as position comes back through saveAsIndex. A value of -1 skips the
                // data-type swap, and otherwise the index selects the message slot replaced on a
                // failed path check.
                pSaveAs = GPUtility.GetParameterByName(paramvalues, _saveAsParamName, out saveAsIndex);

                // get admin lyr
                pAdminAreaLyr = GPUtility.GetParameterByName(paramvalues, _adminAreasLayerParamName);
                gpAdminAreaLyrVal = gpUtilities3.UnpackGPValue(pAdminAreaLyr);

                // get normalise by param
                pNormaliseBy = GPUtility.GetParameterByName(paramvalues, _normaliseByParamName) as IGPParameterEdit;
                pCarryFldsEdit = GPUtility.GetParameterByName(paramvalues, _transferFieldsParamName) as IGPParameterEdit;

                // The current normalise-by text is split on "~" before the domain is replaced and
                // joined back afterwards, so the selection survives the reset. For example, "A~B"
                // gives ["A","B"] and is restored as "A~B", and empty text gives one empty entry
                // that is restored as empty.
                string[] selectedFields = ((IGPParameter)pNormaliseBy).Value.GetAsText().Split(new string[] { "~" }, StringSplitOptions.None);

                // The lists are rebuilt only once a polygon layer is chosen. Otherwise both
                // parameters keep their current domains.
                if (gpAdminAreaLyrVal != null && !gpAdminAreaLyrVal.IsEmpty())
                {
                    // update the normalise by drop-down domain item list
                    IGPCodedValueDomain codedDomainNormaliseBy = new GPCodedValueDomain();
                    IGPString normaliseByNone = new GPString();

                    normaliseByNone.Value = _none;

                    IGPString normaliseByShape = new GPString();
                    normaliseByShape.Value = _shapeArea;

                    IGPString normaliseByTotal = new GPString();
                    normaliseByTotal.Value = _totalField;

                    codedDomainNormaliseBy.AddCode(normaliseByNone as IGPValue, _none);
                    codedDomainNormaliseBy.AddCode(normaliseByShape as IGPValue, _shapeArea);

                    // The transfer list offers numeric, string, object-id and date fields of the
                    // polygon layer. MakeList drops fields of any other type.
                    fieldDomain = new GPFieldDomain();
                    fieldDomain.AddType(esriFieldType.esriFieldTypeDouble);
                    fieldDomain.AddType(esriFieldType.esriFieldTypeInteger);
                    fieldDomain.AddType(esriFieldType.esriFieldTypeSingle);
                    fieldDomain.AddType(esriFieldType.esriFieldTypeSmallInteger);
                    fieldDomain.AddType(esriFieldType.esriFieldTypeString);
                    fieldDomain.AddType(esriFieldType.esriFieldTypeOID);
                    fieldDomain.AddType(esriFieldType.esriFieldTypeDate);

                    fieldArray = fieldDomain.MakeList(gpAdminAreaLyrVal);

                    if (fieldArray != null)
                    {
                        // Sorting is optional and driven by the FieldAlphaOrder application
                        // setting.
                        if (appSettings.FieldAlphaOrder)
                        {
                            CAUtility.SortFieldArray(fieldArray);
                        }
                        
                        codedDomain = new GPCodedValueDomain();

                        // Each field contributes one code whose value and label are both the
                        // field's name.
                        for (int j = 0; j < fieldArray.Count; j++)
                        {
                            gpStringDomain = new GPString();
                            field = fieldArray.get_Element(j) as IField;
                            gpStringDomain.Value = field.Name;

                            codedDomain.AddCode(gpStringDomain as IGPValue, field.Name);
                        }

                        // Replacing the domain on every validation keeps the transfer list in step
                        // with whichever polygon layer is selected.
                        pCarryFldsEdit.Domain = codedDomain as IGPDomain;

                        IGPParameter templ = (IGPParameter)pCarryFldsEdit;
                        IGPValueTable gpStringValTbl = gpUtilities3.UnpackGPValue(templ) as IGPValueTable;
                        IGPMessages gpVTMessages;

                        // Numeric transfer fields are added to the normalise-by list only when the
                        // helper accepts the chosen transfer fields against the new domain.
                        // Otherwise the normalise-by parameter keeps its previous domain.
                        if (GPUtility.ValidateGPValueTableAgainstDomain(gpStringValTbl, codedDomain, templ.DisplayName, out gpVTMessages))
                        {
                            // Code to determine in values passed and add to table
                            object eventLayerFields = GPUtility.GetFieldsFromLayer(gpAdminAreaLyrVal, gpUtilities3);

                            // Each chosen transfer field is looked up by alias in the layer's
                            // fields. Only numeric ones become normalise-by choices. For example,
                            // choosing an integer field and a string field appends just the
                            // integer field after None and Shape Area.
                            for (int i = 0; i < gpStringValTbl.RecordCount; i++)
                            {
                                int field_Index;
                                string field_Name = gpStringValTbl.GetValue(i, 0).GetAsText();
                                esriFieldType field_Type;

                                // Layer fields may come back as ITableFields or as IFields, and
                                // both expose the same lookup by alias.
                                if (eventLayerFields is ITableFields)
                                {
                                    field_Index = CAUtility.FindFieldByAlias((ITableFields)eventLayerFields, field_Name);
                                    field_Type = ((ITableFields)eventLayerFields).get_Field(field_Index).Type;
                                }
                                else
                                {
                                    field_Index = CAUtility.FindFieldByAlias((IFields)eventLayerFields, field_Name);
                                    field_Type = ((IFields)eventLayerFields).get_Field(field_Index).Type;
                                }

                                if (CADataUtility.IsNumericFieldType(field_Type, false))
                                {
                                    gpStringDomain = new GPString();
                                    gpStringDomain.Value = field_Name;

                                    codedDomainNormaliseBy.AddCode(gpStringDomain as IGPValue, field_Name);
                                }
                            }

                            // The domain is set before the saved text is written back, so the
                            // restored selection is checked against the new list.
                            pNormaliseBy.Domain = codedDomainNormaliseBy as IGPDomain;

                            ((IGPParameter)pNormaliseBy).Value.SetAsText(String.Join("~", selectedFields));
                        }
                    }
                }

                // make sure output is consistent with out type setting
                if (saveAsIndex != -1)
                {
                    // When values may be updated, the first save-as data type is replaced only if
                    // it disagrees with the output type. Table output switches to a table type and
                    // disables normalise-by. Feature-class output switches to a feature-class type
                    // and enables normalise-by.
                    if (updateValues)
                    {
                        cpdt = (IGPCompositeDataType)pSaveAs.DataType;
                        if ((validationOutput) && (cpdt.get_DataType(0) is IDEFeatureClassType))
                        {
                            cpdt.RemoveDataType(0);
                            cpdt.AddDataType(new DETableTypeClass() as IGPDataType);
                            pNormaliseBy.Enabled = false;
                        }
                        else if ((!validationOutput) && (!(cpdt.get_DataType(0) is IDEFeatureClassType)))
                        {
                            cpdt.RemoveDataType(0);
                            cpdt.AddDataType(new DEFeatureClassTypeClass() as IGPDataType);
                            pNormaliseBy.Enabled = true;
                        }
                    }
                }
                // One empty message per parameter, so Replace(saveAsIndex, …) targets the save-as
                // parameter's slot.
                messageList.InitializeMessages(paramvalues.Count);
                // Path checks run only once an output has been entered.
                if (pSaveAs.Value.GetAsText().Length > 0)
                {
                    cleanedOutput = (IDataElement)gpUtilities3.DecodeDETable(pSaveAs.Value);
                    // CheckOutputValue may rewrite cleanedOutput in place using the default
                    // directory. A rejected path appends an error message.
                    if (!GPUtility.CheckOutputValue(ref cleanedOutput, appSettings.DefaultDirectory))
                    {
                        IGPMessage validationMessage = new GPMessageClass();
                        validationMessage.Description = (string)_resourceManager.GetResource(c_resources, "PathIsNotValid");
                        validationMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                        messageList.Add(validationMessage);
                    }
                    else
                    {
                        // check and see if what was passed in is thru a connection file, if so, Esri has major problems with these and the fix is to delete out the reference to connection file
                        try
                        {
                            // A connection-file parent makes the output a dBASE table for table
                            // output or a shapefile for feature-class output. Any exception in
                            // this block is reported as an invalid-output error on the save-as
                            // slot.
                            IName parentObject = gpUtilities3.CreateParentFromCatalogPath(cleanedOutput.CatalogPath);
                            if (GPUtility.DetermineContainerType(parentObject) == CAUtility.CADataTypes.TypeConnectionFile)
                            {
                                if (validationOutput)
                                    gpUtilities3.PackGPValue(GPUtility.ChangeOutputTypeToDEDbaseTable((IGPValue)cleanedOutput), pSaveAs);
                                else
                                    gpUtilities3.PackGPValue(GPUtility.ChangeOutputTypeToShapefile((IGPValue)cleanedOutput), pSaveAs);
                            }
                        }
                        catch
                        {
                            IGPMessage validationMessage = new GPMessageClass();
                            validationMessage.Description = (string)_resourceManager.GetResource(c_resources, "ErrorOutFCInvalid");
                            validationMessage.Type = esriGPMessageType.esriGPMessageTypeError;
                            messageList.Replace(saveAsIndex, validationMessage);
                        }
                    }
                }

                return messageList;
            }
            finally
            {
                // Drops every local reference to the geoprocessing objects whether validation
                // returns or throws.
                gpUtilities3 = null;
                pAdminAreaLyr = null;
                gpAdminAreaLyrVal = null;
                fieldDomain = null;
                codedDomain = null;
                gpStringDomain = null;
                field = null;
                fieldArray = null;
                pCarryFldsEdit = null;
                pOutType = null;
                pNormaliseBy = null;
                pSaveAs = null;
                cleanedOutput = null;
                cpdt = null;
            }
        }

        /// <summary>
        /// Builds six parameters in this order: input points, polygon areas, transfer fields,
        /// output type, save as and normalise by. The dependencies tie transfer fields to the
        /// polygon layer, save as to the output type, and normalise by to both the output type and
        /// the transfer fields, so that editing them revalidates the dependants.
        /// </summary>
        protected virtual IArray CreateParameters()
        {
            IArray parameters = null;

            IGPParameterEdit pInputLayer, pAdminAreaLayer, pCarryFlds;
            IGPParameterEdit pOutputType, pSaveAs;
            IGPParameterEdit pNormaliseBy;

            IGPBoolean gpBoolTrue, gpBoolFalse;

            IGPValueTableType vtType;
            IGPDataType dt;
            IGPValueTable vt;

            IGPString defaultClassifyByValue = new GPString();
            defaultClassifyByValue.Value = _totalField;

            UID outputTypeID = new UIDClass();
            UID pID3 = new UIDClass();

            try
            {
                // Shared true and false values serve as the output type's default and as its two
                // coded choices.
                gpBoolTrue = new GPBooleanClass() as IGPBoolean;
                gpBoolFalse = new GPBooleanClass() as IGPBoolean;

                gpBoolTrue.Value = true;
                gpBoolFalse.Value = false;

                parameters = new ArrayClass();

                // Input layer
                pInputLayer = new GPParameter() as IGPParameterEdit;
                pInputLayer.Name = _layerParamName;
                pInputLayer.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_InputLayerDisplayName");
                pInputLayer.Enabled = true;
                pInputLayer.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                pInputLayer.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                pInputLayer.DataType = new GPFeatureLayerType() as IGPDataType;
                pInputLayer.Value = new GPFeatureLayer() as IGPValue;

                // Only point or multipoint layers can be selected
                IGPFeatureClassDomain inputLayerDomain = new GPFeatureClassDomain();
                inputLayerDomain.AddFeatureType(esriFeatureType.esriFTSimple);
                inputLayerDomain.AddType(esriGeometryType.esriGeometryPoint);
                inputLayerDomain.AddType(esriGeometryType.esriGeometryMultipoint);
                pInputLayer.Domain = inputLayerDomain as IGPDomain;

                parameters.Add((IGPParameter)pInputLayer);

                // Administrative area layer
                pAdminAreaLayer = new GPParameter() as IGPParameterEdit;
                // Polygon areas to be compared with the input points. ValidateValues reads this
                // parameter's fields to fill both drop-down lists.
                pAdminAreaLayer.Name = _adminAreasLayerParamName;
                pAdminAreaLayer.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_AdminAreasLayerDisplayName");
                pAdminAreaLayer.Enabled = true;
                pAdminAreaLayer.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                pAdminAreaLayer.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                pAdminAreaLayer.DataType = new GPFeatureLayerType() as IGPDataType;
                pAdminAreaLayer.Value = new GPFeatureLayer() as IGPValue;

                // Only polygon layers can be selected
                IGPFeatureClassDomain adminAreaDomain = new GPFeatureClassDomain();
                adminAreaDomain.AddFeatureType(esriFeatureType.esriFTSimple);
                adminAreaDomain.AddType(esriGeometryType.esriGeometryPolygon);
                pAdminAreaLayer.Domain = adminAreaDomain as IGPDomain;

                parameters.Add((IGPParameter)pAdminAreaLayer);

                // Transfer fields
                vtType = new GPValueTableType();
                dt = new GPStringType() as IGPDataType;
                vtType.AddDataType(dt, (string)_resourceManager.GetResource(c_resources, "CrimeCounts_TransferFieldsDT"), 30, null);

                vt = new GPValueTable();

                vt.AddDataType(dt);
                ((IGPValue)vt).Empty();


                pCarryFlds = new GPParameter() as IGPParameterEdit;
                pCarryFlds.Name = _transferFieldsParamName;
                pCarryFlds.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_TransferFieldsDisplayName");
                pCarryFlds.Enabled = true;
                pCarryFlds.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                pCarryFlds.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                pCarryFlds.DataType = vtType as IGPDataType;
                pCarryFlds.Value = vt as IGPValue;
                // Depends on the polygon layer, so its list is refilled whenever that layer
                // changes.
                pCarryFlds.AddDependency(_adminAreasLayerParamName);

                // The transfer list uses the control registered under this ProgID.
                pID3.Value = "CrimeAnalyst.CAGPCheckedListBox";
                pCarryFlds.ControlCLSID = pID3;

                parameters.Add((IGPParameter)pCarryFlds);

                // Output type
                pOutputType = new GPParameter() as IGPParameterEdit;
                pOutputType.Name = _outputTypeParamName;
                pOutputType.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_OutputTypeDisplayName");
                pOutputType.Enabled = true;
                pOutputType.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                pOutputType.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                pOutputType.DataType = (IGPDataType) new GPBooleanType();
                // Defaults to table output, which matches the save-as table type and the disabled
                // normalise-by parameter set below.
                pOutputType.Value = gpBoolTrue as IGPValue;

                IGPCodedValueDomain outputTypeDomain = new GPCodedValueDomain();
                outputTypeDomain.AddCode(gpBoolTrue as IGPValue, 
                    (string)_resourceManager.GetResource(c_resources, "CrimeCounts_OutputTypeTrue"));
                outputTypeDomain.AddCode(gpBoolFalse as IGPValue, 
                    (string)_resourceManager.GetResource(c_resources, "CrimeCounts_OutputTypeFalse"));
                pOutputType.Domain = outputTypeDomain as IGPDomain;

                outputTypeID.Value = "CrimeAnalyst.CAGPOutputType";
                pOutputType.ControlCLSID = outputTypeID;

                parameters.Add((IGPParameter)pOutputType);

                // Save as
                pSaveAs = new GPParameter() as IGPParameterEdit;
                pSaveAs.Name = _saveAsParamName;
                pSaveAs.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_SaveAsDisplayName");
                pSaveAs.Enabled = true;
                pSaveAs.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                pSaveAs.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
                IGPCompositeDataType saveAsType = new GPCompositeDataType() as IGPCompositeDataType;
                // Starts as a table type. ValidateValues swaps it for a feature-class type when
                // the output type becomes false.
                saveAsType.AddDataType(new DETableType() as IGPDataType); 
                pSaveAs.DataType = saveAsType as IGPDataType;
                pSaveAs.Value = new DETable() as IGPValue;
                pSaveAs.AddDependency(_outputTypeParamName);
                parameters.Add((IGPParameter)pSaveAs);

                // Normalise by
                pNormaliseBy = new GPParameter() as IGPParameterEdit;
                pNormaliseBy.Name = _normaliseByParamName;
                pNormaliseBy.DisplayName = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_NormaliseByDisplayName");
                // Disabled until feature-class output is chosen. ValidateValues enables it.
                pNormaliseBy.Enabled = false;
                pNormaliseBy.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                pNormaliseBy.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                pNormaliseBy.DataType = new GPStringType() as IGPDataType;
                pNormaliseBy.Category = (string)_resourceManager.GetResource(c_resources, "CrimeCounts_Symbolisation");

                IGPCodedValueDomain normaliseByDomain = new GPCodedValueDomain();

                IGPString normaliseByNone = new GPString();
                normaliseByNone.Value = _none;

                IGPString normaliseByShape = new GPString();
                normaliseByShape.Value = _shapeArea;

                normaliseByDomain.AddCode(normaliseByNone as IGPValue, _none);
                normaliseByDomain.AddCode(normaliseByShape as IGPValue, _shapeArea);
                // The initial list also offers the total field. ValidateValues replaces this list
                // with None, Shape Area and the numeric transfer fields once a polygon layer is
                // chosen.
                normaliseByDomain.AddCode(defaultClassifyByValue as IGPValue, _totalField);

                pNormaliseBy.Domain = normaliseByDomain as IGPDomain;
                pNormaliseBy.AddDependency(_outputTypeParamName);
                pNormaliseBy.AddDependency(_transferFieldsParamName);

                // Defaults to None, which GetRenderer maps to an empty normalise field.
                pNormaliseBy.Value = normaliseByNone as IGPValue;

                parameters.Add((IGPParameter)pNormaliseBy);

                return parameters;
            }
            finally
            {
                // The return value is already evaluated before this block runs, so clearing the
                // locals does not affect the array the caller receives.
                parameters = null;
                pInputLayer = null;
                pAdminAreaLayer = null;
                pOutputType = null;
                pSaveAs = null;
                pNormaliseBy = null;
                pCarryFlds = null;
                gpBoolTrue = null;
                gpBoolFalse = null;
                pID3 = null;
                outputTypeID = null;

                vtType = null;
                dt = null;
                vt = null;
            }
        }

        /// <summary>
        /// With overwrite enabled, any existing output is deleted: text files are removed directly
        /// from their catalog path and everything else through gpUtils. Without overwrite, an
        /// existing output throws CAToolsException with the output's text appended. A null output
        /// does nothing in either mode.
        /// </summary>
        protected void CheckForOverwrite(IGeoProcessorSettings gpSettings, IGPValue gpOutputVal, IGPUtilities gpUtils)
        {
            if (gpSettings.OverwriteOutput)
            {
                if (gpOutputVal != null)
                {
                    if (gpUtils.Exists(gpOutputVal))
                    {
                        if (!(gpOutputVal is IDETextFile))
                            gpUtils.Delete(gpOutputVal);
                        else
                            System.IO.File.Delete(((IDataElement)gpOutputVal).CatalogPath);
                    }
                }
            }
            else
            {
                // Check for an existing output
                if (gpOutputVal != null)
                {
                    if (gpUtils.Exists(gpOutputVal))
                    {
                        // Output already exists
                        throw new CAToolsException((string)_resourceManager.GetResource("CrimeAnalyst2", "OutAlreadyExists") + gpOutputVal.GetAsText());
                    }
                }
            }
        }

        /// <summary>
        /// The geoprocessing environment named in resources holds the configuration name, and its
        /// text selects which class settings LoadAppSettings reads.
        /// </summary>
        protected static Configuration.CACrimeCountsClasses LoadCCClassifications(IGPEnvironmentManager envMgr)
        {
            var configName = envMgr.FindEnvironment(CAResourceManager.Instance.GetResource(c_resources, "GPEnvironment_Name") as string).Value.GetAsText();

            var cacc = new Configuration.CACrimeCountsClasses();
            cacc.LoadAppSettings(configName);

            return cacc;
        }

        /// <summary>
        /// Creates one CarryField per row of the transfer table, in row order. Each holds the first
        /// column's text and that field's index, found by alias in either ITableFields or IFields.
        /// A name listed twice gives two entries, and new names are not set here.
        /// </summary>
        protected static List<CarryField> GetCarryFields(IGPValue gpTransferFieldsValue, object fields)
        {
            IGPValueTable gpCarryFieldsValTbl = gpTransferFieldsValue as IGPValueTable;

            List<CarryField> carryFieldList = new List<CarryField>();

            for (int i = 0; i < gpCarryFieldsValTbl.RecordCount; i++)
            {
                CarryField carryField = new CarryField();

                carryField.oldFieldName = gpCarryFieldsValTbl.GetValue(i, 0).GetAsText();

                if (fields is ITableFields)
                    carryField.oldFieldIndex = CAUtility.FindFieldByAlias((ITableFields)fields, gpCarryFieldsValTbl.GetValue(i, 0).GetAsText());
                else
                    carryField.oldFieldIndex = CAUtility.FindFieldByAlias((IFields)fields, gpCarryFieldsValTbl.GetValue(i, 0).GetAsText());

                carryFieldList.Add(carryField);
            }

            return carryFieldList;
        } 
    }
}
