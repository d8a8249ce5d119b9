/*
 * Static helpers shared by the Crime Analyst geoprocessing tools in ArcGIS Desktop. They set
 * parameter defaults and domains, check value tables against coded domains, merge message lists,
 * and pick parameters out of a tool's parameter array by name without regard to case. Inputs that
 * may be feature-class data elements or map layers are turned into feature classes, layers, field
 * collections, cursors or selection sets, and each helper branches on the concrete GP value type.
 * The date/time helpers chain GetParameterByName, UnpackGPValue and alias lookups to fill index
 * and type structures for four named parameters. AddCrimeToolBox builds or reuses a versioned
 * toolbox file under the user's profile and registers it with ArcToolbox through
 * GetExistingToolbox.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
//Arc References
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.GeoprocessingUI;
using System.Windows.Forms;
using ZALLETIA.CrimeAnalyst.Core;
using ESRI.ArcGIS.DataSourcesFile;
using System.IO;
using System.Reflection;
using System.Collections;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
    /// <summary>
    /// Holds only static members; ComVisible(false) keeps the class out of the assembly's COM type
    /// export.
    /// </summary>
    [ComVisible(false)]
    public class GPUtility
    {
        /// <summary>
        /// Name of the resource set passed to CAResourceManager for this class's localized strings,
        /// such as the toolbox name, alias and validation message text.
        /// </summary>
        private const string c_resources = "Geoprocessing";

        /// <summary>
        /// Chooses a default for a field-name parameter and packs it into that parameter. The
        /// parameter's current text, or an empty string when it has no value, is inserted at index
        /// 0 of fields, so the caller's list grows by one and the current choice sits ahead of the
        /// other names given to CAUtility.ReturnNamedField. When that lookup gives -1, the first
        /// field of dateFieldList is used, so dateFieldList must hold at least one field.
        /// </summary>
        internal static void SetDefaultValue(IGPParameterEdit fieldParamEdit, ArrayList fields, IArray dateFieldList)
        {
            IGPValue gpValue = new GPStringClass();
            string value = "";

            if (((IGPParameter)fieldParamEdit).Value != null)
            {
                value = ((IGPParameter)fieldParamEdit).Value.GetAsText();
            }
            fields.Insert(0, value);
            int location = CAUtility.ReturnNamedField(dateFieldList, fields);
            if (location != -1)
            {
               
                gpValue.SetAsText(((IField)dateFieldList.get_Element(location)).Name);
            }
            else
            {
                //if the fromTime field doesn't have a default set then default to the first time field in the list
                gpValue.SetAsText(((IField)dateFieldList.get_Element(0)).Name);
            }
            IGPUtilities3 gpUtilities3 = new GPUtilitiesClass(); ;
            // PackGPValue writes the chosen field name into the parameter, replacing any value it
            // held before.
            gpUtilities3.PackGPValue(gpValue, fieldParamEdit);

        }

        /// <summary>
        /// Combines two message lists slot by slot for the first expectedCount positions, then
        /// appends the overflow from messages1 followed by the overflow from messages2. In each
        /// slot the message with the greater Type value wins, and on a tie the message from
        /// messages2 is kept. A list shorter than expectedCount is padded with new empty messages
        /// for the comparison. Example: expectedCount 2, messages1 with 3 entries and messages2
        /// with 1. Slot 0 compares the two first messages, slot 1 compares messages1[1] with an
        /// empty message, then messages1[2] is appended, for 3 messages in all.
        /// </summary>
        public static IGPMessages MergeGPMessages(IGPMessages messages1, IGPMessages messages2, int expectedCount)
        {
            IGPMessages mergedMessages = new GPMessagesClass();

            // The list is prepared with expectedCount slots, which the loop fills with Replace by
            // index rather than with Add.
            mergedMessages.InitializeMessages(expectedCount);

            //first merge the messages that correspond positionally to each message type
            for (int i = 0; i < expectedCount; i++)
            {
                IGPMessage message1, message2;
                if (messages1.Count > i)
                    message1 = messages1.GetMessage(i);
                else
                    message1 = new GPMessageClass();

                if (messages2.Count > i)
                    message2 = messages2.GetMessage(i);
                else
                    message2 = new GPMessageClass();

                if (message1.Type > message2.Type)
                    mergedMessages.Replace(i, message1);
                else
                    mergedMessages.Replace(i, message2);

            }
            //then add any remaining messages
            if (messages1.Count > expectedCount)
            {
                for (int i = expectedCount; i < messages1.Count; i++)
                    mergedMessages.Add(messages1.GetMessage(i));
            }
            if (messages2.Count > expectedCount)
            {
                for (int i = expectedCount; i < messages2.Count; i++)
                    mergedMessages.Add(messages2.GetMessage(i));
            }
            return mergedMessages;

        }

        /// <summary>
        /// Makes sure the data element has a catalog path and that the path is well formed. An
        /// element with no path gets one built from defaultDir and its Name, written back onto the
        /// element passed by ref. Path.GetFullPath throws for a malformed path, and that exception
        /// is what turns a bad path into a false result; the call serves only as this check.
        /// </summary>
        public static bool CheckOutputValue(ref IDataElement saveAsDE, string defaultDir)
        {
            String catPath = saveAsDE.GetPath();
            try
            {
                if (string.IsNullOrEmpty(catPath))
                {
                    // Example: defaultDir C:\Data and Name out give C:\Data\out.
                    catPath = System.IO.Path.Combine(defaultDir, saveAsDE.Name);
                    saveAsDE.CatalogPath = catPath;
                }
                catPath = System.IO.Path.GetFullPath(saveAsDE.CatalogPath);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the parameter's domain with a coded value domain holding a single code, whose
        /// value and display name are both the localized not-required text, so that text is the
        /// only choice the domain lists. When updateValues is true, the parameter's value is also
        /// set to that text. Otherwise any existing value is left as it is.
        /// </summary>
        public static void AddNotRequiredDomain(ref IGPParameterEdit parameterEdit, bool updateValues)
        {
            string notRequired = (string)CAResourceManager.Instance.GetResource(c_resources, "NotRequiredString");
            IGPCodedValueDomain codedValueDomain = new GPCodedValueDomainClass();
            IGPString gpString = new GPStringClass();
            gpString.Value = notRequired;
            codedValueDomain.AddCode((IGPValue)gpString, notRequired);
            parameterEdit.Domain = (IGPDomain)codedValueDomain;
            if (updateValues)
            {
                // Set default value
                parameterEdit.Value = (IGPValue)gpString;
            }
        }

        //This function adds additional messages if there are any differences in the domain
        //Basically, it has built in domain checking
        //We require the second input value table to have space for 1 field
        //Typically, we want the first column to be required
        //Since we don't want to rebuild the domain for each row of data
        //We cann this first and then match one record at a time by each field in row
        public static bool ValidateGPValueTableAgainstSecondDomain(IGPValueTable gpValueTable, IGPCodedValueDomain codedDomain, string paramName, out IGPMessages gpMessages)
        {
            StringCollection invalidMembers = new StringCollection();
            bool validMember;
            // The out messages object is created before the early return, so callers always get a
            // non-null list, which is empty when validation passes.
            gpMessages = new GPMessagesClass();

            //Assuming just two fields in the table that we are validating
            if (codedDomain == null || codedDomain.CodeCount <= 0)
                return true;

            for (int i = 0; i < gpValueTable.RecordCount; i++)
            {
                validMember = false;

                // Only column 1 of each row is checked. Matching compares the text of each code
                // value using ordinal, case-sensitive string equality, so Theft does not match
                // theft.
                IGPValue gpValue = gpValueTable.GetValue(i, 1);
                for (int j = 0; j < codedDomain.CodeCount; j++)
                {
                    if (codedDomain.get_Value(j).GetAsText() == gpValue.GetAsText())
                        validMember = true;
                }
                if (!validMember)
                    invalidMembers.Add(gpValue.GetAsText());

            } //end foreach record

            if (invalidMembers.Count > 0)
            {

                // The error text is built from the parameter name, a colon and the localized
                // lead-in, then each invalid value on its own line, then a second localized
                // heading, then every domain code name, one per line. Example: paramName Offense
                // with bad values A and B yields the lines Offense: and the lead-in, A, B, the
                // heading, and then the code names.
                StringBuilder sb = new StringBuilder(paramName + ": " + (string)CAResourceManager.Instance.GetResource(c_resources, "ValuesValid"));
                sb.AppendLine();
                foreach (string invalidMember in invalidMembers)
                {
                    sb.AppendLine(invalidMember);
                }
                sb.AppendLine((string)CAResourceManager.Instance.GetResource(c_resources, "ValidMembers"));

                for (int i = 0; i < codedDomain.CodeCount; i++)
                {
                    sb.AppendLine(codedDomain.get_Name(i));
                }


                // All invalid values are reported together in one error message with code 800, and
                // false is returned.
                gpMessages.AddError(800, sb.ToString());
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Checks column 0 of each row against the coded domain and reports invalid values in the
        /// same single-error format as ValidateGPValueTableAgainstSecondDomain. A null domain, or
        /// one with no codes, accepts everything and returns an empty message list.
        /// </summary>
        public static bool ValidateGPValueTableAgainstDomain(IGPValueTable gpValueTable, IGPCodedValueDomain codedDomain, string paramName, out IGPMessages gpMessages)
        {
            StringCollection invalidMembers = new StringCollection();
            bool validMember;
            gpMessages = new GPMessagesClass();

            //Assuming just two fields in the table that we are validating
            if (codedDomain == null || codedDomain.CodeCount <= 0)
                return true;

            for (int i = 0; i < gpValueTable.RecordCount; i++)
            {
                validMember = false;

                IGPValue gpValue = gpValueTable.GetValue(i, 0);

                // FindValue looks up the row's text among the code values, and FindName looks up
                // the value itself. Trying both accepts a row that holds either a code value or
                // its display name.
                IGPValue gpDomainMember = codedDomain.FindValue(gpValue.GetAsText());
                if (gpDomainMember != null)
                    validMember = true;
                else
                {
                    //maybe if it didn't match the value then we have found the name
                    string name = codedDomain.FindName(gpValue);
                    if (!string.IsNullOrEmpty(name))
                        validMember = true;
                }

                if (!validMember)
                    invalidMembers.Add(gpValue.GetAsText());

            } //end foreach record

            if (invalidMembers.Count > 0)
            {

                StringBuilder sb = new StringBuilder(paramName + ": " + (string)CAResourceManager.Instance.GetResource(c_resources, "ValuesValid"));
                sb.AppendLine();
                foreach (string invalidMember in invalidMembers)
                {
                    sb.AppendLine(invalidMember);
                }
                sb.AppendLine((string)CAResourceManager.Instance.GetResource(c_resources, "ValidMembers"));

                for (int i = 0; i < codedDomain.CodeCount; i++)
                {
                    sb.AppendLine(codedDomain.get_Name(i));
                }


                gpMessages.AddError(800, sb.ToString());
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the text of the geoprocessing environment whose name comes from the
        /// GPEnvironment_Name resource, and loads CAApplicationSettings under that text as the
        /// application name. The result of FindEnvironment is used directly, so that environment
        /// has to be present in envMgr for this call to succeed.
        /// </summary>
        public static CAApplicationSettings LoadApplicationSettings(IGPEnvironmentManager envMgr)
        {
            String appName = envMgr.FindEnvironment((string)CAResourceManager.Instance.GetResource(c_resources, "GPEnvironment_Name")).Value.GetAsText();
            
            CAApplicationSettings appSettings = new CAApplicationSettings();
            appSettings.LoadAppSettings(appName);

            return appSettings;
        }

        /// <summary>
        /// Unpacks every parameter into a dictionary keyed by parameter name. Keys use the default
        /// case-sensitive comparer, unlike GetParameterByName, and Dictionary.Add throws
        /// ArgumentException if two parameters share a name.
        /// </summary>
        public static Dictionary<String, IGPValue> ExtractParameterValues(IArray paramvalues, IGPUtilities gpUtils, IGPEnvironmentManager envMgr)
        {
            IGPParameter gpParam;
            IGPValue gpValue;
            var properties = new Dictionary<String, IGPValue>();
            for (int i = 0; i < paramvalues.Count; i++)
            {
                gpParam = (IGPParameter)paramvalues.get_Element(i);

                gpValue = gpUtils.UnpackGPValue(gpParam);
                properties.Add(gpParam.Name, gpValue);
            }
            return properties;
        }

        /// <summary>
        /// Finds a parameter by comparing upper-cased names, so case is ignored. Returns the first
        /// match, or null when no parameter matches. Clearing param in finally does not affect the
        /// reference already chosen for return.
        /// </summary>
        public static IGPParameter GetParameterByName(IArray paramvalues, string name)
        {
            IGPParameter param;
            try
            {
                for (int i = 0; i < paramvalues.Count; i++)
                {
                    param = (IGPParameter)paramvalues.get_Element(i);
                    if (param.Name.ToUpper() == name.ToUpper())
                        return param;

                }

                return null;

            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Same search as the two-argument overload. It also gives the zero-based index of the
        /// match in location, or -1 when no parameter matches.
        /// </summary>
        public static IGPParameter GetParameterByName(IArray paramvalues, string name, out int location)
        {
            IGPParameter param;
            location = -1;
            try
            {
                for (int i = 0; i < paramvalues.Count; i++)
                {
                    param = (IGPParameter)paramvalues.get_Element(i);
                    if (param.Name.ToUpper() == name.ToUpper())
                    {
                        location = i;
                        return param;
                    }
                }

                return null;

            }
            finally
            {
                param = null;
            }
        }
       

        /// <summary>
        /// A remote database workspace maps to geodatabase, a local database workspace maps to the
        /// personal or file geodatabase type, and every other workspace type maps to unknown. A
        /// feature dataset counts as "in GDB" only when its workspace is remote.
        /// </summary>
        public static CAUtility.CADataTypes DetermineContainerType(IName name)
        {
            IWorkspaceName workspaceName;
            IDatasetName datasetName;

            try
            {
                // Workspace names are tested before feature dataset names. Any other kind of name,
                // such as a feature class name, falls through to caUnknown.
                if (name is IWorkspaceName)
                {
                    workspaceName = (IWorkspaceName)name;
                    if (workspaceName.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                        return CAUtility.CADataTypes.caGeodatabase;
                    else if (workspaceName.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                        return CAUtility.CADataTypes.CAPGDB;

                    return CAUtility.CADataTypes.caUnknown;
                }
                else if (name is IFeatureDatasetName)
                {
                    // A feature dataset name is read through IDatasetName to reach the workspace
                    // it belongs to.
                    datasetName = (IDatasetName)name;
                    if (datasetName.WorkspaceName.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                        return CAUtility.CADataTypes.caFeatureDatasetInGDB;
                    else
                        return CAUtility.CADataTypes.caFeatureDataset;
                }

                return CAUtility.CADataTypes.caUnknown;
            }
            finally
            {
                workspaceName = null;
                datasetName = null;
            }
        }

        /// <summary>
        /// Makes sure a toolbox file for this assembly's version exists in the user's My Toolboxes
        /// folder for the installed ArcGIS version. It deletes other toolbox files whose path
        /// contains the toolbox name, and adds the current toolbox to ArcToolbox in place of any
        /// toolbox already listed there that holds the same first tool. Any exception is shown in a
        /// message box and not rethrown, so callers get no sign of failure.
        /// </summary>
        public static void AddCrimeToolBox(ref IApplication app)
        {
            
            IArcToolboxExtension arcToolBoxExtension;
            UID uid = new UIDClass();
            IWorkspaceFactory workspaceFactory;
            IToolboxWorkspace toolboxWorkspace;
            IEnumGPToolboxName enumToolBoxName;
            IGPToolbox gpToolBox;
            IGPUtilities2 gpUtils = new GPUtilitiesClass();
            IGPToolboxName gpToolBoxName;

            bool createToolbox = true;
            IGPToolbox existingToolbox = null;

            try
            {
                // The ArcToolbox extension is found by its ProgID. Its ArcToolbox property is used
                // at the end to remove and add toolboxes.
                uid.Value = "esriGeoprocessingUI.ArcToolboxExtension";
                arcToolBoxExtension = (IArcToolboxExtension)app.FindExtensionByCLSID(uid);
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Suffix built from this assembly's major and minor version: version 10.3 gives "
                // V10_3". A Name resource of Tools would then give the file name Tools V10_3.
                var versionString = " V" + version.Major.ToString() + "_" + version.Minor.ToString();
                //read aliasName and Name from the Resources file
                var aliasName = (string)CAResourceManager.Instance.GetResource(GPUtility.c_resources, "Alias");
                var name = (string)CAResourceManager.Instance.GetResource(GPUtility.c_resources, "Name");

                string pathName = CAUtility.GetInstallPath();
                string helpPath = System.IO.Path.Combine(pathName, @"Help");
                // Help file path: the install folder, then Help, then the file name taken from the
                // CrimeAnalyst resource set.
                string helpFile = System.IO.Path.Combine(helpPath, (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Helpfile"));

                //Create the path to where toolboxes are created
                //including the ArcGIS version number in the path as we dont want to recreate the toolbox after an Arcgis upgrade
                string ArcGISVersion = CAUtility.GetArcGISVersion();

                // The ArcGIS version text must have at least two dot-separated numeric parts. For
                // example, 10.3.1 gives major 10 and minor 3. Any other form makes the index or
                // int.Parse throw into the outer catch.
                string[] arcGISVersionSegments = ArcGISVersion.Split('.');
                int majorVersion = int.Parse(arcGISVersionSegments[0]);
                int MinorVersion = int.Parse(arcGISVersionSegments[1]);

                // Example: with ArcGIS version 10.3 the folder is the roaming application data
                // folder followed by ESRI\Desktop10.3\ArcToolbox\My Toolboxes.
                string pathToToolbox = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ESRI\Desktop" + majorVersion.ToString() + "." + MinorVersion.ToString() + @"\ArcToolbox\My Toolboxes";

                // CreateDirectory also creates any missing parent folders, so a profile without an
                // ESRI folder still works.
                if (!System.IO.Directory.Exists(pathToToolbox))
                {
                    System.IO.Directory.CreateDirectory(pathToToolbox);
                }

                // The toolbox files in that folder are opened as a toolbox workspace so they can
                // be listed, created, opened and deleted by name.
                workspaceFactory = new ToolboxWorkspaceFactoryClass();

                //Open the workspace with the name of containing all toolboxes came with setup
                toolboxWorkspace = (IToolboxWorkspace)workspaceFactory.OpenFromFile(pathToToolbox, 0);

                // Reset starts the enumeration at its first toolbox name. Next returns null after
                // the last name, which ends the loop.
                enumToolBoxName = toolboxWorkspace.ToolboxNames;
                enumToolBoxName.Reset();
                gpToolBoxName = enumToolBoxName.Next();

                //Remove all old Crime Analyst Toolboxes
                while (gpToolBoxName != null)
                {
                    // A toolbox whose path ends with the full versioned name is the current one,
                    // so no new file is needed. Any other toolbox whose path contains the base
                    // name is treated as an old version. Its .tbx file is made writable, because
                    // created toolboxes are marked read-only below, and is then deleted. Example:
                    // with base name Tools and suffix V10_3, Tools V10_2 is deleted and Tools
                    // V10_3 is kept.
                    if (gpToolBoxName.PathName.EndsWith(name + versionString))
                    {
                        createToolbox = false;
                    }
                    else if (gpToolBoxName.PathName.Contains(name))
                    {
                        //try to delete the old toolbox with a different name
                        var FileInfo = new FileInfo(gpToolBoxName.PathName + ".tbx");
                        FileInfo.IsReadOnly = false;
                        gpToolBoxName = null;
                        // FileInfo.Name is the bare file name including its .tbx extension, which
                        // is what is passed to DeleteToolbox.
                        toolboxWorkspace.DeleteToolbox(FileInfo.Name);
                    }
                    gpToolBoxName = enumToolBoxName.Next();
                }

                //Create the Crime Analyst Toolbox and add it to the arcmap session
                if (createToolbox)
                {
                    // The toolbox file is created under the versioned name, shown in ArcToolbox
                    // under the unversioned name, linked to the help file, and then marked
                    // read-only on disk.
                    gpUtils.CreateToolboxFromFactory(aliasName, pathToToolbox, name + versionString);
                    gpToolBox = toolboxWorkspace.OpenToolbox(name + versionString);
                    ((IGPToolbox2)gpToolBox).AlterDisplayName(name);
                  
                    gpToolBox.AlterHelpInfo(helpFile, 2066);

                    var fileInfo = new FileInfo(gpToolBox.PathName);
                    fileInfo.IsReadOnly = true;
                }

                // Opened again on both paths so that gpToolBox refers to the versioned toolbox
                // whether it was just created or already existed.
                gpToolBox = toolboxWorkspace.OpenToolbox(name + versionString);
             

                //need to remove the old toolbox as we have relativly few tool names that are common across toolboxes
                //update - only remove old versions if this is not the current toolbox
                existingToolbox = GetExistingToolbox(gpToolBox, arcToolBoxExtension.ArcToolbox);
                // The toolbox already listed in ArcToolbox that holds the same first tool is
                // removed first. Errors from the removal are ignored so that AddToolbox still
                // runs.
                if (existingToolbox != null)
                {   
                   
                        try
                        {
                            arcToolBoxExtension.ArcToolbox.RemoveToolbox(existingToolbox);
                        }
                        catch { }
                    
                }
                arcToolBoxExtension.ArcToolbox.AddToolbox(gpToolBox);
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is shown to the user.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Clearing the locals only drops these references; the COM objects behind them are
                // released when the runtime collects them.
                arcToolBoxExtension = null;
                uid = null;
                workspaceFactory = null;
                toolboxWorkspace = null;
                enumToolBoxName = null;
                gpToolBox = null;
                existingToolbox = null;
            }
        }

        /// <summary>
        /// Looks up, in the ArcToolbox tree, the tool named after the first tool of toolBoxToGet
        /// joined with that toolbox's alias, and returns the toolbox that holds it. Example: a
        /// first tool Hotspot and alias ca give the lookup key Hotspot_ca. When the lookup throws,
        /// the tool is treated as absent and null is returned. toolBoxToGet needs at least one
        /// tool, because the Name of the first tool is read directly.
        /// </summary>
        public static IGPToolbox GetExistingToolbox(IGPToolbox toolBoxToGet, IArcToolbox arcToolBox)
        {
            IEnumGPTool enumGPTool;
            IGPTool gpTool;
            IGPTool existingTool;
            IGPToolbox existingToolbox = null;

            try
            {
                enumGPTool = toolBoxToGet.Tools;
                gpTool = enumGPTool.Next();

                string toolItemName = (gpTool.Name + "_" + toolBoxToGet.Alias);

                try
                {
                    existingTool = arcToolBox.GetToolbyNameString(toolItemName);
                }
                catch
                {
                    return null;
                }

                existingToolbox = existingTool.Toolbox;

                // The return value is fixed before finally runs, so clearing existingToolbox there
                // does not change what the caller receives.
                return existingToolbox;
            }
            finally
            {
                enumGPTool = null;
                gpTool = null;
                existingTool = null;
                existingToolbox = null;
            }
        }

        #region Geoprocessing and Spatial Analyst Utility Methods

        /// <summary>
        /// Selects every row of the input's feature class as an ID-set selection. A feature-class
        /// data element is opened directly. Anything else is decoded as a feature layer, and the
        /// select runs on that layer's FeatureClass with a null filter, so the layer's current
        /// selection does not narrow the result.
        /// </summary>
        internal static ISelectionSet SelectAll(IGPValue gpLayerValue, IGPUtilities gpUtils)
        {
            IDataset dataset;
            IFeatureClass theFeatureClass;
            IFeatureLayer theFeatureLayer;
            ISelectionSet theSelectionSet;
            try
            {
                if (gpLayerValue is IDEFeatureClass)
                {
                    dataset = gpUtils.OpenDataset(gpLayerValue);
                    theFeatureClass = (IFeatureClass)dataset;

                    // The ID-set type stores only object IDs, and the null query filter matches
                    // every row.
                    theSelectionSet = theFeatureClass.Select(null, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null);
                    return theSelectionSet;
                }
                else
                {
                    theFeatureLayer = (IFeatureLayer)gpUtils.DecodeLayer(gpLayerValue);
                    IFeatureSelection featSel = (IFeatureSelection)theFeatureLayer;
                    theSelectionSet = theFeatureLayer.FeatureClass.Select(null, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null);

                    return theSelectionSet;

                }
            }
            finally
            {
                dataset = null;
                theFeatureClass = null;
                theFeatureLayer = null;
                theSelectionSet = null;
            }

        }

        /// <summary>
        /// This method will return an empty selection set which will be useful if you're looking to group singleton processing results.
        /// </summary>
        /// <param name="gpLayerValue">The input parameter which needs to go through .</param>
        /// <param name="gpUtils">Used to unpack GPValues.</param>
        /// <remarks>Useful if you're trying to group singleton output of a geoprocessing tool.</remarks>
        internal static ISelectionSet CreateEmptySelectionSet(IGPValue gpLayerValue, IGPUtilities gpUtils)
        {
            IDataset dataset;
            IFeatureClass theFeatureClass;
            IQueryFilter queryFilter;
            IFeatureLayer theFeatureLayer;
            IFeatureSelection theFeatureSelection;
            try
            {
                if (gpLayerValue is IDEFeatureClass)
                {
                    dataset = gpUtils.OpenDataset(gpLayerValue);
                    theFeatureClass = (IFeatureClass)dataset;

                    queryFilter = new QueryFilterClass();
                    // The where clause tests the object ID field against a value no row holds, for
                    // example OBJECTID = -1. With the Empty selection option the returned set
                    // starts with no IDs.
                    queryFilter.WhereClause = string.Format("{0} = -1", theFeatureClass.OIDFieldName);
                    return theFeatureClass.Select(queryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionEmpty, null);
                }
                else
                {
                    theFeatureLayer = (IFeatureLayer)gpUtils.DecodeLayer(gpLayerValue);
                    theFeatureSelection = (IFeatureSelection)theFeatureLayer;
                    // For a layer, the empty set is derived from the layer's current selection
                    // set, so it refers to the same table as that selection.
                    return theFeatureSelection.SelectionSet.Select(null, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionEmpty, null);

                }
            }
            finally
            {
                dataset = null;
                theFeatureClass = null;
                queryFilter = null;
                theFeatureLayer = null;
                theFeatureSelection = null;
            }

        }

        /// <summary>
        /// Overload for callers that need only the layer object; the field collection from the
        /// four-argument overload is discarded.
        /// </summary>
        internal static void GetLayerFromGPLayer(
            IGPValue gpLayerValue,
            IGPUtilities gpUtils,
            out object layer)
        {
            object fields;
            try
            {
                GetLayerFromGPLayer(gpLayerValue, gpUtils, out layer, out fields);
            }
            finally
            {
                fields = null;
            }
        }

        //for linking charting parameters to existing input which has already gone throug a GPLayerValue conversion
        internal static object GetFieldsFromLayer(
            IGPValue gpLayerValue,
            IGPUtilities gpUtils)
        {
            IFeatureLayer theLayer;
            IDETable IDETable;
            object fields;
            var resMgr = CAResourceManager.Instance;
            try
            {

                // Data elements are decoded as table data elements and give their IFields. Any
                // other value is decoded as a feature layer, and the layer itself is returned as
                // ITableFields, so callers must check which interface the returned object carries.
                // A layer that cannot be decoded raises ArgumentException with the localized
                // message followed by the value's text.
                if (gpLayerValue is IDataElement)
                {
                    IDETable = gpUtils.DecodeDETable(gpLayerValue);
                    fields = IDETable.Fields;
                }
                else
                {
                    theLayer = (IFeatureLayer)gpUtils.DecodeLayer(gpLayerValue);
                    if (theLayer == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpLayerValue.GetAsText());
                    fields = (ITableFields)theLayer;
                }
                return fields;
            }
            finally
            {
                theLayer = null;
            }
        }

        /// <summary>
        /// Resolves the input to one of two forms. A feature-class data element gives the feature
        /// class with its IFields. Anything else gives the feature layer with the layer's
        /// ITableFields. Callers receive object and must cast to match the branch that ran. Failure
        /// to open or decode raises ArgumentException with the localized message plus the input
        /// text.
        /// </summary>
        internal static void GetLayerFromGPLayer(
            IGPValue gpLayerValue,
            IGPUtilities gpUtils,
            out object layer,
            out object fields)
        {
            IFeatureLayer theLayer;
            IFeatureClass featureClass;
            IDataset dataset;
            var resMgr = CAResourceManager.Instance;
            try
            {

                if (gpLayerValue is IDEFeatureClass)
                {
                    dataset = gpUtils.OpenDataset(gpLayerValue);
                    if (dataset == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpLayerValue.GetAsText());
                    featureClass = (IFeatureClass)dataset;
                    fields = featureClass.Fields;
                    layer = featureClass;
                }
                else
                {
                    theLayer = (IFeatureLayer)gpUtils.DecodeLayer(gpLayerValue);
                    if (theLayer == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpLayerValue.GetAsText());
                    fields = (ITableFields)theLayer;
                    layer = theLayer;
                };
            }
            finally
            {
                theLayer = null;
                featureClass = null;
                dataset = null;
            }
        }

        /// <summary>
        /// Returns the opened dataset for feature-class or table data elements, the decoded feature
        /// layer for GP feature layers, or the decoded standalone table for other table views. The
        /// branches are tried in that order, so a value matching more than one is handled by the
        /// first. A value of none of these types returns null. A value of a listed type that cannot
        /// be opened raises ArgumentException.
        /// </summary>
        internal static object GetTableFromGPTableView(IGPValue gpValue,
            IGPUtilities gpUtils)
        {
            IStandaloneTable theTable;
            IFeatureLayer theLayer;
            IDataset dataset;
            object tableAsObject = null;
            var resMgr = CAResourceManager.Instance;
            try
            {

                if (gpValue is IDEFeatureClass || gpValue is IDETable)
                {
                    dataset = gpUtils.OpenDataset(gpValue);
                    if (dataset == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpValue.GetAsText());
                    tableAsObject = (object)dataset;
                }
                else if (gpValue is IGPFeatureLayer)
                {
                    theLayer = (IFeatureLayer)gpUtils.DecodeLayer(gpValue);
                    if (theLayer == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpValue.GetAsText());
                    tableAsObject = (object)theLayer;
                }
                else if (gpValue is IGPTableView)
                {
                    theTable = (IStandaloneTable)gpUtils.DecodeStandaloneTable(gpValue);
                    if (theTable == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpValue.GetAsText());
                    tableAsObject = (object)theTable;
                }
                return tableAsObject;
            }
            finally
            {
                theTable = null;
                theLayer = null;
                dataset = null;
            }
        }

        /// <summary>
        /// Opens a cursor over all rows of the input and gives its fields as well. A feature-class
        /// data element is searched directly and gives its IFields. A layer is searched through its
        /// display table and gives the layer's ITableFields. Both searches pass recycling as true,
        /// so the cursor reuses one row object, and a row's values must be copied before the next
        /// NextRow call.
        /// </summary>
        internal static ICursor GetInputCursor(IGPValue gpLayerValue, IGPUtilities gpUtils, out object fields)
        {
            IDisplayTable theDisplayTable;
            IFeatureLayer theLayer;
            IFeatureClass featureClass;
            IDataset dataset;

            ICursor theCursor;
            var resMgr = CAResourceManager.Instance;
            try
            {

                if (gpLayerValue is IDEFeatureClass)
                {
                    dataset = gpUtils.OpenDataset(gpLayerValue);
                    if (dataset == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpLayerValue.GetAsText());
                    featureClass = (IFeatureClass)dataset;
                    fields = featureClass.Fields;
                    theCursor = (ICursor)featureClass.Search(null, true);
                }
                else
                {
                    theLayer = (IFeatureLayer)gpUtils.DecodeLayer(gpLayerValue);
                    if (theLayer == null)
                        throw new System.ArgumentException(resMgr.GetResource("CrimeAnalyst2", "CldNotOpenData") + gpLayerValue.GetAsText());
                    fields = (ITableFields)theLayer;
                    theDisplayTable = (IDisplayTable)theLayer;
                    theCursor = (ICursor)theDisplayTable.SearchDisplayTable(null, true);
                };

                return theCursor;
            }
            finally
            {
                theDisplayTable = null;
                theLayer = null;
                featureClass = null;
                dataset = null;
                theCursor = null;
            }
        }



        /// <summary>
        /// Locates the four date and time fields named by tool parameters. Each parameter's string
        /// value is matched against field aliases through CAUtility.FindFieldByAlias, and a flag is
        /// set when the matched field has the Date type. The from-date parameter is always read.
        /// The to-date, from-time and to-time parameters are read only when enabled, so a disabled
        /// one leaves its index at -1 and its flag false. Example: a disabled to-time parameter
        /// gives toTimeFieldInd -1 and dateFieldTT false.
        /// </summary>
        internal static void GetDateTimeFieldIndexesAndTypes(
            ITableFields tabFields,
            out DateFieldIndexes dateFieldIndexes,
            out DateFieldTypes dateFieldTypes,
            IArray paramvalues,
            IGPUtilities gpUtil,
            string fromDateParamName,
            string toDateParamName,
            string fromTimeParamName,
            string toTimeParamName)
        {
            dateFieldIndexes = new DateFieldIndexes();
            dateFieldTypes = new DateFieldTypes();
            dateFieldTypes.dateFieldFD = false;
            dateFieldTypes.dateFieldTD = false;
            dateFieldTypes.dateFieldFT = false;
            dateFieldTypes.dateFieldTT = false;
            // Three indexes start at -1 to cover the not-found and disabled cases.
            // fromDateFieldInd is always assigned from the lookup below.
            dateFieldIndexes.fromTimeFieldInd = -1;
            dateFieldIndexes.toTimeFieldInd = -1;
            dateFieldIndexes.toDateFieldInd = -1;

            IGPParameter parameter;
            IGPParameter parameter2;
            IGPParameter parameter3;
            IGPParameter parameter4;
            try
            {
                // All four named parameters must exist in paramvalues. GetParameterByName returns
                // null for a missing name, and the unpack or Enabled read that follows depends on
                // a found parameter.
                parameter = GetParameterByName(paramvalues, fromDateParamName);
                IGPString fromDateField = (IGPString)gpUtil.UnpackGPValue(parameter);
                dateFieldIndexes.fromDateFieldInd = CAUtility.FindFieldByAlias(tabFields, fromDateField.Value);

                if (dateFieldIndexes.fromDateFieldInd != -1)
                {
                    IField field = tabFields.get_Field(dateFieldIndexes.fromDateFieldInd);
                    if (field.Type == esriFieldType.esriFieldTypeDate)
                        dateFieldTypes.dateFieldFD = true;
                }

                parameter2 = GetParameterByName(paramvalues, toDateParamName);
                if (parameter2.Enabled)
                {
                    IGPString toDateField = (IGPString)gpUtil.UnpackGPValue(parameter2);
                    dateFieldIndexes.toDateFieldInd = CAUtility.FindFieldByAlias(tabFields, toDateField.Value);
                }

                // This check sits outside the Enabled block. When to-date is disabled its index is
                // still -1, so the check is skipped.
                if (dateFieldIndexes.toDateFieldInd != -1)
                {
                    IField field = tabFields.get_Field(dateFieldIndexes.toDateFieldInd);
                    if (field.Type == esriFieldType.esriFieldTypeDate)
                        dateFieldTypes.dateFieldTD = true;
                }

                parameter3 = GetParameterByName(paramvalues, fromTimeParamName);
                if (parameter3.Enabled)
                {
                    IGPString fromTimeField = (IGPString)gpUtil.UnpackGPValue(parameter3);
                    dateFieldIndexes.fromTimeFieldInd = CAUtility.FindFieldByAlias(tabFields, fromTimeField.Value);
                    if (dateFieldIndexes.fromTimeFieldInd != -1)
                    {
                        IField field = tabFields.get_Field(dateFieldIndexes.fromTimeFieldInd);
                        if (field.Type == esriFieldType.esriFieldTypeDate)
                            dateFieldTypes.dateFieldFT = true;
                    }
                }

                parameter4 = GetParameterByName(paramvalues, toTimeParamName);
                if (parameter4.Enabled)
                {
                    IGPString toTimeField = (IGPString)gpUtil.UnpackGPValue(parameter4);
                    dateFieldIndexes.toTimeFieldInd = CAUtility.FindFieldByAlias(tabFields, toTimeField.Value);
                    if (dateFieldIndexes.toTimeFieldInd != -1)
                    {
                        IField field = tabFields.get_Field(dateFieldIndexes.toTimeFieldInd);
                        if (field.Type == esriFieldType.esriFieldTypeDate)
                            dateFieldTypes.dateFieldTT = true;
                    }
                }
            }
            finally
            {
                parameter = null;
                parameter2 = null;
                parameter3 = null;
                parameter4 = null;
            }
        }

        //common one for where the table has already been unlocked
        internal static void GetDateTimeFieldIndexesAndTypes(
            IFields fields,
            out DateFieldIndexes dateFieldIndexes,
            out DateFieldTypes dateFieldTypes,
            IArray paramvalues,
            IGPUtilities gpUtil,
            string fromDateParamName,
            string toDateParamName,
            string fromTimeParamName,
            string toTimeParamName)
        {
            // Same flow as the ITableFields overload, except that aliases are resolved with
            // IFields.FindFieldByAliasName, which gives -1 when no field has that alias.
            dateFieldIndexes = new DateFieldIndexes();
            dateFieldTypes = new DateFieldTypes();
            dateFieldTypes.dateFieldFD = false;
            dateFieldTypes.dateFieldTD = false;
            dateFieldTypes.dateFieldFT = false;
            dateFieldTypes.dateFieldTT = false;
            dateFieldIndexes.fromTimeFieldInd = -1;
            dateFieldIndexes.toTimeFieldInd = -1;
            dateFieldIndexes.toDateFieldInd = -1;

            IGPParameter parameter;
            IGPParameter parameter2;
            IGPParameter parameter3;
            IGPParameter parameter4;
            try
            {
                parameter = GetParameterByName(paramvalues, fromDateParamName);
                IGPString fromDateField = (IGPString)gpUtil.UnpackGPValue(parameter);
                dateFieldIndexes.fromDateFieldInd = fields.FindFieldByAliasName(fromDateField.Value);

                if (dateFieldIndexes.fromDateFieldInd != -1)
                {
                    IField field = fields.get_Field(dateFieldIndexes.fromDateFieldInd);
                    if (field.Type == esriFieldType.esriFieldTypeDate)
                        dateFieldTypes.dateFieldFD = true;
                }

                parameter2 = GetParameterByName(paramvalues, toDateParamName);
                if (parameter2.Enabled)
                {
                    IGPString toDateField = (IGPString)gpUtil.UnpackGPValue(parameter2);
                    dateFieldIndexes.toDateFieldInd = fields.FindFieldByAliasName(toDateField.Value);

                }

                if (dateFieldIndexes.toDateFieldInd != -1)
                {
                    IField field = fields.get_Field(dateFieldIndexes.toDateFieldInd);
                    if (field.Type == esriFieldType.esriFieldTypeDate)
                        dateFieldTypes.dateFieldTD = true;
                }

                parameter3 = GetParameterByName(paramvalues, fromTimeParamName);
                if (parameter3.Enabled)
                {
                    IGPString fromTimeField = (IGPString)gpUtil.UnpackGPValue(parameter3);
                    dateFieldIndexes.fromTimeFieldInd = fields.FindFieldByAliasName(fromTimeField.Value);
                    if (dateFieldIndexes.fromTimeFieldInd != -1)
                    {
                        IField field = fields.get_Field(dateFieldIndexes.fromTimeFieldInd);
                        if (field.Type == esriFieldType.esriFieldTypeDate)
                            dateFieldTypes.dateFieldFT = true;
                    }
                }

                parameter4 = GetParameterByName(paramvalues, toTimeParamName);
                if (parameter4.Enabled)
                {
                    IGPString toTimeField = (IGPString)gpUtil.UnpackGPValue(parameter4);
                    dateFieldIndexes.toTimeFieldInd = fields.FindFieldByAliasName(toTimeField.Value);
                    if (dateFieldIndexes.toTimeFieldInd != -1)
                    {
                        IField field = fields.get_Field(dateFieldIndexes.toTimeFieldInd);
                        if (field.Type == esriFieldType.esriFieldTypeDate)
                            dateFieldTypes.dateFieldTT = true;
                    }
                }
            }
            finally
            {
                parameter = null;
                parameter2 = null;
                parameter3 = null;
                parameter4 = null;
            }
        }

        /// <summary>
        /// Applies the geoprocessor's overwrite setting to an output. When overwriting is on, an
        /// existing output is deleted ahead of the run. When it is off, an existing output raises
        /// ArgumentException with the localized message and the output text. A null output is
        /// skipped in both cases. envMgr must also implement IGeoProcessorSettings, because it is
        /// cast to it.
        /// </summary>
        internal static void CheckForFCOverwrite(IGPEnvironmentManager envMgr, IGPValue gpOutputFCVal, IGPUtilities gpUtils)
        {
            IGeoProcessorSettings geoProcessorSettings;
            try
            {
                geoProcessorSettings = (IGeoProcessorSettings)envMgr;
                if (geoProcessorSettings.OverwriteOutput)
                {
                    if (gpOutputFCVal != null && gpUtils.Exists(gpOutputFCVal))
                        gpUtils.Delete(gpOutputFCVal);
                }
                else if (gpOutputFCVal != null && gpUtils.Exists(gpOutputFCVal))
                {
                    throw new System.ArgumentException(CAResourceManager.Instance.GetResource("CrimeAnalyst2", "OutAlreadyExists") + gpOutputFCVal.GetAsText());
                }
            }
            finally
            {
                geoProcessorSettings = null;
            }
        }

        /// <summary>
        /// Builds a dBASE table data element that carries the input's catalog path and fields under
        /// a .dbf name. The last four characters, compared without regard to case, decide the name.
        /// A .dbf ending keeps the copied path, a .shp ending is swapped for .dbf, and anything
        /// else gets .dbf appended. Example: out.shp and out both give out.dbf. The input must be a
        /// table data element whose text is at least four characters long, because Substring starts
        /// at Length - 4.
        /// </summary>
        internal static IGPValue ChangeOutputTypeToDEDbaseTable(IGPValue gpOutputTableValue)
        {
            IGPValue gpValueDBF = new DEDbaseTableClass();
            // The fields are read from the input here and assigned to the new element at the end,
            // so the output keeps the input's field definitions.
            IFields frequencyOutputFields = ((IDETable)gpOutputTableValue).Fields;
            ((IDataElement)gpValueDBF).CatalogPath = ((IDataElement)gpOutputTableValue).CatalogPath;
            if (gpOutputTableValue.GetAsText().Substring(gpOutputTableValue.GetAsText().Length - 4).ToLower() != ".dbf")
            {
                if (gpOutputTableValue.GetAsText().Substring(gpOutputTableValue.GetAsText().Length - 4).ToLower() == ".shp")
                    gpValueDBF.SetAsText(gpOutputTableValue.GetAsText().Substring(0, gpOutputTableValue.GetAsText().Length - 4) + ".dbf");
                else
                    gpValueDBF.SetAsText(gpOutputTableValue.GetAsText() + ".dbf");
            }
            ((IDETable)gpValueDBF).Fields = frequencyOutputFields;
            return gpValueDBF;
        }

        /// <summary>
        /// Builds a text-file data element from the output's catalog path and appends .txt unless
        /// the text already ends in .txt, ignoring case. No other extension is swapped, so out.dbf
        /// becomes out.dbf.txt. Text shorter than four characters makes Substring throw.
        /// </summary>
        internal static IGPValue ChangeOutputTypeToTextFile(IGPValue gpOutputValue)
        {
            IGPValue gpValueTXT = new DETextFileClass();
            ((IDataElement)gpValueTXT).CatalogPath = ((IDataElement)gpOutputValue).CatalogPath;
            if (gpOutputValue.GetAsText().Substring(gpOutputValue.GetAsText().Length - 4).ToLower() != ".txt")
            {
                gpValueTXT.SetAsText(gpOutputValue.GetAsText() + ".txt");
            }
            return gpValueTXT;
        }

        /// <summary>
        /// Mirrors ChangeOutputTypeToDEDbaseTable for shapefiles: it builds a feature-class data
        /// element with the input's path and fields. A .shp ending is kept, a .dbf ending is
        /// swapped for .shp, and anything else gets .shp appended. Example: freq.dbf gives freq.shp
        /// and freq gives freq.shp.
        /// </summary>
        internal static IGPValue ChangeOutputTypeToShapefile(IGPValue gpOutputTableValue)
        {
            IGPValue gpValueSHP = new DEFeatureClassClass();
            ((IDataElement)gpValueSHP).CatalogPath = ((IDataElement)gpOutputTableValue).CatalogPath;
            IFields frequencyOutputFields = ((IDETable)gpOutputTableValue).Fields;
            if (gpOutputTableValue.GetAsText().Substring(gpOutputTableValue.GetAsText().Length - 4).ToLower() != ".shp")
            {
                if (gpOutputTableValue.GetAsText().Substring(gpOutputTableValue.GetAsText().Length - 4).ToLower() == ".dbf")
                    gpValueSHP.SetAsText(gpOutputTableValue.GetAsText().Substring(0, gpOutputTableValue.GetAsText().Length - 4) + ".shp");
                else
                    gpValueSHP.SetAsText(gpOutputTableValue.GetAsText() + ".shp");
            }
            ((IDETable)gpValueSHP).Fields = frequencyOutputFields;
            return gpValueSHP;
        }



        #endregion
    }
}
