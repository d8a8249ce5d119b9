using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;

namespace ZALLETIA.CrimeAnalyst.Core
{
	/// <summary>
	/// Class for data related utilities. e.g. creating features and feature classes
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CADataUtility
	{
		private static CAResourceManager _resourceMgr = CAResourceManager.Instance; 

		/// <summary>Default constructor</summary>
		public CADataUtility(){}

        //Version Support
        public static bool CanEditWOEditSession(ITable table)
        {
            bool registeredVersion;
            if (table is IVersionedObject)
            {
                IVersionedObject versionedObject = (IVersionedObject)table;
                registeredVersion = versionedObject.IsRegisteredAsVersioned;
            }
            else
            {
                registeredVersion = false;
            }
            IObjectClassInfo2 objectClassInfo2 = (IObjectClassInfo2)table;
            bool canBypassEditSession = objectClassInfo2.CanBypassEditSession();
            if (canBypassEditSession && registeredVersion == false)
                return true;
            return false;
        }

		/// <summary>Checks the field type to determine if it is a Basic Field. Basic field types are: 
        ///     Float, Integer, Double, Long, Short, Text, Date, [and optionally] OID</summary>
		/// <param name="fieldType">FieldType</param>
		/// <param name="includeOID">True or False</param>
        /// <param name="includeDate">True or False</param>
        /// <returns>True or False</returns>
        public static bool IsBasicFieldType(ESRI.ArcGIS.Geodatabase.esriFieldType fieldType, bool includeOID, bool includeDate)
		{
            if (fieldType == esriFieldType.esriFieldTypeDouble ||
                 fieldType == esriFieldType.esriFieldTypeInteger ||
                 fieldType == esriFieldType.esriFieldTypeSingle ||
                 fieldType == esriFieldType.esriFieldTypeSmallInteger ||
                 fieldType == esriFieldType.esriFieldTypeString)
            {
                return true;
            }
            if (includeOID && fieldType == esriFieldType.esriFieldTypeOID)
            {
                return true;
            }
            if (includeDate && fieldType == esriFieldType.esriFieldTypeDate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if a specified field is a numeric type
        /// </summary>
        /// <param name="fieldType"></param>
        /// <param name="includeOID"></param>
        /// <returns></returns>
        public static bool IsNumericFieldType(ESRI.ArcGIS.Geodatabase.esriFieldType fieldType, bool includeOID)
        {
            if (fieldType == esriFieldType.esriFieldTypeDouble ||
                 fieldType == esriFieldType.esriFieldTypeInteger ||
                 fieldType == esriFieldType.esriFieldTypeSingle ||
                 fieldType == esriFieldType.esriFieldTypeSmallInteger)
            {
                return true;
            }
            if (includeOID && fieldType == esriFieldType.esriFieldTypeOID)
            {
                return true;
            }
            return false;
        }

        public static ArrayList GetUniqueValues(long sampleSize, ICursor cursor, int fieldIndex, CAProgressDialog progDlg)
        {
            IRow row = null;
            ArrayList retVal = new ArrayList();

            try
            {
                row = cursor.NextRow();
                int i = 0;
                string valAsString = "";
                string lastVal = "";
                while (row != null)
                {
                    if (row.get_Value(fieldIndex) != DBNull.Value)
                    {
                        valAsString = row.get_Value(fieldIndex).ToString();

                        // Empty and single-space strings are folded into the same "<Null>" entry
                        // as DBNull, so they show as one value.
                        if (valAsString == "" || valAsString == " ")
                            valAsString = "<Null>"; //need to add for list to work
                    }
                    else
                        valAsString = "<Null>"; //need to add for list to work

                    // The list is kept sorted, so BinarySearch finds a duplicate or a negative
                    // complement of where the value belongs; each distinct value is stored once.
                    int index = retVal.BinarySearch(valAsString); //returns index of element or inverse of insertion point index if not found

                    if (index < 0)
                    { //put into its place in the sorted list
                        // For example, -3 becomes 2, the insertion point that keeps the list in
                        // order.
                        index = ~index; //inverse value
                        retVal.Insert(index, valAsString);
                        lastVal = valAsString.ToString();
                    }

                    //update progress bar if required
                    if (sampleSize == 0 && progDlg != null)
                    {
                        // When CheckCancel returns false the loop stops early and the partial list
                        // gathered so far is returned.
                        if (!progDlg.CheckCancel())
                            break;
                        progDlg.UpdateProgressBarMessage(((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "LastValue")) + ": " + lastVal, false);
                    }

                    //get next row
                    row = cursor.NextRow();

                    i++;
                    // i is counted after each row, so a sample size of 5 stops after 6 rows have
                    // been read; zero means read every row.
                    if (sampleSize > 0 && i > sampleSize)
                        break;
                }
                //remove progressbar if necessary
                if (sampleSize == 0 && progDlg != null)
                    progDlg.UpdateProgressBarMessage("", true);

                return retVal;
            }
            finally
            {
                row = null;
            }
        }

        public static ArrayList GetUniqueValues(long sampleSize, bool showCancel, ref ITable table, int fieldIndex, ref Form form)
        {
            ICursor cursor = null;
            CAProgressDialog progDlg = null;

            ArrayList retVal = new ArrayList();

            try
            {
                // A progress dialog is made only for a full scan with cancel enabled; its range is
                // the table's total row count.
                if (sampleSize == 0 && showCancel)
                {
                    //create and start progress bar
                    progDlg = new CAProgressDialog((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"), 1, form);
                    // RowCount(null) counts every row, matching the unfiltered search below.
                    progDlg.ProgressorMaxRange = table.RowCount(null);
                }

                //from layer, get search cursor
                cursor = table.Search(null, true);

                //retrieve unique values, populate combobox
                retVal = CADataUtility.GetUniqueValues(sampleSize, cursor, fieldIndex, progDlg);

                return retVal;
            }
            finally
            {
                cursor = null;
                progDlg = null;
            }
        }

        public static ArrayList GetUniqueValues(long sampleSize, bool showCancel, ref ISelectionSet selSet, int fieldIndex, ref Form form)
        {
            ICursor cursor = null;
            CAProgressDialog progDlg = null;

            ArrayList retVal = new ArrayList();

            try
            {
                if (sampleSize == 0 && showCancel)
                {
                    //create and start progress bar
                    progDlg = new CAProgressDialog((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"), 1, form);
                    // The range is the selection count, matching the unfiltered search on the set.
                    progDlg.ProgressorMaxRange = selSet.Count;
                }

                //from layer, get search cursor
                selSet.Search(null, true, out cursor);

                //retrieve unique values, populate combobox
                retVal = CADataUtility.GetUniqueValues(sampleSize, cursor, fieldIndex, progDlg);

                return retVal;
            }
            finally
            {
                cursor = null;
                progDlg = null;
            }
        }

        public static IFeatureClass CreateNewFeatureClass(IFeatureWorkspace featureWS, IFields fields, string name, ESRI.ArcGIS.Geodatabase.esriFeatureType featureType, string configKeyword, IDataset ds)
        {
            IFeatureClass featureClass;
            IWorkspace workspace;
            IFeatureDataset featureDataset;

            try
            {
                // Any existing dataset with this name is deleted first, so creation does not fail
                // on a name clash.
                workspace = (IWorkspace)featureWS ;

                // is the name already used (maybe by a very old file)?
                if (CAUtility.CheckFCExists(workspace, name))
                   CAUtility.DeleteFC(ref workspace, name, ref ds);

                //create the new FC - in a feature dataset if required
                if (ds == null)
                    featureClass = featureWS.CreateFeatureClass(name, fields, null, null, featureType, "Shape", configKeyword);
                else
                {
                    // With a dataset given, the class is created inside it and takes its spatial
                    // reference from there.
                    featureDataset = (IFeatureDataset)ds;
                    featureClass = featureDataset.CreateFeatureClass(name, fields, null, null, featureType, "Shape", configKeyword);
                }
                return featureClass;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Known COM error codes are mapped to localized messages; any other code gets the
                // generic CreateFC message, and the original exception is not kept as inner.
                switch (ex.ErrorCode)
                {
                    case -2147220960:
                        throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "NoLicence"));

                    case -2147220653:
                        throw (new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "FCExists")));

                    case -2147220723:
                    case -2147216885:	// FDO_E_RDBMS_CREATE_TABLE -- oracle version where owner does not exist
                        throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "HighPrecDS_LowPrecDB"));

                    case -2147220724:
                        throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "LowPrecDS_HighPrecDB"));

                    default:
                        throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "CreateFC"));
                }
            }
            finally
            {
                featureClass = null;
                featureDataset = null;
                workspace = null;
            }
        }

        public static ITable CreateNewTable(IFeatureWorkspace featureWS, IFields fields, string name, string configKeyword)
        {
            ITable table;
            IWorkspace workspace;

            try
            {
                workspace = (IWorkspace)featureWS ;

                // is the name already used (maybe by a very old file)?
                if (CAUtility.CheckFCExists(workspace, name))
                   CAUtility.DeleteTable(ref workspace, name);

                //create the new table
                table = featureWS.CreateTable(name, fields, null, null, configKeyword);
                return table;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Same error mapping as CreateNewFeatureClass, including the CreateFC message for
                // the default case.
                switch (ex.ErrorCode)
                {
                    case -2147220960:
                        throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "NoLicence"));

                    case -2147220653:
						throw (new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "FCExists")));

					case -2147220723:
                    case -2147216885:	// FDO_E_RDBMS_CREATE_TABLE -- oracle version where owner does not exist
						throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "HighPrecDS_LowPrecDB"));

                    case -2147220724:
						throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "LowPrecDS_HighPrecDB"));

					default:
						throw new CACoreException((string)_resourceMgr.GetResource("CrimeAnalyst", "CreateFC"));
                }
            }
            finally
            {
                table = null;
                workspace = null;
            }
        }

		public static void CreateFieldsForCopy(ref IFieldsEdit fieldsEdit, ITable table, CAUtility.CADataTypes dbType, out List<FieldMapping> fieldMappings)
        {
            IField field;
            IFields fields = fieldsEdit;
            fieldMappings = new List<FieldMapping>();

			// Geometry, raster and OID fields are skipped because callers add their own Shape and
			// OBJECTID fields.
			for(int i = 0; i <= table.Fields.FieldCount-1; i++)
			{
				field = table.Fields.get_Field(i);

				//we won't be re-creating geo fields
				if (field.Type != esriFieldType.esriFieldTypeGeometry &&
					field.Type != esriFieldType.esriFieldTypeRaster &&
					field.Type != esriFieldType.esriFieldTypeOID)
				{

					//the name...
					string fieldName = CAUtility.RemoveFieldNamePrefix(field.Name, false);

                    //rip out the OID & FID
                    if (!fieldName.StartsWith("OBJECTID") && !fieldName.StartsWith("FID") && !fieldName.StartsWith("OID"))
                    {
                        //increment to unique field name
                        fieldName = CAUtility.IncrementField(fieldName, ref fields, dbType);

                        //create the field
                        IClone fClone = (IClone)field;
                        // The source field is cloned so renaming it does not alter the source
                        // table's schema.
                        IClone fieldClone = fClone.Clone();
                        IFieldEdit fieldEdit = (IFieldEdit)fieldClone;

                        // Each mapping pairs the new, possibly incremented, name with the original
                        // name so values can be copied across later.
                        fieldMappings.Add(new FieldMapping(fieldName, true, field.Name));

                        fieldEdit.Name = fieldName;

                        //finally add the field
                        fieldsEdit.AddField((IField)fieldClone);
					}
				}
			}
		}

        /// <summary>
        /// Creates a unique name for a field from a base name and an existing field set.
        /// The name will be abbreviated to 6 chars or less if required.
        /// </summary>
        /// <param name="prefix">The current mark up string to base formatting on</param>
        /// <param name="baseName">The base name of the field to be created</param>
        /// <param name="fields">A field collection that the new field will be added to</param>
        /// <param name="dbType">The Database type, will be used to check db length</param>
        /// <returns>A unqiue, formatted, string that can be applied to the new field</returns>
        public static string CreateAbbreviatedFieldName(string prefix, string baseName, IFields fields, CAUtility.CADataTypes dbType)
        {
            //abbreviate if on shp and long name, including numeric 
            string ret = baseName;
            // A blank name or one starting with a digit gets the first two prefix characters in
            // front; prefix must be at least two characters long.
            if (string.IsNullOrEmpty(baseName.Trim()) || Char.IsDigit(baseName[0]))
                ret = prefix.Substring(0, 2) + ret;
            ret = CAUtility.ReplacePunctuation(ret);
            // This reads ret[0], so a name that is empty after punctuation is replaced would throw
            // here.
            if (ret[0].ToString() == "_")
                ret = prefix.Substring(0, 2) + ret;
            // Names are cut to six characters before incrementing, e.g. "Burglary" becomes
            // "Burgla".
            if (ret.Length > 6)
                ret = ret.Substring(0, 6);
            //increment it
            ret = CAUtility.IncrementField(ret, ref fields, dbType);

            return ret;
        }

        public static IFeatureClass ExportFCSelectionSet(ISelectionSet selectionSet, string outWorkSpacePath, CAUtility.CADataTypes dBType, string outName, string configKeyword)
        {
            IFeatureClass outFeatureClass = null;
            IFields newFields = null;
            IFieldsEdit newFieldsEdit = null;

            IFeatureWorkspace outFeatureWorkspace = null;
            IDataset dataset = null;
            IField inFeatClassShpField = null;
            IFeatureClass featureClass;
            IField addField = new FieldClass();
            IFieldEdit addFieldEdit = (ESRI.ArcGIS.Geodatabase.IFieldEdit)addField;
            ICursor cursor;
            IFeatureCursor insertCursor = null;
            IRow row;
            IFeature feat;
            IFeatureBuffer newFeat = null;

            try
            {
                featureClass = (IFeatureClass)selectionSet.Target;

                // open the workspace, and setup the field collection for it
                outFeatureWorkspace = (IFeatureWorkspace)CAUtility.OpenWorkspace(outWorkSpacePath, dBType, out dataset);
                newFields = new Fields();
                newFieldsEdit = (IFieldsEdit)newFields;

                //add shape field
                inFeatClassShpField = featureClass.Fields.get_Field(featureClass.FindField(featureClass.ShapeFieldName));
                // The Shape field copies the source geometry definition, so the output keeps the
                // source geometry type and spatial reference.
                addFieldEdit.Name = "Shape";
                addFieldEdit.Type = esriFieldType.esriFieldTypeGeometry;
                addFieldEdit.GeometryDef_2 = inFeatClassShpField.GeometryDef;
                newFieldsEdit.AddField(addField);
                //add objectid
                addField = new FieldClass();
                addFieldEdit = (ESRI.ArcGIS.Geodatabase.IFieldEdit)addField;
                addFieldEdit.Type = esriFieldType.esriFieldTypeOID;
				addFieldEdit.Name = "OBJECTID";
                newFieldsEdit.AddField(addField);

                //add the remaining persitent fields
                List<FieldMapping> fieldMappings;
                // Copied fields come after Shape and OBJECTID, so their new names are incremented
                // against those two.
                CreateFieldsForCopy(ref newFieldsEdit, (ITable)featureClass, dBType, out fieldMappings);

                //It does not really matter since we are setting, but may be more appropraite to use 
                //      the DB OID in the context of the copy/parent table
                outFeatureClass = CreateNewFeatureClass(outFeatureWorkspace, newFields, outName,
							ESRI.ArcGIS.Geodatabase.esriFeatureType.esriFTSimple, configKeyword, dataset);

                //search the set
                selectionSet.Search(null, true, out cursor);

                // proces rows of the set and add to the new table
                insertCursor = outFeatureClass.Insert(true);
                // The first row is read before mapping because its Fields give the source indexes;
                // with an empty selection this row is null.
                row = cursor.NextRow();
                List<FieldMapping> fieldMaps = new List<FieldMapping>();
                foreach (FieldMapping fm in fieldMappings)
                {
                    // A target name can differ after the workspace adjusts it, so the alias is
                    // tried when the plain name is not found.
                    int i = outFeatureClass.Fields.FindField(fm.toField);
                    if (i == -1)
                        i = CAUtility.FindFieldByAlias(outFeatureClass.Fields, fm.toField);
                    // Only editable target fields are mapped; indexes are stored as strings in a
                    // FieldMapping and parsed again per row.
                    if (row != null && outFeatureClass.Fields.get_Field(i).Editable)
                    {
                        int fromIndex = row.Fields.FindField(fm.fromField);
                        fieldMaps.Add(new FieldMapping(i.ToString(), true, fromIndex.ToString()));
                    }
                }
                while (row != null)
                {
                    feat = (IFeature) row;
                    newFeat = outFeatureClass.CreateFeatureBuffer();
                    // ShapeCopy gives the new feature its own geometry rather than sharing the
                    // source feature's.
                    newFeat.Shape = feat.ShapeCopy;
                    
                   //copy the data fields
                    foreach (FieldMapping fm in fieldMaps)
                    {
                        int i = Int32.Parse(fm.fromField);
                        // Null source values are skipped, leaving the buffer's default in that
                        // field.
                        if (feat.get_Value(i) != DBNull.Value)
                            newFeat.set_Value(Int32.Parse(fm.toField), feat.get_Value(i));
                    }

                    //now write/cache the feature
                    insertCursor.InsertFeature(newFeat);

                    //get next row
                    row = cursor.NextRow();
                }
                // Inserts are buffered by the insert cursor, so Flush writes any remaining
                // features before the class is returned.
                insertCursor.Flush();
                return outFeatureClass;
            }
            finally
            {
                //clean up
                CAUtility.ReleaseComObjects(new object[] { insertCursor });
                outFeatureClass = null;
                newFields = null;
                newFieldsEdit = null;
                outFeatureWorkspace = null;
                dataset = null;
                inFeatClassShpField = null;
                featureClass = null;
                addField = null;
                addFieldEdit = null;
                cursor = null;
                insertCursor = null;
                row = null;
                feat = null;
                newFeat = null;
            }
        }

        public static ITable ExportTableSelectionSet(ISelectionSet selectionSet, string outWorkSpacePath, CAUtility.CADataTypes dBType, string outName, string configKeyword)
        {
            ITable outTable = null;
            IFields newFields = null;
            IFieldsEdit newFieldsEdit = null;

            IFeatureWorkspace outFeatureWorkspace = null;
            IDataset dataset = null;
            ITable table;
            IField addField = null;
            IFieldEdit addFieldEdit = null;
            ICursor cursor;
            ICursor insertCursor = null;
            IRow row;
            IRowBuffer newRow = null;

            try
            {
                table = selectionSet.Target;

                // open the workspace, and setup the field collection for it
                outFeatureWorkspace = (IFeatureWorkspace)CAUtility.OpenWorkspace(outWorkSpacePath, dBType, out dataset);
                newFields = new FieldsClass();
                newFieldsEdit = (IFieldsEdit)newFields;
                //not adding the shape, which we don't have for a table
                 //add objectid
                addField = new FieldClass();
                addFieldEdit = (ESRI.ArcGIS.Geodatabase.IFieldEdit)addField;
                addFieldEdit.Type = esriFieldType.esriFieldTypeOID;
				addFieldEdit.Name = "OBJECTID";
                newFieldsEdit.AddField(addField);

                //add the remaining persitent fields
                List<FieldMapping> fieldMappings;
                CreateFieldsForCopy(ref newFieldsEdit, table, dBType, out fieldMappings);

                //create the new table
                //It does not really matter since we are setting, but may be more appropraite to use 
                //      the DB OID in the context of the copy/parent table
                outTable = CreateNewTable(outFeatureWorkspace, newFields, outName, configKeyword);

                //search the set
                selectionSet.Search(null, true, out cursor);

                // proces rows of the set and add to the new table
                insertCursor = outTable.Insert(true);
                row = cursor.NextRow();
                List<FieldMapping> fieldMaps = new List<FieldMapping>();
                foreach (FieldMapping fm in fieldMappings)
                {
                    int i = outTable.Fields.FindField(fm.toField);
                    if (i == -1)
                        i = CAUtility.FindFieldByAlias(outTable.Fields, fm.toField);
                    // Mapping is built from the first row, as in the feature-class export.
                    if (row != null && outTable.Fields.get_Field(i).Editable)
                    {
                        int fromIndex = row.Fields.FindField(fm.fromField);
                        fieldMaps.Add(new FieldMapping(i.ToString(), true, fromIndex.ToString()));
                    }
                }
                while (row != null)
                {
                    newRow = outTable.CreateRowBuffer();

                    //copy the data fields
					foreach (FieldMapping fm in fieldMaps)
					{
						int i = Int32.Parse(fm.fromField);
						if (row.get_Value(i) != DBNull.Value)
							newRow.set_Value(Int32.Parse(fm.toField), row.get_Value(i));
					}

                    //now write/cache the row
                    insertCursor.InsertRow(newRow);

                    //get next row
                    row = cursor.NextRow();
                }
                // Flush writes buffered rows before the table is returned.
                insertCursor.Flush();
                return outTable;
            }
            finally
            {
                //clean up
                CAUtility.ReleaseComObject(insertCursor);
                outTable = null;
                newFields = null;
                newFieldsEdit = null;
                outFeatureWorkspace = null;
                dataset = null;
                table = null;
                addField = null;
                addFieldEdit = null;
                cursor = null;
                insertCursor = null;
                row = null;
                newRow = null;
            }
        }

        //Check if one of the files in the source workspace is an outdated version referencing either OSGB or OSNI
        public static bool CheckForOldBNGReference(IFeatureClass featureClass)
        {
            IGeoDataset geoDataset = (IGeoDataset)featureClass;
            ISpatialReference spatialReference = geoDataset.SpatialReference;
            // Only a British National Grid reference with factory code 0 returns false; every
            // other reference returns true.
            if (spatialReference.Name == "British_National_Grid" && spatialReference.FactoryCode == 0)
                return false;
            return true;
        }

        //Returns the value at a digit position from a '~' separated renderer values string
        public static int GetValueFromRendererValues(string DataSetRendererValues,int DigitPosition) 
        {
            int retValue = 0;
            int ValuesIndex = 0;
            string[] stringSeparators = new string[] { "~" };
            string[] values = DataSetRendererValues.Split(stringSeparators,StringSplitOptions.None );
            // Values are indexed from position 2 downward: position 0 reads index 2, position 1
            // reads index 1 and position 2 reads index 0.
            ValuesIndex = DigitPosition * -1 + 2;
            retValue = Convert.ToInt32 (values[ValuesIndex]);
            return retValue;
        }
	}
}
