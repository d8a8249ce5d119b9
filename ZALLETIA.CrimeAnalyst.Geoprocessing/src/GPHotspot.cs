using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing.DataTypes;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Tools.Hotspot;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	/// <summary>
	/// Summary description for the hotspot class.
	/// </summary>
	/// <remarks>
	/// This class is the ESRI geoprocessing class for the hotspot analysis process.
	/// It provides all the relevant interface methods for the automation process.
	/// These methods include those for setting up the user interface dialog, performing
	/// any validation checks and for executing.
	/// It implements the IGPFunction interface.
	/// </remarks>
	/// <example>This example illustrates the creation of a new instance of this class.
	/// <code>
	/// dim hotspot as new GPHotspot
	/// </code>
	/// </example>
	[ProgId("CrimeAnalyst.GPHotspot")]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("871A6B50-F08C-48f4-BF03-551E9B573248")]
	public class GPHotspot : IGPFunction
	{
		/// <summary>
		/// The hotspot resource name
		/// </summary>
		private const string c_resources = "Geoprocessing";
		/// <summary>
		/// The resource string name
		/// </summary>
		private const string c_resourcesHS = "Hotspot";

		/// <summary>
		/// The resource field name
		/// </summary>
		private const string c_incidentsField = "Incidents";

		private readonly string _layerParamName;
		private readonly string _bandwidthParamName;
		private readonly string _outputCellSizeParamName;
		private readonly string _analysisAreaParamName;
		private readonly string _outputRasterParamName;
		private readonly string _weightFieldParamName;
		private readonly string _boundaryEffectsParamName;

		/// <summary>
		/// These layer objects start empty. When a parameter is a dataset path rather than a map
		/// layer, Validate assigns the feature class to them directly.
		/// </summary>
		private IFeatureLayer _inputFLayer = new FeatureLayerClass();
		private IFeatureLayer _boundFLayer = new FeatureLayerClass();
		private IName _fullName;
		private IArray _params;
		private IGeoDataset _analysisGeoDataSet;
		private IGeoDataset _currGeoDataSet;
		private int _classCount;
		private bool _inverted;
		private string _colourRampName;
		private bool _stretched;
		private int _zeroColour;
		private IRaster _outRaster;

		private IDataset _inputDS;
		private IDataset _analysisDS;
		private readonly CAResourceManager _resourceManager = CAResourceManager.Instance;

		#region Constructor
		/// <summary>
		/// Parameter names are read from resources and must match the names used in
		/// CreateParameters and in the lookups in Validate and Execute. If a resource fails to
		/// load, the error is shown and the names stay null.
		/// </summary>
		public GPHotspot()
		{
			try
			{
				IGPFunctionFactory gpFunctionFactory = new CAGPFunctionFactory();
				_fullName = (IName)gpFunctionFactory.GetFunctionName((string)_resourceManager.GetResource(c_resources, "Hotspot_Name"));
				
				//define names of parameters
				_layerParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_InputLayerName");
				_bandwidthParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_BandwidthName");
				_outputCellSizeParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_OutputCellSizeName");
				_analysisAreaParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_AnalysisAreaName");
				_outputRasterParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_OutputRasterName");
				_weightFieldParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_WeightFieldName");
				_boundaryEffectsParamName = (string)_resourceManager.GetResource(c_resources, "Hotspot_BoundaryEffectsName");
			}
			catch (Exception e)
			{
				MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					(string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}	//Constructor

		~GPHotspot()
		{
			_fullName = null;
			_params = null;
		}

		#endregion

		#region IGPFunction
		/// <summary>
		/// A pointer to GUID identifying the custom dialog.
		/// </summary>
		/// <remarks>
		/// A property of type UID that identifies the custom user interface to be used with the
		/// geoprocessing function. This property returns null if no custom dialog interface is being used.
		/// </remarks>
		public UID DialogCLSID
		{
			get
			{
				return null;
			}
		}
	
		/// <summary>
		/// Read Only.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve 
		/// the human readable display name for the Hotspot tool.</remarks>
		public string DisplayName
		{
			get
			{
				try
				{
					return (string)_resourceManager.GetResource(c_resources, "Hotspot_DisplayName");
				}
				catch (Exception e)
				{
					MessageBox.Show(e.ToString());
					return "";
				}
			}
		}

		/// <summary>
		/// Executes the Hotspot tool.
		/// </summary>
		/// <remarks>
		/// This method is called by the client application to run the Hotspot tool.
		/// </remarks>
		/// <param name="paramvalues"></param>
		/// <param name="trackcancel"></param>
		/// <param name="envMgr"></param>
		/// <param name="message"></param>
		public void Execute(IArray paramvalues, ITrackCancel trackcancel,
			IGPEnvironmentManager envMgr, IGPMessages message)
		{
			ExecuteFunction(paramvalues, trackcancel, envMgr, message);
		}

		/// <summary>
		/// Tool name.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve the name object for the Hotspot tool.
		/// </remarks>
		/// <remark>This may be specified in the resources textfile.</remark>
		public IName FullName
		{
			get
			{
				try
				{
					return _fullName;
				}
				catch (Exception e)
				{
					MessageBox.Show(e.ToString());
					return null;
				}
			}
		}

		/// <summary>
		/// A renderer to symbolize the output.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve the renderer for the
		/// output of the Hotspot function.
		/// </remarks>
		/// <param name="pParam">The output parameter.</param>
		/// <returns></returns>
		public object GetRenderer(IGPParameter pParam)
		{
			try
			{
				//check that this is the output
				if (pParam.Name == _outputRasterParamName)
				{
					//ensure an output raster has been found
					if (_outRaster != null)
					{
						IColorRamp selectedRamp = RampSelector.GetColorRampFromStyleGallery(_colourRampName);

						// The HSStretched preference chooses between a stretched renderer and a
						// classified one with HSClasses classes.
						if (!_stretched)
							return (CAHotspotCreator.CreateClassifiedRenderer(_outRaster, selectedRamp,
								_classCount, _inverted, _colourRampName, _zeroColour));
						else
							return (CAHotspotCreator.CreateStretchedRenderer(_outRaster,
								selectedRamp, _inverted, _colourRampName, _zeroColour));
					} 
					return null;
				}
				return null;				
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString());
				return null;
			}
		} //GetRenderer

		/// <summary>
		/// Help context Id.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve the help context
		/// id for the Hotspot tool.
		/// </remarks>
		public int HelpContext
		{
			get
			{
				return 3003;
			}
		}

		/// <summary>
		/// Help file.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve the relative link
		/// to a help file for the Hotspot tool.
		/// </remarks>
		public string HelpFile
		{
			get
			{
				string installPath = CAUtility.GetInstallPath();
				string helpPath = Path.Combine(installPath, "Help");
				string helpFile = Path.Combine(helpPath, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
				return helpFile;
			}
		}

		/// <summary>
		/// Flag for tool's licensing.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to find out whether the
		/// licence for the Hotspot tool is Basic or Extended. A return value of false signals
		/// that the licence for the Hotspot tool is Basic or None.
		/// </remarks>
		public bool IsLicensed()
		{
			return (CAUtility.CheckLicence());
		}

		/// <summary>
		/// Read Only
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve the URL
		/// to the Hotspot tool's metadata file.
		/// </remarks>
		public string MetadataFile
		{
			get
			{
				return (string)_resourceManager.GetResource(c_resources, "Hotspot_MetaData");
			}
		}

		/// <summary>
		/// Human readable tool name.
		/// </summary>
		/// <remarks>
		/// This property is used by the client application to retrieve the
		/// human readable name for the Hotspot tool.
		/// </remarks>
		public string Name
		{
			get
			{
				return (string)_resourceManager.GetResource(c_resources, "Hotspot_Name");
			}
		}

		/// <summary>
		/// Array of parameters to the geoprocessing tool.
		/// </summary>
		/// <remarks>
		/// This parameter is used by the client application to retrieve a count and a set of
		/// IGPParameter pointers to the Hotspot geoprocessing function.
		/// </remarks>
		public IArray ParameterInfo
		{
			get
			{
				try
				{
					// A new parameter array is built on each read, separate from the cached
					// _params copy.
					return CreateParameters();
				}
				catch (Exception e)
				{
					MessageBox.Show(e.ToString());
					return null;
				}
			}
		}

		/// <summary>
		/// Validate the parameters passed to the Hotspot tool.
		/// </summary>
		/// <remarks>
		/// This method is called by the calling architecture before invoking the UX
		/// to perform the analysis.  This method must return a valid IGPMessages.
		/// You could also do an initial validation of all the parameters, and POPULATE
		/// these parameter values if they're correct.
		/// </remarks>
		public IGPMessages Validate(IArray paramvalues, bool updateValues,
			IGPEnvironmentManager envMgr)
		{
			IGPUtilities gpUtils = new GPUtilitiesClass();
			// create an validation message array
			IGPMessages returnMessages = null;

			//get the basic layer info - abstracted: see GPUtility
			IGPParameter inputLayerParam;
			IGPValue inputLayerGPValue;

			IGPParameter pBandParam;
			IGPParameter pCellParam;
			IGPParameter analysisAreaParam;
			IGPValue analysisAreaGPValue;
			IGPParameterEdit layerGPValueEdit;
			IGPParameterEdit analysisAreaParamEdit;
			IGPParameter outputRasterParameter;
			IGPValue outputRasterParamValue;
			IGPParameterEdit weightFieldParamEdit;
			IGPCodedValueDomain weightFieldDomain;
			IArray fieldsArray;

			IGPParameterEdit pBandParamEdit;
			IGPParameterEdit pCellParamEdit;
			IGPFeatureClassDomain pFeatClassDomain = new GPFeatureClassDomainClass();
			IGPFeatureClassDomain pAnalysisFeatureClassDomain = new GPFeatureClassDomainClass();
			ArrayList deaultFieldArray = new ArrayList();

			try
			{
				CAApplicationSettings applicationSettings = GPUtility.LoadApplicationSettings(envMgr);
				// The parameter definitions are built once and cached in _params as the reference
				// for InternalValidate.
				if (_params == null)
				{
					_params = CreateParameters();
				}

				// A first validation pass fills returnMessages, so the input-layer and
				// analysis-area slots can be tested for errors before their datasets are opened.
				returnMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);
				//bandwidth
				pBandParam = GPUtility.GetParameterByName(paramvalues, _bandwidthParamName);
				//cell size
				pCellParam = GPUtility.GetParameterByName(paramvalues, _outputCellSizeParamName);
				//point layer
				inputLayerParam = GPUtility.GetParameterByName(paramvalues, _layerParamName);
				layerGPValueEdit = (IGPParameterEdit)inputLayerParam;
				// Point, multipoint and line geometries are accepted as incidents. The analysis
				// area accepts polygons only.
				pFeatClassDomain.AddType(esriGeometryType.esriGeometryPoint);
				pFeatClassDomain.AddType(esriGeometryType.esriGeometryMultipoint);
				pFeatClassDomain.AddType(esriGeometryType.esriGeometryLine);
				pFeatClassDomain.AddType(esriGeometryType.esriGeometryPolyline);
				layerGPValueEdit.Domain = (IGPDomain)pFeatClassDomain;

				analysisAreaParam = GPUtility.GetParameterByName(paramvalues, _analysisAreaParamName);
				analysisAreaParamEdit = (IGPParameterEdit)analysisAreaParam;
				pAnalysisFeatureClassDomain.AddType(esriGeometryType.esriGeometryPolygon);
				analysisAreaParamEdit.Domain = (IGPDomain)pAnalysisFeatureClassDomain;

				inputLayerGPValue = gpUtils.UnpackGPValue(inputLayerParam);
				// These are reset on every pass, so a cleared input or analysis area no longer
				// drives the default sizes or the later coordinate-system check.
				_inputDS = null;
				_currGeoDataSet = null;
				_analysisDS = null;
				_analysisGeoDataSet = null;
				// The message slot for the input layer is 0, matching the parameter order built in
				// CreateParameters. The non-short-circuit & evaluates both sides.
				if ((!inputLayerGPValue.IsEmpty()) & (!returnMessages.GetMessage(0).IsError()))
				{
					if (inputLayerGPValue is IGPFeatureLayer)
					{
						gpUtils.DecodeFeatureLayer(inputLayerGPValue, out IFeatureClass fClass, out IQueryFilter qFilter);
						_inputDS = (IDataset)fClass;
						_currGeoDataSet = (IGeoDataset)_inputDS;
                        
						GPUtility.GetLayerFromGPLayer(inputLayerGPValue, gpUtils, out object layer, out object chkLayer);
						_inputFLayer = (IFeatureLayer)layer;
					}
					else
					{
						_inputDS = gpUtils.OpenDataset(inputLayerGPValue);
						if (_inputDS != null)
						{
							var tempFClass = (IFeatureClass)_inputDS;
							_currGeoDataSet = (IGeoDataset)tempFClass;
							_inputFLayer = new FeatureLayerClass();
							_inputFLayer.FeatureClass = tempFClass;
						}
						else
							_currGeoDataSet = null;
						
					}

					analysisAreaGPValue = gpUtils.UnpackGPValue(analysisAreaParam);
					// "#" is the geoprocessing token for an optional value left unset. Slot 4 is
					// the analysis area parameter.
					if ((!analysisAreaGPValue.IsEmpty() & (analysisAreaGPValue.GetAsText() != ("#").ToString())) & (!returnMessages.GetMessage(4).IsError()))
					{
						if (analysisAreaGPValue is IGPFeatureLayer)
						{
							gpUtils.DecodeFeatureLayer(analysisAreaGPValue, out IFeatureClass featureClass, out IQueryFilter queryFilter);
							_analysisDS = (IDataset)featureClass;
							_analysisGeoDataSet = (IGeoDataset)_analysisDS;

							GPUtility.GetLayerFromGPLayer(analysisAreaGPValue, gpUtils, out object layer, out object chkLayer);
							_boundFLayer = (IFeatureLayer)layer;
						}
						else
						{
							_analysisDS = gpUtils.OpenDataset(analysisAreaGPValue);
							IFeatureClass tempAnalFClass = (IFeatureClass)_analysisDS;
							_analysisGeoDataSet = (IGeoDataset)tempAnalFClass;
							_boundFLayer = new FeatureLayerClass();
							_boundFLayer.FeatureClass = tempAnalFClass;
						}
					}

					if (((inputLayerGPValue != null) & !inputLayerGPValue.IsEmpty()))
					{
						// points layer knowing a coord sys has been defined
						if (_currGeoDataSet != null && !(_currGeoDataSet.SpatialReference is IUnknownCoordinateSystem))
						{
							pBandParamEdit = (IGPParameterEdit)pBandParam;
							gpUtils.UnpackGPValue(pBandParamEdit);
							// Defaults are packed only while the user has not edited the value,
							// and only when the framework asks for values to be updated. A
							// typed-in bandwidth or cell size is therefore never overwritten.
							if (!pBandParam.Altered)
							{
								if (updateValues)
								{
									IGPLong pBandGPLong = new GPLongClass();
									pBandGPLong = CreateDefaultBandwidth();
									if (pBandGPLong != null)
										gpUtils.PackGPValue((IGPValue)pBandGPLong, pBandParamEdit);
								}
							}
                            
							if (!pCellParam.Altered)
							{
								pCellParamEdit = (IGPParameterEdit)pCellParam;
								gpUtils.UnpackGPValue(pCellParamEdit);
								if (updateValues)
								{
									IGPLong pCellGPLong = new GPLongClass();
									pCellGPLong = CreateDefaultOutCellSize();
									if (pCellGPLong != null)
										gpUtils.PackGPValue((IGPValue)pCellGPLong, pCellParamEdit);                                    
								}
							}
						}
                        
						//get the numeric fields of the input layer
						IGPFieldDomain weightsDomain = new GPFieldDomainClass();
						weightsDomain.AddType(esriFieldType.esriFieldTypeSmallInteger);
						weightsDomain.AddType(esriFieldType.esriFieldTypeDouble);
						weightsDomain.AddType(esriFieldType.esriFieldTypeInteger);
						weightsDomain.AddType(esriFieldType.esriFieldTypeSingle);						
						fieldsArray = weightsDomain.MakeList(inputLayerGPValue);

						if (fieldsArray != null)
						{
                            if (applicationSettings.FieldAlphaOrder)
                            {
                                CAUtility.SortFieldArray(fieldsArray);
                            }
                            // The "None" entry is added first, so the list always offers a
                            // no-weight choice, even when the layer has numeric fields.
                            weightFieldDomain = new GPCodedValueDomainClass();
							weightFieldDomain.AddStringCode((string)_resourceManager.GetResource(c_resources, "None"), (string)_resourceManager.GetResource(c_resources, "None"));
							for (int i = 0; i < fieldsArray.Count;i++)
							{
								IGPString analysisValue = new GPStringClass();
								IField weightFld = (IField)fieldsArray.get_Element(i);
								analysisValue.Value = weightFld.Name;
								weightFieldDomain.AddCode((IGPValue)analysisValue, weightFld.Name);
							}

							// declare a set of parameters that is going to be modified
							weightFieldParamEdit = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _weightFieldParamName);
							IGPString weightFieldValueString = new GPStringClass();
							string checkValue = "";
							if (((IGPParameter)weightFieldParamEdit).Value != null)
									checkValue = ((IGPParameter)weightFieldParamEdit).Value.GetAsText();
							deaultFieldArray.Add(checkValue);
							// When the current value is no longer one of the numeric fields (for
							// example after the input layer changes), the parameter is reset to
							// "None".
							int weightFldIndex = CAUtility.ReturnNamedField(fieldsArray, deaultFieldArray);
							if (weightFldIndex != -1)
                                weightFieldValueString.Value = ((IField)fieldsArray.get_Element(weightFldIndex)).Name;
                            else
                            {
								weightFieldValueString.Value = (string)_resourceManager.GetResource(c_resources, "None");
								if (updateValues)
									gpUtils.PackGPValue((IGPValue)weightFieldValueString, weightFieldParamEdit);
                            }

							weightFieldParamEdit.Domain = (IGPDomain)weightFieldDomain;
						}
						else
						{
							weightFieldDomain = new GPCodedValueDomainClass();
							weightFieldDomain.AddStringCode((string)_resourceManager.GetResource(c_resources, "None"),(string)_resourceManager.GetResource(c_resources, "None"));
							weightFieldParamEdit = (IGPParameterEdit)GPUtility.GetParameterByName(paramvalues, _weightFieldParamName);
							IGPString weightFieldValueString = new GPStringClass();
							weightFieldValueString.Value = (string)_resourceManager.GetResource(c_resources, "None");
							if (updateValues)
								gpUtils.PackGPValue((IGPValue)weightFieldValueString, weightFieldParamEdit);
							weightFieldParamEdit.Domain = (IGPDomain)weightFieldDomain;
						}
					}
				}

				//check parameter by parameter
				returnMessages = gpUtils.InternalValidate(_params, paramvalues, updateValues, true, envMgr);

				if ((_currGeoDataSet != null) && (_currGeoDataSet.SpatialReference is IUnknownCoordinateSystem))
				{
					IGPMessage aMessage = new GPMessageClass();
					aMessage.Description = (string)_resourceManager.GetResource(c_resourcesHS, "InvalidCoordSys");
					aMessage.Type = esriGPMessageType.esriGPMessageTypeError;
					returnMessages.Replace(0, aMessage);
				} 
					
				// Slot 1 is the bandwidth parameter. Values below 1 are rejected.
				if ((pBandParam.Value != null) && (!pBandParam.Value.IsEmpty()))
				{
					if (Convert.ToInt32(pBandParam.Value.GetAsText()) < 1)
                    {
						IGPMessage aMessage = new GPMessageClass();
						aMessage.Description = (string)_resourceManager.GetResource(c_resourcesHS, "InvalidBandwidthOrCellSize");
						aMessage.Type = esriGPMessageType.esriGPMessageTypeError;
						returnMessages.Replace(1, aMessage);
					}
				}
					
				if ((pCellParam.Value != null) && (!pCellParam.Value.IsEmpty()))
				{
					if (Convert.ToInt32(pCellParam.Value.GetAsText()) < 1)
					{
						IGPMessage aMessage = new GPMessageClass();
						aMessage.Description = (string)_resourceManager.GetResource(c_resourcesHS, "InvalidBandwidthOrCellSize");
						aMessage.Type = esriGPMessageType.esriGPMessageTypeError;
						returnMessages.Replace(2, aMessage);
					}
				}

				// The bandwidth must be strictly greater than the cell size. This error goes to
				// the cell size slot 2 and replaces any "below 1" message placed there just
				// before.
				if (((pBandParam.Value != null) && (!pBandParam.Value.IsEmpty())) & ((pCellParam.Value != null) && (!pCellParam.Value.IsEmpty())))
				{
					if (Convert.ToInt32(pBandParam.Value.GetAsText()) <= Convert.ToInt32(pCellParam.Value.GetAsText()))
					{
						IGPMessage aMessage = new GPMessageClass();
						aMessage.Description = (string)_resourceManager.GetResource(c_resourcesHS, "BandwidthProblem1");
						aMessage.Type = esriGPMessageType.esriGPMessageTypeError;
						returnMessages.Replace(2, aMessage);
					}
				}

				outputRasterParameter = GPUtility.GetParameterByName(paramvalues, _outputRasterParamName);
				if ((outputRasterParameter.Value != null) && (!outputRasterParameter.Value.IsEmpty()))
				{
					outputRasterParamValue = gpUtils.UnpackGPValue(outputRasterParameter);

					string invalidMessage;
					string outRaster = outputRasterParamValue.GetAsText();
					
					// Slot 3 is the output raster. The name rules belong to
					// CAHotspotCreator.ValidateOutRaster, and its message is shown as returned.
					var validRasterName = CAHotspotCreator.ValidateOutRaster(outRaster, out invalidMessage);
					if (!validRasterName)
					{
						IGPMessage aMessage = new GPMessageClass();
						aMessage.Description = invalidMessage;
						aMessage.Type = esriGPMessageType.esriGPMessageTypeError;
						returnMessages.Replace(3, aMessage);
					}

				}
				return returnMessages;
			}
			catch (Exception e)
			{
				MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
					(string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return returnMessages;
			}
			finally
			{
				gpUtils = null;
				returnMessages = null;
				inputLayerParam = null;
				pFeatClassDomain = null;
				weightFieldDomain = null;
				pAnalysisFeatureClassDomain = null;
				fieldsArray = null;
				weightFieldParamEdit = null;
				deaultFieldArray = null;
			}
		}	//Validate

		#endregion

		#region privates & helpers
		/// <summary>
		/// Suggests a search radius from the data extent, returning null when no input dataset was
		/// resolved by Validate. When an analysis area is set, its extent is used instead of the
		/// input layer's.
		/// </summary>
		private IGPLong CreateDefaultBandwidth()
		{
			// A value of 0 selects the bandwidth divisor of 30 in CalculateDefaultValues.
			int incrementType = 0;
			IGPLong pGPLong = new GPLongClass();

			if (_inputDS == null)
				return null;
			if (_analysisDS != null)
			{
				pGPLong.Value = (int)CalculateDefaultValues(_analysisGeoDataSet, incrementType);
                return pGPLong;
			}
			pGPLong.Value = (int)CalculateDefaultValues(_currGeoDataSet, incrementType);
            return pGPLong;
		}	//CreateDefaultBandwidth

		/// <summary>
		/// Suggests an output cell size in the same way as CreateDefaultBandwidth, but with the
		/// divisor of 300. On the same extent the cell size is therefore about a tenth of the
		/// bandwidth, which keeps the "bandwidth greater than cell size" check in Validate
		/// satisfied.
		/// </summary>
		private IGPLong CreateDefaultOutCellSize()
		{
			int incrementType = 1;
			IGPLong pGPLong = new GPLongClass();

			if (_inputDS == null)
				return null;
			if (_analysisDS != null)
			{
				pGPLong.Value = (int)CalculateDefaultValues(_analysisGeoDataSet, incrementType);
                return pGPLong;
			}
			pGPLong.Value = (int)CalculateDefaultValues(_currGeoDataSet, incrementType);
            return pGPLong;
		}	//CreateDefaultOutCellSize

		/// <summary>
		/// Divides the extent width by 30 for bandwidth (bandOrCell 0) or by 300 for cell size
		/// (bandOrCell 1). Any other code divides by 10. Example: a projected extent 30000 units
		/// wide gives a bandwidth of 1000 and a cell size of 100. When the rounded quotient is 1 or
		/// less, the fallback 100 * (30 / divisor) is used instead, giving 100 for bandwidth and 10
		/// for cell size.
		/// </summary>
		private decimal CalculateDefaultValues(IGeoDataset DEGeoDataset, int bandOrCell)
		{
			int defnIntVal = 10;
			if (bandOrCell == 0) //bandwidth
				defnIntVal = 30;
			else if (bandOrCell == 1) //output cell size
				defnIntVal = 300;

			ISpatialReference dSpatialRef = DEGeoDataset.SpatialReference;
			IEnvelope dEnvelope = DEGeoDataset.Extent;  
			// assumes square x and y units
			if (dSpatialRef is ProjectedCoordinateSystem)
			{
				if (decimal.Round((decimal)(dEnvelope.Width) / defnIntVal, 0) > 1)
				{
					return decimal.Round((decimal)(dEnvelope.Width) / defnIntVal, 0);
				}
				// Fallback for very small extents, so the suggested value never drops below the
				// smallest usable sizes above.
				return (decimal)(100d * (30d / defnIntVal));
			}        
			CAProjectionEngWrapper projEng = new CAProjectionEngWrapper(dSpatialRef);
			// Only dX is used. It is treated as the east-west length of the extent in linear
			// units, and it is divided by the same divisor as in the projected case.
			projEng.GeodesicDistance(dEnvelope.LowerLeft, dEnvelope.LowerRight, out double dX, out double dY, out double pAz);
			if (decimal.Round((decimal) dX / defnIntVal, 0) > 1)
			{
                return decimal.Round((decimal) dX / defnIntVal, 0);
			}
			return (decimal)(100d * (30d / defnIntVal));
		}	//CalculateDefaultValues

		#endregion

		#region 	Execute
		/// <summary>
		/// Execute the Hotspot Tool.
		/// </summary>
		/// <remarks>
		/// This is the controlling function for actually performing the Hotspot processing.
		/// </remarks>
		/// <param name="paramvalues"></param>
		/// <param name="trackcancel"></param>
		/// <param name="envMgr"></param>
		/// <param name="message"></param>
		private void ExecuteFunction(IArray paramvalues, ITrackCancel trackcancel,
			IGPEnvironmentManager envMgr, IGPMessages message)
		{
			//get basic variables
			CAApplicationSettings applicationSettings = GPUtility.LoadApplicationSettings(envMgr);

			IGPMessages pMessages;
			IGPMessage pMessage;

			IGPUtilities gpUtils = new GPUtilitiesClass();
			IGPParameter pBandParam;
			IGPValue pBandGPValue;
			IGPParameter pCellParam;
			IGPValue pCellGPValue;
			IGPParameter outputRasterParameter;
			IGPValue outputRasterParamValue;
			IGPParameter analysisAreaParam;
			IGPValue analysisAreaGPValue;
			IGPParameter weightFieldParam;
			IGPValue weightFieldValue;

			CAHotspotCreator hotspotFunct;
			try
			{
				string formatType = string.Empty;
				bool showChart = false;
				if (_params == null)
				{
					_params = CreateParameters();
				}

				//create validation message  
				pMessages = Validate(paramvalues, false, envMgr);
				pMessage = (IGPMessage)pMessages;
				if (pMessage.IsError())
				{
					message.Add((IGPMessage)pMessages);
					return;
				}

				//analysis area
				analysisAreaParam = GPUtility.GetParameterByName(paramvalues, _analysisAreaParamName);
				analysisAreaGPValue = gpUtils.UnpackGPValue(analysisAreaParam);
				_analysisDS = gpUtils.OpenDataset(analysisAreaGPValue);

				//bandwidth
				pBandParam = GPUtility.GetParameterByName(paramvalues, _bandwidthParamName);
				pBandGPValue = gpUtils.UnpackGPValue(pBandParam);
				// Bandwidth and cell size are checked again here, because Execute can be reached
				// without the dialog's validation having run.
				if (Convert.ToInt32(pBandParam.Value.GetAsText()) < 1)
                {
					message.AddError(-1, (string)_resourceManager.GetResource(c_resourcesHS, "InvalidBandwidthOrCellSize"));
					return;
                }

				//cell size
				pCellParam = GPUtility.GetParameterByName(paramvalues, _outputCellSizeParamName);
				pCellGPValue = gpUtils.UnpackGPValue(pCellParam);
				if (Convert.ToInt32(pCellParam.Value.GetAsText()) < 1)
				{
					message.AddError(-1,(string) _resourceManager.GetResource(c_resourcesHS, "InvalidBandwidthOrCellSize"));
					return;
				}

				//boundary effects
				bool boundaryEffects = ((IGPBoolean)gpUtils.UnpackGPValue(GPUtility.GetParameterByName(paramvalues, _boundaryEffectsParamName))).Value;

				//weight field
				weightFieldParam = GPUtility.GetParameterByName(paramvalues, _weightFieldParamName);
				weightFieldValue = gpUtils.UnpackGPValue(weightFieldParam);

				outputRasterParameter = GPUtility.GetParameterByName(paramvalues, _outputRasterParamName);
				outputRasterParamValue = gpUtils.UnpackGPValue(outputRasterParameter);
				if ((outputRasterParamValue == null) || (outputRasterParamValue.IsEmpty()))
				{
					outputRasterParamValue = null;
				}
				else
				{
					IDERasterDataset outRasterParam = (IDERasterDataset)outputRasterParamValue;
				}

				//check whether an existing output may be overwritten
				CheckForOverwrite(envMgr, outputRasterParamValue, null, gpUtils);

				//abilty to cancel out
				if ((trackcancel != null) && (!trackcancel.Continue()))
					return;

				//create the raster and add to the map
				hotspotFunct = new CAHotspotCreator(_inputFLayer, _boundFLayer);
				string roundValue = "cboLayertxt";
				// The weight field text is passed through unchanged. The "None" entry is the same
				// resource string the domain uses.
				string weightFieldText = weightFieldValue.GetAsText();
				
				string rasterPath = outputRasterParamValue.GetAsText();
				string fileExt = Path.GetExtension(rasterPath);
				// Only a ".tif" extension, in any letter case, selects TIFF output. Any other
				// extension, or none, produces a GRID.
				formatType = "GRID";
				if (!string.IsNullOrEmpty(fileExt))
					if (fileExt.Trim('.').ToUpper() == "TIF")
						formatType = "TIFF";

				if (_inputDS != null)
				{
					_outRaster = hotspotFunct.CreateHotspotNoSpatialAnalyst
						((IActiveView)null, outputRasterParamValue.GetAsText(),
						analysisAreaGPValue.GetAsText(), Convert.ToBoolean(false), Convert.ToBoolean(false),
						Convert.ToDecimal(pCellGPValue.GetAsText()), Convert.ToDecimal(pBandGPValue.GetAsText()), roundValue, 
						boundaryEffects, weightFieldText, Convert.ToBoolean(false), Convert.ToBoolean(false), 
						(IApplication) null, (Form) null, formatType, Convert.ToBoolean(showChart), applicationSettings);

					// These rendering preferences are captured only after a raster has been
					// created. GetRenderer reads them, so before a successful run it has no
					// renderer to build.
					_classCount = applicationSettings.HSClasses;
					_inverted = applicationSettings.HSInverted;
					_colourRampName = applicationSettings.HSColourRamp;
					_stretched = applicationSettings.HSStretched;
					_zeroColour = applicationSettings.HSZeroColour;
				}

				//abilty to cancel out
				if ((trackcancel != null) && (!trackcancel.Continue()))
					return;
			}
			catch (CAToolsException caException)
			{
				message.AddError(2, caException.Message);
			}
			catch (ArgumentException argException)
			{
				message.AddError(2, argException.Message);
			}
			catch (Exception e)
			{
				message.AddError(2, e.ToString());
			}
			finally
			{
				pMessages = null;
				pMessage = null;
				applicationSettings = null;
				gpUtils = null;
				pBandParam = null;
				pBandGPValue = null;
				pCellParam = null;
				pCellGPValue = null;
				outputRasterParameter = null;
				outputRasterParamValue = null;
				analysisAreaParam = null;
				analysisAreaGPValue = null;
				weightFieldParam = null;
				weightFieldValue = null;
				hotspotFunct = null;
			}
		}	//ExecuteFunction

		#endregion

		#region Helpers
		/// <summary>
		/// Applies the environment's overwrite setting to an existing output. A null output value
		/// is ignored in both branches.
		/// </summary>
		private void CheckForOverwrite(IGPEnvironmentManager envMgr, IGPValue gpOutputRasterVal,
			CAGPPictureValue outputPic, IGPUtilities gpUtils)
		{
			IGeoProcessorSettings gpSettings;
			try
			{
				gpSettings = (IGeoProcessorSettings)envMgr;
				if (gpSettings.OverwriteOutput)
				{
					if ((gpOutputRasterVal != null) && (gpUtils.Exists(gpOutputRasterVal)))
						gpUtils.Delete(gpOutputRasterVal);
				}
				else
				{
					if ((gpOutputRasterVal != null) && (gpUtils.Exists(gpOutputRasterVal)))
						throw (new ArgumentException((string)_resourceManager.GetResource("CrimeAnalyst2", "OutAlreadyExists") +
							gpOutputRasterVal.GetAsText()));
				}
			}
			finally
			{
				gpSettings = null;
			}
		}	//CheckForOverwrite

		//CreateParameters
		private IArray CreateParameters()
		{
			IArray pParameterArray = null;
            IGPParameterEdit pLayerInputParameter, pBandwidth, pOutputCellSize, pOutputRaster, pAnalysisArea,
                             pBoundEffParameter, pWeightField;
            IBStringArray stringArray;
            IGPLong defTypeLong;
            IGPBoolean trueTypeBool, falseTypeBool;
			IGPCodedValueDomain boundEffDomain;

			try
			{
				trueTypeBool = new GPBooleanClass();
				falseTypeBool = new GPBooleanClass();
				trueTypeBool.Value = true;
				falseTypeBool.Value = false;

				pParameterArray = new ArrayClass();

				//Layer Parameter
				pLayerInputParameter = new GPParameterClass();
				pLayerInputParameter.Name = _layerParamName;
				pLayerInputParameter.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_InputLayerDisplayName");
				pLayerInputParameter.Enabled = true;
				pLayerInputParameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				pLayerInputParameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				pLayerInputParameter.DataType = new GPFeatureLayerTypeClass();
				pLayerInputParameter.Value = new GPFeatureLayerClass();
				pParameterArray.Add(pLayerInputParameter);

				//bandwidth parameter
				//create the dependent strings array
				stringArray = new EnumBSTRClass();
				stringArray.AddString(_layerParamName);
				stringArray.AddString(_analysisAreaParamName);

				pBandwidth = new GPParameterClass();
				pBandwidth.Name = _bandwidthParamName;
				pBandwidth.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_BandwidthDisplayName");
				pBandwidth.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				pBandwidth.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				pBandwidth.DataType = new GPLongTypeClass();
				pBandwidth.ParameterDependencies = (IEnumBSTR)stringArray;

				defTypeLong = new GPLongClass();
				pBandwidth.Value = (IGPValue)defTypeLong;
				pParameterArray.Add(pBandwidth);

				//cell size raster
				pOutputCellSize = new GPParameterClass();
                pOutputCellSize.Name = _outputCellSizeParamName;
				pOutputCellSize.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_OutputCellSizeDisplayName");
				pOutputCellSize.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				pOutputCellSize.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				pOutputCellSize.DataType = new GPLongTypeClass();
				pOutputCellSize.ParameterDependencies = (IEnumBSTR)stringArray;
				defTypeLong = new GPLongClass();
                pOutputCellSize.Value = (IGPValue)defTypeLong;
                pParameterArray.Add(pOutputCellSize);

				//output raster
				pOutputRaster = new GPParameterClass();
				pOutputRaster.Name = _outputRasterParamName;
				pOutputRaster.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_OutputRasterDisplayName");
				pOutputRaster.Enabled = true;
				pOutputRaster.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				pOutputRaster.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
				pOutputRaster.DataType = new DERasterDatasetTypeClass();
				pOutputRaster.Value = new DERasterDatasetClass();
				UID pUID = new UIDClass();
				// The output raster parameter uses a custom browse control identified by this
				// ProgID.
				pUID.Value = "CrimeAnalyst.CAGPRasterBrowser";
				pOutputRaster.ControlCLSID = pUID;
				pParameterArray.Add(pOutputRaster);

				//analysis area
				pAnalysisArea = new GPParameterClass();
                pAnalysisArea.Name = _analysisAreaParamName;
				pAnalysisArea.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_AnalysisAreaDisplayName");
				pAnalysisArea.Enabled = true;
				pAnalysisArea.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				pAnalysisArea.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				pAnalysisArea.DataType = new GPFeatureLayerTypeClass();
				pAnalysisArea.Value = new GPFeatureLayerClass();
				pParameterArray.Add(pAnalysisArea);

                //Boundary Effects Parameter
				pBoundEffParameter = new GPParameterClass();
                pBoundEffParameter.Name = _boundaryEffectsParamName;
				pBoundEffParameter.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_BoundaryEffectsDisplayName");
				pBoundEffParameter.Enabled = true;
				pBoundEffParameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				pBoundEffParameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				pBoundEffParameter.DataType = new GPBooleanTypeClass();
				// Boundary effects default to false, and the coded domain limits the choice to the
				// two labelled values.
				pBoundEffParameter.Value = (IGPValue)falseTypeBool;
				pBoundEffParameter.Category = (string)_resourceManager.GetResource(c_resources, "GPToolsAdvancedGroup");
                boundEffDomain = new GPCodedValueDomainClass();
                boundEffDomain.AddCode((IGPValue)trueTypeBool, (string)_resourceManager.GetResource(c_resources, "Hotspot_BoundaryEffectsTrue"));
                boundEffDomain.AddCode((IGPValue)falseTypeBool, (string)_resourceManager.GetResource(c_resources, "Hotspot_BoundaryEffectsFalse"));
                pBoundEffParameter.Domain = (IGPDomain)boundEffDomain;
                pParameterArray.Add(pBoundEffParameter);

				//weight field
				pWeightField = new GPParameterClass();
                pWeightField.Name = _weightFieldParamName;
				pWeightField.DisplayName = (string)_resourceManager.GetResource(c_resources, "Hotspot_WeightFieldDisplayName");
				pWeightField.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
				pWeightField.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				// The weight field is stored as a plain string. Its choices are supplied during
				// Validate as a coded domain of numeric field names plus "None".
				pWeightField.DataType = new GPStringTypeClass();
				pWeightField.Value = new GPStringClass();
				pWeightField.Category = (string)_resourceManager.GetResource(c_resources, "GPToolsAdvancedGroup");
				pParameterArray.Add(pWeightField);
				return pParameterArray;
			}
			finally
			{
				pParameterArray = null;
				pLayerInputParameter = null;
				pBandwidth = null;
				pOutputCellSize = null;
				pOutputRaster = null;
				pAnalysisArea = null;
				pBoundEffParameter = null;
				pWeightField = null;
				stringArray = null;
				defTypeLong = null;
				trueTypeBool = null;
				falseTypeBool = null;
				boundEffDomain = null;
			}
		}	//CreateParameters
		#endregion
	}
}
