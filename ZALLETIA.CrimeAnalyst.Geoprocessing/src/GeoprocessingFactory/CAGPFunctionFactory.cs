/*
 * A COM-registered geoprocessing function factory that serves eight tools. The registration hooks
 * pass the registry key to GPFunctionFactories. The constructor caches each tool name and the
 * environment settings from the "Geoprocessing" resource set, and those cached names drive both
 * GetFunction, which builds a tool instance, and GetFunctionName, which builds a name object with
 * its description and display name. GetFunctionNames builds its list by calling GetFunctionName
 * once per cached name. Every member catches its own exceptions, shows a message box built from
 * "CrimeAnalyst" resources and returns an empty string or null instead of rethrowing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;

using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing.CrimeCounts;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory
{

    ///<summary>
    ///<para>
    /// Class that implements the IGPFunctionFactory interface as a factory for Crime Analysis GP 
    /// tools
    /// <para>
    ///</summary>

    // Register/unregister factory
    [ClassInterface(ClassInterfaceType.None),
        Guid("D645D2FE-55C7-4561-B7E9-50B77D45EF82"),
        ProgId("CrimeAnalyst.GPFunctionFactory")]
    public class CAGPFunctionFactory : IGPFunctionFactory
    {
        /// <summary>
        /// Resource set for every tool and environment lookup; the error dialogs read from the
        /// separate "CrimeAnalyst" set instead.
        /// </summary>
        const string c_resources = "Geoprocessing";

        /// <summary>
        /// Built in the constructor, returned by CLSID and cleared in the finalizer.
        /// </summary>
        UID m_clsid;

        /// <summary>
        /// The cached tool names are read once in the constructor. GetFunction and GetFunctionName
        /// compare the caller's name against them with exact, case-sensitive string equality, so a
        /// resource value must match the requested name character for character. If a lookup throws
        /// partway through the constructor, the fields after it stay null.
        /// </summary>
        readonly string _dataClockName;
        readonly string _hotspotName;
        readonly string _selectByDateTimeName;
        readonly string _gpEnvCategory;
        readonly string _gpEnvName;
        readonly string _gpEnvDisplayName;
        readonly string _gpMetaDataFile;
        readonly string _repeatVictimAttName;
        readonly string _repeatVictimGeoName;
        readonly string _crimeCountsSimpleName;
        readonly string _crimeCountsClassifiedName;
        readonly string _executeQueryName;

        /// <summary>
        /// Called during COM registration with the class's registry key, so the geoprocessing
        /// framework can discover this factory.
        /// </summary>
        [ComRegisterFunction]
        private static void Reg(string regKey)
        {
            GPFunctionFactories.Register(regKey);
        }

        /// <summary>
        /// Reverses Reg when the assembly is unregistered.
        /// </summary>
        [ComUnregisterFunction]
        private static void Unreg(string regKey)
        {
            GPFunctionFactories.Unregister(regKey);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the resource manager is already
        /// set when the try block and its catch use it.
        /// </summary>
        CAResourceManager _resourceManager = CAResourceManager.Instance;

        public CAGPFunctionFactory()
        {
            try
            {
                // The UID value is the same string as the ProgId attribute, so the UID identifies
                // this class.
                m_clsid = new UIDClass();
                m_clsid.Value = "CrimeAnalyst.GPFunctionFactory";

                // Each cast assumes the resource is a string; a non-string value throws
                // InvalidCastException, which the catch below reports, leaving later fields null.
                _dataClockName = (string)
                    _resourceManager.GetResource(c_resources, "Dataclock_Name");
                _hotspotName = (string)
                    _resourceManager.GetResource(c_resources, "Hotspot_Name");
                _selectByDateTimeName = (string)
                    _resourceManager.GetResource(c_resources, "SelectByDateTime_Name");
                _repeatVictimAttName = (string)
                    _resourceManager.GetResource(c_resources, "RepeatVictimAtt_Name");
                _gpEnvCategory = (string)
                    _resourceManager.GetResource(c_resources, "GPEnvironment_Category");
                _repeatVictimGeoName = (string)
                    _resourceManager.GetResource(c_resources, "RepeatVictimGeo_Name");
                _gpEnvDisplayName = (string)
                    _resourceManager.GetResource(c_resources, "GPEnvironment_DisplayName");
                _gpEnvName = (string)
                    _resourceManager.GetResource(c_resources, "GPEnvironment_Name");
                _gpMetaDataFile = (string)
                    _resourceManager.GetResource(c_resources, "GPEnvironment_MetaDataFile");
                _crimeCountsSimpleName = (string)
                    _resourceManager.GetResource(c_resources, "CrimeCountsSimple_Name");
                _crimeCountsClassifiedName = (string)
                    _resourceManager.GetResource(c_resources, "CrimeCountsClassified_Name");
                _executeQueryName = (string)
                    _resourceManager.GetResource(c_resources, "ExecuteQuery_Name");
            }
            catch (Exception e)
            {
                // Shows ErrorMessage, a space, ShortTitle, ".\n" and the full exception text, with
                // ShortTitle as the caption. The constructor does not rethrow, so the object is
                // still created with whatever fields were set.
                MessageBox.Show(
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ErrorMessage") +
                    " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Only drops the UID reference; it releases nothing else.
        /// </summary>
        ~CAGPFunctionFactory()
        {
            m_clsid = null;
        }

        #region IGPFunctionFactory Members

        /// <summary>
        /// Read from resources on every get rather than cached.
        /// </summary>
        public string Alias
        {
            get 
            {
                try
                {
                    return (string)
                        _resourceManager.GetResource(c_resources, "Alias");
                }
                catch (Exception e) 
                {
                    MessageBox.Show(
                        _resourceManager.GetResource(
                        "CrimeAnalyst", "ErrorMessage") +
                        " " +
                        _resourceManager.GetResource(
                        "CrimeAnalyst", "ShortTitle") +
                        ".\n" + e.ToString(), (string)
                            _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    // An empty string, not null, is returned when the lookup fails.
                    return ""; 
                }
            }
        }

        // Class ID
        public UID CLSID
        {
            get
            {
                try
                {
                    // Returns the UID built in the constructor, the same object on every call.
                    return this.m_clsid;
                }
                catch (Exception e) 
                {
                    MessageBox.Show(
                        _resourceManager.GetResource(
                        "CrimeAnalyst", "ErrorMessage") +
                     " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                            _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null; 
                }
            }
        }

        /// <summary>
        /// Returns a new tool instance on each call. For example, a Name equal to the
        /// "Hotspot_Name" resource value yields a new GPHotspot, while any name that matches no
        /// cached field yields null.
        /// </summary>
        public IGPFunction GetFunction(string Name)
        // Creates and return the required object by its name
        {

            try 
            {
                // The checks run in a fixed order, so if two resources held the same name, the
                // earlier branch would win.
                if (Name == _dataClockName)
                    return new GPDataClock();
                else if (Name == _hotspotName)
                    return new GPHotspot();
                else if (Name == _selectByDateTimeName)
                    return new GPSelectByDateTime();
                else if (Name == _repeatVictimAttName)
                    return new GPRepeatVictimisationAtt();
                else if (Name == _repeatVictimGeoName)
                    return new GPRepeatVictimisationGeo();
                else if (Name == _crimeCountsSimpleName)
                    return new GPCrimeCountsSimple();
                else if (Name == _crimeCountsClassifiedName)
                    return new GPCrimeCountsClassified();
                else if (Name == _executeQueryName)
                    return new GPExecuteQuery();
                else 
                    return null;
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ErrorMessage") +
                    " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // A constructor failure in a tool also lands here and returns null after the
                // dialog.
                return null;
            }
        }

        /// <summary>
        /// Declares one extra environment setting whose value is a folder.
        /// </summary>
        public IEnumGPEnvironment GetFunctionEnvironments()
        {
            // the function factory can also specify function environment variables that may be used

            try 
            {
                // The EnumGPEnvironmentClass object is filled through IArray and then cast to
                // IEnumGPEnvironment for the return.
                IArray envArray = new EnumGPEnvironmentClass();

                // The empty DEFolder is the environment's starting value and pairs with the
                // DEFolderType data type set below.
                IGPValue value = new DEFolderClass();

                IGPEnvironment gpEnv = new GPEnvironmentClass();

                // All four text properties come from values cached in the constructor, so they are
                // null if that lookup failed.
                gpEnv.Category = _gpEnvCategory;
                gpEnv.Name = _gpEnvName;
                gpEnv.DisplayName = _gpEnvDisplayName;
                gpEnv.MetadataFile = _gpMetaDataFile;
                gpEnv.DataType = new DEFolderTypeClass();
                gpEnv.Value = value;

                // Exactly one environment is returned.
                envArray.Add(gpEnv);
                return envArray as IEnumGPEnvironment;
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ErrorMessage") +
                    " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh GPFunctionName for a cached tool name. For a known name it sets Name,
        /// Description and DisplayName from keys sharing that tool's prefix and points Factory back
        /// at this object; any other name returns null.
        /// </summary>
        public IGPName GetFunctionName(string Name)
        {
            IGPFunctionName fname; IGPName gpName;

            try 
            {
                fname = new GPFunctionNameClass();
                // The same object is used through its IGPName interface to set the shared name
                // properties.
                gpName = (IGPName)fname;

                if (Name == _dataClockName)
                {
                    // Re-read from the key the constructor used, so it equals _dataClockName.
                    gpName.Name =
                        (string)_resourceManager.GetResource(c_resources, "Dataclock_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "Dataclock_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "Dataclock_DisplayName");
                    // The back-reference lets the framework reach GetFunction on this factory to
                    // create the tool from its name.
                    gpName.Factory = this;
                }
                else if (Name == _hotspotName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "Hotspot_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "Hotspot_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "Hotspot_DisplayName");
                    gpName.Factory = this;
                }
                else if (Name == _selectByDateTimeName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "SelectByDateTime_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "SelectByDateTime_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "SelectByDateTime_DisplayName");
                    gpName.Factory = this;
                }
                else if (Name == _repeatVictimAttName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "RepeatVictimAtt_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "RepeatVictimAtt_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "RepeatVictimAtt_DisplayName");
                    gpName.Factory = this;
                }
                else if (Name == _repeatVictimGeoName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "RepeatVictimGeo_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "RepeatVictimGeo_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "RepeatVictimGeo_DisplayName");
                    gpName.Factory = this;
                }
                else if (Name == _crimeCountsSimpleName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "CrimeCountsSimple_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "CrimeCountsSimple_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "CrimeCountsSimple_DisplayName");
                    gpName.Factory = this;
                }
                else if (Name == _crimeCountsClassifiedName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "CrimeCountsClassified_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "CrimeCountsClassified_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "CrimeCountsClassified_DisplayName");
                    gpName.Factory = this;
                }
                else if (Name == _executeQueryName)
                {
                    gpName.Name = (string)
                        _resourceManager.GetResource(c_resources, "ExecuteQuery_Name");
                    gpName.Description = (string)
                        _resourceManager.GetResource(c_resources, "ExecuteQuery_Description");
                    gpName.DisplayName = (string)
                        _resourceManager.GetResource(c_resources, "ExecuteQuery_DisplayName");
                    gpName.Factory = this;
                }
                else
                    gpName = null;

                // The else branch above sets gpName to null, so unknown names reach here as null.
                return gpName;
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    _resourceManager.GetResource(
                     "CrimeAnalyst", "ErrorMessage") +
                     " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally 
            {
                // Clearing the locals here runs after the return value has been taken, so the
                // caller still receives the built object.
                fname = null; gpName = null;
            }
        }

        /// <summary>
        /// Lists the tools in a fixed order of eight entries, each produced by GetFunctionName. A
        /// failure inside one of those calls is caught and reported there, so the list can still be
        /// built.
        /// </summary>
        public IEnumGPName GetFunctionNames()
        // Creates and returns the geoprocessing tool names
        {
            IArray array;

            try 
            {
                // EnumGPNameClass is filled through IArray and then returned as IEnumGPName.
                array = new EnumGPNameClass();

                array.Add(GetFunctionName(_dataClockName));
                array.Add(GetFunctionName(_hotspotName));
                array.Add(GetFunctionName(_selectByDateTimeName));
                array.Add(GetFunctionName(_repeatVictimAttName));
                array.Add(GetFunctionName(_repeatVictimGeoName));
                array.Add(GetFunctionName(_crimeCountsSimpleName));
                array.Add(GetFunctionName(_crimeCountsClassifiedName));
                array.Add(GetFunctionName(_executeQueryName));

                // The cast is to the interface the caller expects; the array's contents are not
                // copied.
                return array as IEnumGPName;
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ErrorMessage") +
                     " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally 
            {
                // Like GetFunctionName, this only drops the local reference after the return value
                // is taken.
                array = null;
            }
        }

        public string Name
        {
            get 
            {
                try 
                {
                    // GetExecutingAssembly is the assembly holding this factory, so the version is
                    // this library's.
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    return _resourceManager.GetResource(c_resources, "Name") + 
                        " V" +
                        version.Major.ToString() + "." +
                        version.Minor.ToString();
                }
                catch (Exception e) 
                {
                    MessageBox.Show(
                        _resourceManager.GetResource(
                        "CrimeAnalyst", "ErrorMessage") +
                     " " +
                    _resourceManager.GetResource(
                    "CrimeAnalyst", "ShortTitle") +
                    ".\n" + e.ToString(), (string)
                            _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    // Unlike Alias, this returns null on failure.
                    return null; 
                }
            }
        }
        #endregion
    }
}
