/*
 * Counts how often the same combination of attribute values, or the same point location, occurs in
 * a layer, table or feature class. It writes the repeated combinations with their counts to a new
 * report table or point feature class, and can select the matching source features on the map. A
 * caller first builds the output with CreateOutputTable or CreateOutputClass, which set _outTable
 * or _outFeatureClass, then runs FieldSummarise or SpatialDissolve, which insert into them. Both
 * routines key a Hashtable on pipe-joined text, sort its counts in descending order with
 * myReverserClass, and throw when there are no rows or no count above one. The layer overload of
 * FieldSummarise also turns the written keys into SQL where clauses, which SelectRecords unions
 * and applies to a feature selection, while CreateRenderer separately builds graduated point
 * symbols from a count field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Tools.RepeatVictimisation
{
    /// <summary>
    /// Class to deal with repeat significance testing.
    /// </summary>
    public class CARepeatVictimisationCreator
    {
        /// <summary>
        /// Resource group from which every message and label in this class is read through
        /// _resourceManager.
        /// </summary>
        private const string c_resources = "Repeat";
        /// <summary>
        /// Name of the integer count column in both the report table and the point feature class.
        /// SpatialDissolve finds it by this name, while FieldSummarise writes it by position 1.
        /// </summary>
        private const string c_countField = "Tot_Count";
        private CAApplicationSettings _appSettings;
        /// <summary>
        /// Input source. Depending on the method it is cast to IDisplayTable, IFeatureLayer,
        /// IGeoFeatureLayer, ITable or IFeatureClass, so it must support whichever interface the
        /// called method uses.
        /// </summary>
        private object _inLayer;
        /// <summary>
        /// Passed on when the feature class is created. CreateOutputTable replaces it with
        /// CAUtility.GetSDEKeyword(), so a feature class created after the table gets that keyword
        /// instead.
        /// </summary>
        private string _configKeyword;
        private string _createMessage;
        private string _workSpacePathFC;
        private string _outNameFC;
        private CAUtility.CADataTypes _DBTypeFC;
        /// <summary>
        /// Set by CreateOutputFeatureClass and filled by SpatialDissolve. It stays null until
        /// CreateOutputClass has run with an output name.
        /// </summary>
        private IFeatureClass _outFeatureClass;
        private string _workSpacePathTab;
        private string _outNameTab;
        private CAUtility.CADataTypes _DBTypeTab;
        /// <summary>
        /// Set by CreateOutputTable and filled by both FieldSummarise overloads, so it must be
        /// created before either of them runs.
        /// </summary>
        private ITable _outTable;

        /// <summary>
        /// A property representing the output feature class
        /// </summary>
        public IFeatureClass OutFeatureClass
        {
            get { return _outFeatureClass; }
        }
        /// <summary>
        /// A property representing the DBType for the feature class
        /// </summary>
        public CAUtility.CADataTypes DBTypeFC
        {
            get { return _DBTypeFC; }
        }
        /// <summary>
        /// A property representing the output table
        /// </summary>
        public ITable OutTable
        {
            get { return _outTable; }
        }

        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        
        /// <summary>
        /// Initialises a new instance of the <see cref="CARepeatVictimisationCreator"/> class.
        /// </summary>
        /// <param name="workSpacePath">The work space path.</param>
        /// <param name="outName">Output name for single field test output.</param>
        /// <param name="DBType">The DB type for single field test output.</param>
        /// <param name="configKeyword">String configKeyword</param>
        /// <param name="layer">The layer.</param>
        /// <param name="appSettings">The global application settings.</param>
        /// <param name="outFC">Bool, true if the output is feature class.</param>
        public CARepeatVictimisationCreator(string workSpacePath, string outName, CAUtility.CADataTypes DBType, string configKeyword, object layer, CAApplicationSettings appSettings, bool outFC)
        {
            _createMessage = (string)_resourceManager.GetResource(c_resources, "Prog_Processing");
            _configKeyword = configKeyword;
            _inLayer = layer;
            _appSettings = appSettings;
            // outFC decides which set of workspace, name and type fields is filled, and the other
            // set stays null. With outFC false, _outNameFC is null and CreateOutputClass creates
            // nothing.
            if (outFC)
            {
                _workSpacePathFC = workSpacePath;
                _outNameFC = outName;
                _DBTypeFC = DBType;
            }
            else
            {
                _workSpacePathTab = workSpacePath;
                _outNameTab = outName;
                _DBTypeTab = DBType;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CARepeatVictimisationCreator"/> class.
        /// </summary>
        /// <param name="workSpacePathTab">The work space path tab.</param>
        /// <param name="outNameTab">The out name tab.</param>
        /// <param name="DBTypeTab">The DB type tab.</param>
        /// <param name="configKeyword">The configuration keyword.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="outNameFC">The out name FC.</param>
        /// <param name="DBTypeFC">The DB type FC.</param>
        /// <param name="appSettings">The global application settings.</param>
        public CARepeatVictimisationCreator(string workSpacePathTab, string outNameTab, CAUtility.CADataTypes DBTypeTab, string configKeyword, object layer, string outNameFC, CAUtility.CADataTypes DBTypeFC, CAApplicationSettings appSettings)
        {
            // Sets up both outputs. The feature class gets no workspace path here, so
            // CreateOutputFeatureClass later places it in the application's default directory.
            _createMessage = (string)_resourceManager.GetResource(c_resources, "Prog_Processing");
            _workSpacePathTab = workSpacePathTab;
            _outNameTab = outNameTab;
            _DBTypeTab = DBTypeTab;
            _configKeyword = configKeyword;
            _inLayer = layer;
            _outNameFC = outNameFC;
            _DBTypeFC = DBTypeFC;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Releases to com objects on GC.
        /// </summary>
        ~CARepeatVictimisationCreator()
        {
            // Runs when the collector finalizes this object, passing both outputs, either of which
            // may still be null, to CAUtility.ReleaseComObject.
            CAUtility.ReleaseComObject(_outTable);
            CAUtility.ReleaseComObject(_outFeatureClass);
        }
		
        /// <summary>
        /// Sorts the input datasource by selected field(s). Produces a report to a table and also selects the matched records on the map (if FC produced)
        /// </summary>
        /// <param name="fieldIndexes">The field indexes of the field(s) to summarise by</param>
        /// <param name="excludeNulls">Flag indicating whether to omit nulls from the analysis</param>
        /// <param name="reportType">ReportType representing the type of report produced</param>
        /// <param name="numRecords">Integer indicating number of records to select/print (0 if not applicable to reportType)</param>
        /// <param name="featSel">IFeatureSelection being the layer to select matches in.</param>
        /// <param name="useSelection">Flag indicating whether to work on the current selection only.</param>
        /// <returns>True if function is successful.</returns>
        public bool FieldSummarise(ArrayList fieldIndexes, ArrayList excludeNulls, ReportType reportType, int numRecords, ref IFeatureSelection featSel, bool useSelection) 
        {
            // Create a hashtable to hold the strings
            // This allows Fast lookups and not comparing the same values (contrary to collections and arrays which rely on comparing the same values again and again)
            Hashtable table = new Hashtable(new myCaseInsensitiveComparer());
            ICursor cursor=null;
            IRow row;
            ITable inputTable;
            ICursor outTable = null;
            ESRI.ArcGIS.Geodatabase.IRowBuffer rowBuffer;
            IFields pTabFields;
            ITable inTable;
            IDisplayTable dispTable;
            ISelectionSet dispSelSet;
            // Number of sorted keys to write. It starts at zero because the percent branch adds to
            // it.
            long numRows = 0;
            string[] keyArray;
            IField field;
            ArrayList qStringCol = new ArrayList(1);
            bool addUnknown = false;
            string tmpVal;
            IFeatureSelection tmpFeatSel;
            IQueryFilter pQF;
            bool exclude;
            bool funcComplete = false;
            int i;
            string[] r;
            int[] counts;
            IComparer myComparer;
            int j;
            long k;
            int y;
            long n;
            int j2;
            try
            {
                // Keys are grouped by the table's case-insensitive comparer, so 'High St' and
                // 'HIGH ST' count as one combination, kept under the spelling met first.
                dispTable = (IDisplayTable)_inLayer;
                inTable = dispTable.DisplayTable;
                dispSelSet = dispTable.DisplaySelectionSet;
                pTabFields = inTable.Fields;

                // With useSelection, only the layer's current selection is read. Otherwise every
                // displayed row is read, and featSel is first set to every feature, since a
                // QueryFilter without a where clause matches all rows.
                if (useSelection)
                    dispSelSet.Search(null, true, out cursor);
                else
                {
                    cursor = dispTable.SearchDisplayTable(null, true);
                    pQF = new QueryFilter();
                    featSel.SelectFeatures(pQF, esriSelectionResultEnum.esriSelectionResultNew, false);
                }
                // Builds one key per row by joining the chosen fields' values with '|'. A null or
                // blank value either drops the whole row, when its excludeNulls entry is true, or
                // adds the marker null. excludeNulls needs one entry per field. Example: Surname
                // Smith and an empty Ward with excludeNulls false gives Smith|null|; with true the
                // row is not counted.
                for (row = cursor.NextRow(); row != null; row = cursor.NextRow())
                {
                    exclude = false;
                    tmpVal = "";
                    for (i = 0; i <= fieldIndexes.Count - 1; i++)
                    {
                        if (row.get_Value((int)fieldIndexes[i]) != System.DBNull.Value && row.get_Value((int)fieldIndexes[i]).ToString().Trim() != "")
                        {
                            tmpVal += row.get_Value((int)fieldIndexes[i]) + "|";
                        }
                        else if ((bool)excludeNulls[i])
                        {
                            exclude = true;
                        }
                        else
                        {
                            tmpVal += "null|";
                        }
                    }
                    if (!exclude)
                    {
                        // TrimEnd removes every trailing '|', so Smith|null| becomes Smith|null
                        // before it is counted.
                        tmpVal = tmpVal.TrimEnd(new char[] { '|' });
                        if (!table.ContainsKey(tmpVal))
                        {
                            table.Add(tmpVal, 1);
                        }
                        else
                        {
                            table[tmpVal] = (int)table[tmpVal] + 1;
                        }
                    }
                }

                // Hashtable.Keys and Hashtable.Values enumerate in the same order, so index i of
                // keyArray and index i of counts belong to the same combination going into the
                // paired sort.
                keyArray = new string[table.Count];
                table.Keys.CopyTo(keyArray, 0);
                counts = new int[table.Count];
                table.Values.CopyTo(counts, 0);

                myComparer = new myReverserClass();
                // Sorts counts in descending order and moves the keyArray entries along with them.
                // Entries with equal counts come out in no guaranteed order. Afterwards counts[0]
                // is the largest count, so a value of one or less means nothing repeats.
                Array.Sort(counts, keyArray, myComparer);
                if (counts.Length == 0)
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoRecords"));
                else if (counts[0] <= 1)
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoRepeats"));

                // Buffered insert cursor and one reusable row buffer on the report table. Every
                // written key reuses this buffer with its cells overwritten.
                outTable = _outTable.Insert(true);
                rowBuffer = _outTable.CreateRowBuffer();
                // Top N records: numRows is numRecords capped at the number of distinct keys.
                // Example: 10 requested from 6 keys gives 6.
                if (reportType == ReportType.SelectTopNRecords)
                {
                    if (numRecords < table.Count)
                        numRows = numRecords;
                    else
                        numRows = table.Count;
                }
                //end if

                // Test if the user wants top % to report on AND there are others of that level
                if (reportType == ReportType.SelectTopNPercent)
                {
                    // Find how many records will fall into the top %

                    for (j = 0; j < table.Count; j++)
                    {
                        // Top percent: counts the keys that occur at least twice, stopping at the
                        // first count below 2 because the array is in descending order. That
                        // number is scaled by numRecords per cent with Decimal.Round, which rounds
                        // halves to even, and raised to 1 if it comes to 0. Example: 40 repeated
                        // keys at 25 gives 10; 10 at 25 gives 2.5, which rounds to 2.
                        if (counts[j] < 2)
                            break;
                        numRows += 1;
                    }

                    // round the number of records to find
                    numRows = (long)Decimal.Round(((decimal)numRows / new decimal(100)) * numRecords, 0);

                    // If the data already generated will give less than 1
                    if (numRows == 0)
                        numRows = 1;
                }
                else if (reportType == ReportType.FullReport)
                    numRows = table.Count;
                //end if

                // test if any records in table, tied at position numRecords+1
                if (reportType != ReportType.FullReport && numRows < table.Count)
                {

                    // Extends numRows while the last included count equals the next one, so a tie
                    // at the cut-off is kept whole. Example: counts 5,4,4,4,2 with numRows 2
                    // compares indexes 1 and 2, then 2 and 3, and ends with numRows 4. The break
                    // stops the scan at the end of the array.
                    for (k = numRows - 1; counts[k] == counts[k + 1]; k++)
                    {
                        numRows = numRows + 1;
                        if (numRows >= table.Count)
                        {
                            break;
                        }
                    }
                }

                // qStringCol holds the where clauses whose selections SelectRecords unions. It
                // starts with one empty clause that the first key extends.
                qStringCol.Add("");

                j2 = 0;
                // tmpVal is reset only here, not for each key. In the single-field case it grows
                // into one IN list across all written keys, while the multi-field branch restarts
                // it for every key.
                tmpVal = "";
                for (n = 0; n <= numRows - 1; n++)
                {
                    // Keys seen once are never written or selected, even in a full report or a
                    // tie-extended range.
                    if (counts[n] == 1)
                        break;
                    // Splits the key back into one part per summarised field, in fieldIndexes
                    // order.
                    r = keyArray[n].Split(new char[]{'|'}); //use a commonly found character that coincides with that in keyArray[n]
                    // Output column 0 is OBJECTID and column 1 is the count, so summarised field y
                    // goes to column y + 2, the order that CreateFieldsForTable builds.
                    rowBuffer.set_Value(1, (object)counts[n]);
                    if (fieldIndexes.Count > 1)
                    {
                        // Builds one parenthesised AND group per key, such as (Street = 'High St'
                        // AND Ward = 3. The closing bracket is added when the group joins
                        // qStringCol.
                        tmpVal = "(";
                        for (y = 0; y <= fieldIndexes.Count - 1; y++)
                        {
                            field = pTabFields.get_Field((int)fieldIndexes[y]);
                            if (r[y] == "null")
                            {
                                // A missing string value matches either a single space or NULL,
                                // and a missing value of any other type matches NULL only. The
                                // report cell gets the NoValue text naming the field and the
                                // layer.
                                if (field.Type == esriFieldType.esriFieldTypeString)
                                    tmpVal += "(" + field.Name + " = ' ' OR " + field.Name + " IS NULL)" + " AND ";
                                else
                                    tmpVal += "(" + field.Name + " IS NULL)" + " AND ";
                                rowBuffer.set_Value(y + 2, string.Format((string)_resourceManager.GetResource(c_resources, "NoValue"), field.Name, ((IFeatureLayer)_inLayer).Name));
                            }
                            else
                            {
                                if (field.Type == esriFieldType.esriFieldTypeString)
                                {
                                    // Doubles single quotes so a string value stays inside its SQL
                                    // literal. Values of other types are written unquoted, dates
                                    // and fractions in the form SqlValue gives them.
                                    tmpVal += field.Name + " = '" + r[y].Replace("'", "''") + "'" + " AND ";
                                }
                                else
                                {
                                    tmpVal += field.Name + " = " + SqlValue(field, r[y]) + " AND ";
                                }
                                rowBuffer.set_Value(y + 2, r[y]);
                            }
                        }
                        // TrimEnd removes the trailing ' AND ' as a set of characters, stripping
                        // any run of A, N, D and space at the end of the text.
                        tmpVal = tmpVal.TrimEnd(new char[] { 'A', 'N', 'D', ' ' });
                    }
                    else
                    {
                        // With one field, the values build a single IN list across keys: the first
                        // key writes Name in ('Smith' and later keys append , 'Jones'. A null key
                        // adds a space or NULL entry and sets addUnknown, so an IS NULL test is
                        // added at the end.
                        for (j = 0; j <= fieldIndexes.Count - 1; j++)
                        {
                            field = pTabFields.get_Field((int)fieldIndexes[j]);
                            if (r[j] == "null")
                            {
                                if (tmpVal == "")
                                {
                                    tmpVal += field.Name + (field.Type == esriFieldType.esriFieldTypeString ? " in ( ' '" : " in ( NULL") + " AND ";
                                }
                                else
                                {
                                    tmpVal += (field.Type == esriFieldType.esriFieldTypeString ? ", ' '" : ", NULL") + " AND ";
                                }
                                addUnknown = true;
                                rowBuffer.set_Value(j + 2, string.Format((string)_resourceManager.GetResource(c_resources, "NoValue"), field.Name, ((IFeatureLayer)_inLayer).Name));
                            }
                            else
                            {
                                if (field.Type == esriFieldType.esriFieldTypeString)
                                {
                                    if (tmpVal == "")
                                    {
                                        tmpVal += field.Name + " in ('" + r[j].Replace("'", "''") + "'" + " AND ";
                                    }
                                    else
                                    {
                                        tmpVal += ", '" + r[j].Replace("'", "''") + "'" + " AND ";
                                    }
                                }
                                else
                                {
                                    if (tmpVal == "")
                                    {
                                        tmpVal += field.Name + " in (" + SqlValue(field, r[j]) + " AND ";
                                    }
                                    else
                                    {
                                        tmpVal += ", " + SqlValue(field, r[j]) + " AND ";
                                    }
                                }
                                rowBuffer.set_Value(j + 2, r[j]);
                            }
                        }
                        tmpVal = tmpVal.TrimEnd(new char[] { 'A', 'N', 'D', ' ' });
                    }
                    if (fieldIndexes.Count > 1)
                    {
                        // Multi-field groups are joined with OR. When adding the next group would
                        // pass 5000 characters, the current clause loses its trailing OR and a new
                        // clause starts with this group.
                        if ((((string)qStringCol[j2] + " " + tmpVal + ") OR ").Length) > 5000)
                        {
                            qStringCol[j2] = ((string)qStringCol[j2]).TrimEnd(new char[] { 'O', 'R', ' ' });
                            j2 += 1;
                            qStringCol.Add(tmpVal + ") OR ");
                        }
                        else
                        {
                            qStringCol[j2] = (string)qStringCol[j2] + " " + tmpVal + ") OR ";
                        }
                    }
                    else
                    {
                        // In the single-field case the clause is overwritten with the growing IN
                        // list, so qStringCol keeps a single entry however long the list becomes.
                        qStringCol[j2] = tmpVal;
                    }
                    outTable.InsertRow(rowBuffer);
                }
                // Flush writes the buffered inserts before the selection runs.
                outTable.Flush();
                // Removes the OR left after the last multi-field group, so (A = 1) OR  becomes (A
                // = 1).
                qStringCol[j2] = ((string)qStringCol[j2]).ToString().TrimEnd(new char[] { 'O', 'R', ' ' });
                // Closes the single-field IN list. When a null key was written, it also adds OR
                // Name IS NULL, since SQL IN never matches a NULL value. Example: Name in
                // ('Smith', ' ') OR Name IS NULL.
                if (addUnknown && fieldIndexes.Count <= 1)
                {
                    qStringCol[j2] = ((string)qStringCol[j2]).ToString() + ") OR " + pTabFields.get_Field((int)fieldIndexes[0]).Name + " IS NULL";
                }
                else if (fieldIndexes.Count <= 1)
                {
                    qStringCol[j2] = ((string)qStringCol[j2]).ToString() + ")";
                }

                // Without a given selection, the layer itself serves as the IFeatureSelection.
                // useSelection is passed on, so a run on the selection keeps only the selected
                // features that match.
                if (featSel == null)
                    tmpFeatSel = (IFeatureSelection)dispTable;
                else
                    tmpFeatSel = featSel;
                bool use1 = useSelection;
                SelectRecords(ref tmpFeatSel, qStringCol, ((IGeoFeatureLayer)_inLayer).DisplayFeatureClass, use1);

                // There is no catch, so the NoRecords and NoRepeats cases and any other failure
                // reach the caller as exceptions rather than as a false result.
                funcComplete = true;
            }
            finally
            {
                table = null;
                cursor = null;
                row = null;
                inputTable = null;
                // The insert cursor is released even when a step above throws.
                CAUtility.ReleaseComObject(outTable);
                CAUtility.ReleaseComObject(inputTable);
                outTable = null;
                rowBuffer = null;
                dispSelSet = null;
            }
            return funcComplete;
        }

        /// <summary>
        /// Sorts the input datasource by selected field(s). Produces a report to a table.
        /// </summary>
        /// <param name="fieldIndexes">The field indexes of the field(s) to summarise by</param>
        /// <param name="excludeNulls">Flag indicating whether to omit nulls from the analysis</param>
        /// <param name="reportType">ReportType representing the type of report produced</param>
        /// <param name="numRecords">Integer indicating number of records to print (0 if not applicable to reportType)</param>
        /// <returns>True if function is successful.</returns>
        public bool FieldSummarise(ArrayList fieldIndexes, ArrayList excludeNulls, ReportType reportType, int numRecords)
        {
            // Create a hashtable to hold the strings
            // This allows Fast lookups and not comparing the same values (contrary to collections and arrays which rely on comparing the same values again and again)
            Hashtable table = new Hashtable(new myCaseInsensitiveComparer());
            ICursor cursor=null;
            IRow row;
            ITable inputTable;
            ICursor outTable = null;
            ESRI.ArcGIS.Geodatabase.IRowBuffer rowBuffer;
            IFields pTabFields;
            ITable inTable;
            IDisplayTable dispTable;
            long numRows = 0;
            string[] keyArray;
            IField field;
            bool exclude;
            bool funcComplete = false;
            int i;
            string[] r;
            int[] counts;
            IComparer myComparer;
            int j;
            long k;
            long n;

            try
            {
                // A feature layer is read through its display table, and any other input is cast
                // to ITable and read in full. This overload uses no selection and changes none.
                if (_inLayer is IFeatureLayer)
                {
                    dispTable = (IDisplayTable)_inLayer;
                    inTable = dispTable.DisplayTable;
                    cursor = dispTable.SearchDisplayTable(null, true);
                }
                else
                {
                    inTable = (ITable)_inLayer;
                    cursor = inTable.Search(null, true);
                }

                pTabFields = inTable.Fields;
                
                // Builds and counts keys exactly as the layer overload does, grouping combinations
                // case-insensitively and handling null or blank values by excludeNulls.
                for (row = cursor.NextRow(); row != null; row = cursor.NextRow())
                {
                    exclude = false;
                    string tmpVal = "";

                    for (i = 0; i <= fieldIndexes.Count - 1; i++)
                    {
                        if (row.get_Value((int)fieldIndexes[i]) != System.DBNull.Value && row.get_Value((int)fieldIndexes[i]).ToString().Trim() != "")
                        {
                            tmpVal += row.get_Value((int)fieldIndexes[i]) + "|";
                        }
                        else if ((bool)excludeNulls[i])
                        {
                            exclude = true;
                        }
                        else
                        {
                            tmpVal += "null|";
                        }
                    }
                    
                    if (!exclude)
                    {
                        tmpVal = tmpVal.TrimEnd(new char[] { '|' });
                        if (!table.ContainsKey(tmpVal))
                        {
                            table.Add(tmpVal, 1);
                        }
                        else
                        {
                            table[tmpVal] = (int)table[tmpVal] + 1;
                        }
                    }
                }

                keyArray = new string[table.Count];
                table.Keys.CopyTo(keyArray, 0);
                counts = new int[table.Count];
                table.Values.CopyTo(counts, 0);

                myComparer = new myReverserClass();
                // Same descending paired sort and the same two checks as the layer overload.
                Array.Sort(counts, keyArray, myComparer);
                if (counts.Length == 0)
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoRecords"));
                else if (counts[0] <= 1)
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoRepeats"));

                outTable = _outTable.Insert(true);
                rowBuffer = _outTable.CreateRowBuffer();
                // numRows follows the same top N, top percent and tie rules as the layer overload.
                if (reportType == ReportType.SelectTopNRecords)
                {
                    if (numRecords < table.Count)
                        numRows = numRecords;
                    else
                        numRows = table.Count;
                }//end if

                // Test if the user wants top % to report on AND there are others of that level
                if (reportType == ReportType.SelectTopNPercent)
                {
                    // Find how many records will fall into the top %

                    for (j = 0; j < table.Count; j++)
                    {
                        if (counts[j] < 2)
                            break;
                        numRows += 1;
                    }

                    // round the number of records to find
                    numRows = (long)Decimal.Round(((decimal)numRows / new decimal(100)) * numRecords, 0);

                    // If the data already generated will give less than 1
                    if (numRows == 0)
                        numRows = 1;
                }
                else if (reportType == ReportType.FullReport)
                    numRows = table.Count;//end if

                // test if any records in table, tied at position numRecords+1
                if (reportType != ReportType.FullReport && numRows < table.Count)
                {

                    for (k = numRows - 1; counts[k] == counts[k + 1]; k++)
                    {
                        numRows = numRows + 1;
                        if (numRows >= table.Count)
                        {
                            break;
                        }
                    }
                }

                // Writes each repeated key with its count, stopping at the first singleton. Only
                // the report table is filled here; no where clause is built.
                for (n = 0; n <= numRows - 1; n++)
                {
                    if (counts[n] == 1)
                        break;
                    r = keyArray[n].Split(new char[]{'|'}); //use a commonly found character that coincides with that in keyArray[n]
                    rowBuffer.set_Value(1, (object)counts[n]);
                    for (j = 0; j <= fieldIndexes.Count - 1; j++)
                    {
                        field = pTabFields.get_Field((int)fieldIndexes[j]);
                        if (r[j] == "null")
                        {
                            // The NoValue label names the layer or, for a non-layer input, the
                            // alias of the input cast to IFeatureClass. So a non-layer input that
                            // yields a null key must support both ITable and IFeatureClass.
                            if (_inLayer is IFeatureLayer)
                                rowBuffer.set_Value(j + 2, string.Format((string)_resourceManager.GetResource(c_resources, "NoValue"), field.Name, ((IFeatureLayer)_inLayer).Name));
                            else
                                rowBuffer.set_Value(j + 2, string.Format((string)_resourceManager.GetResource(c_resources, "NoValue"), field.Name, ((IFeatureClass)_inLayer).AliasName));
                        }
                        else
                        {
                            rowBuffer.set_Value(j + 2, r[j]);
                        }
                    }
                    outTable.InsertRow(rowBuffer);
                }
                outTable.Flush();
                funcComplete = true;
            }
            finally
            {
                table = null;
                cursor = null;
                row = null;
                inTable = null;
                inputTable = null;
                // Releases the insert cursor whether or not the summary completed.
                CAUtility.ReleaseComObject(outTable);
                CAUtility.ReleaseComObject(inTable);
                outTable = null;
                rowBuffer = null;
            }

            return funcComplete;

        }


        /// <summary>
        /// Counts the points found at the same location and writes them to the output feature class.
        /// </summary>
        /// <param name="featSel">The feature selection.</param>
        /// <param name="paramUseExact">If set to <c>true</c> exact coordinates are used.</param>
        /// <param name="paramRoundTo">The precision to round the coordinates to.</param>
        /// <param name="spatRef">The spatial reference.</param>
        /// <param name="paramInclude">If set to <c>true</c> locations with a single record are included.</param>
        /// <param name="paramUseSelection">If set to <c>true</c> only the selected features are used.</param>
        public void SpatialDissolve(ref IFeatureSelection featSel, bool paramUseExact,string paramRoundTo,ISpatialReference spatRef,bool paramInclude, bool paramUseSelection)
        {
            Hashtable table = new Hashtable();
            IFeatureCursor cursor;
            IFeature feature;
            IPoint ipoint;
            IFeatureCursor pfcurInsert = null;
            IFeatureBuffer pfeatureBuffer;
            ISpatialReference tmpSpat;
            IFeatureClass dispFC;
            IGeoFeatureLayer geoLayer;
            IDisplayTable dispTable;
            ISelectionSet dispSelSet = null;
            ICursor cur;
            string tmpVal;
            string[] r;
            int precision;
            Dictionary<string, int> spatialPrecisions = new Dictionary<string, int>();


            // Maps each resource label for a rounding level to a number from 4 down to 0. The loop
            // passes that number minus 4 to CAUtility.RoundToNearest, giving 0 for Metre, -1 for
            // 10Metre and so on down to -4 for 10Kilo.
            spatialPrecisions.Add((string)_resourceManager.GetResource(c_resources, "Metre"), 4);
            spatialPrecisions.Add((string)_resourceManager.GetResource(c_resources, "10Metre"), 3);
            spatialPrecisions.Add((string)_resourceManager.GetResource(c_resources, "100Metre"), 2);
            spatialPrecisions.Add((string)_resourceManager.GetResource(c_resources, "Kilo"), 1);
            spatialPrecisions.Add((string)_resourceManager.GetResource(c_resources, "10Kilo"), 0);
           
            
            try
            {

                // A geo feature layer is read through its display features, a plain feature layer
                // through its own search, and any other input must be an IFeatureClass. The
                // input's spatial reference is kept in tmpSpat for reprojection.
                if (_inLayer is IGeoFeatureLayer)
                {
                    geoLayer = (IGeoFeatureLayer)_inLayer;
                    dispTable = (IDisplayTable)_inLayer;
                    dispSelSet = dispTable.DisplaySelectionSet;
                    tmpSpat = ((IGeoDataset)dispTable).SpatialReference;
                    dispFC = geoLayer.DisplayFeatureClass;
                    cursor = geoLayer.SearchDisplayFeatures(null, true);
                }
                else if (_inLayer is IFeatureLayer)
                {
                    dispFC = ((IFeatureLayer)_inLayer).FeatureClass;
                    dispTable = (IDisplayTable)_inLayer;
                    dispSelSet = dispTable.DisplaySelectionSet;
                    tmpSpat = ((IGeoDataset)dispTable).SpatialReference;
                    cursor = ((IFeatureLayer)_inLayer).Search(null, true);
                }
                else
                {
                    dispFC = (IFeatureClass)_inLayer;
                    tmpSpat = ((IGeoDataset)dispFC).SpatialReference;
                    cursor = dispFC.Search(null, true);
                }
                table = new Hashtable();

                // When a selection object is given and paramUseSelection is set, the cursor is
                // replaced by one over the layer's display selection. dispSelSet is only set for
                // layer inputs.
                if (featSel != null)
                {
                    if (paramUseSelection)
                    {
                        dispSelSet.Search(null, true, out cur);
                        cursor = (IFeatureCursor)cur;
                    }
                }
                
                for (feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
                {
                    // Every shape is cast to IPoint, so the input must hold points. Empty points
                    // are skipped.
                    ipoint = (IPoint)feature.Shape;
                    if (ipoint.IsEmpty == false)
                    {
                        // The key is X|Y, using either the exact coordinates or both values
                        // rounded to the chosen level. An unknown paramRoundTo leaves precision at
                        // 0, which passes -4.
                        if (paramUseExact)
                            tmpVal = ipoint.X + "|" + ipoint.Y;
                        else
                        {
                            spatialPrecisions.TryGetValue(paramRoundTo, out precision);
                            tmpVal = CAUtility.RoundToNearest(ipoint.X, precision - 4) + "|" + CAUtility.RoundToNearest(ipoint.Y, precision - 4);
                        }

                        // This table uses the default comparer, so two locations match only when
                        // their key text is identical.
                        if (!table.ContainsKey(tmpVal))
                        {
                            table.Add(tmpVal, 1);
                        }
                        else
                        {
                            table[tmpVal] = (int)table[tmpVal] + 1;
                        }
                    }
                }
                string[] KeyArray;
                int[] Counts;
                IComparer myComparer;
                KeyArray = new string[table.Count];
                table.Keys.CopyTo(KeyArray, 0);
                Counts = new int[table.Count];
                table.Values.CopyTo(Counts, 0);

                // Same descending paired sort, and the same no-record and no-repeat checks, as
                // FieldSummarise.
                myComparer = new myReverserClass();
                Array.Sort(Counts, KeyArray, myComparer);
                long j;


                if (Counts.Length == 0)
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoRecords"));
                else if (Counts[0] <= 1)
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoRepeats"));

                // The output class's spatial reference replaces the spatRef argument and is the
                // target for every point written. CreateOutputClass must have run first.
                spatRef = ((IGeoDataset)_outFeatureClass).SpatialReference;
                pfcurInsert = _outFeatureClass.Insert(true);
                pfeatureBuffer = _outFeatureClass.CreateFeatureBuffer();

                // Writes one point per location in descending count order. Without paramInclude,
                // the first location seen only once ends the loop.
                for (j = 0; j <= table.Count - 1; j++)
                {
                    if ((!paramInclude) && Counts[j] == 1)
                    {
                        break;
                    }
                    r = KeyArray[j].Split(new char[]{'|'});
                    ipoint = new PointClass();
                    // Parses the X|Y key back into coordinates using the current culture, the same
                    // one that formatted the doubles into the key.
                    ipoint.PutCoords(Convert.ToDouble(r[0]), Convert.ToDouble(r[1]));
                    // The two references are compared as objects. When they differ, the point is
                    // tagged with the input reference and projected, so the stored X and Y are in
                    // output coordinates.
                    if (tmpSpat != spatRef)
                    {
                        ipoint.SpatialReference = tmpSpat;
                        ipoint.Project(spatRef);
                    }
                    pfeatureBuffer.Shape = (IGeometry)ipoint;
                    // The count and coordinate fields are found by name. The X and Y names are the
                    // first default coordinate field names in the settings, the same names
                    // CreateFieldsForFeatureclass gives them.
                    pfeatureBuffer.set_Value(pfeatureBuffer.Fields.FindField(c_countField), Counts[j]);
                    pfeatureBuffer.set_Value(pfeatureBuffer.Fields.FindField(_appSettings.DefaultXCoordFields[0].ToString()),ipoint.X);
                    pfeatureBuffer.set_Value(pfeatureBuffer.Fields.FindField(_appSettings.DefaultYCoordFields[0].ToString()),ipoint.Y);
                    
                    pfcurInsert.InsertFeature(pfeatureBuffer);
                }//for Next j
                pfcurInsert.Flush();
            }
            finally
            {
                // Releases the insert cursor even when the checks above throw.
                CAUtility.ReleaseComObject(pfcurInsert);
                geoLayer = null;
                table = null;
                cursor = null;
                feature = null;
                ipoint = null;
                pfcurInsert = null;
                pfeatureBuffer = null;
                spatRef = null;
                dispFC = null;
                dispSelSet = null;
            }
        }

        /// <summary>
        /// Creates the output feature class using the spatial reference of the input data.
        /// </summary>
        public void CreateOutputClass()
        {
            ISpatialReference spatRef;
            IFeatureClass inFC;
            // The spatial reference comes from the layer's feature class, or from the input itself
            // cast to IFeatureClass.
            if (_inLayer is IFeatureLayer)
            {
                inFC = ((IFeatureLayer)_inLayer).FeatureClass;
                spatRef = ((IGeoDataset)inFC).SpatialReference;
            }
            else
            {
                inFC = (IFeatureClass)_inLayer;
                spatRef = ((IGeoDataset)inFC).SpatialReference;
            }
            // Nothing is created when no feature class name was given, as with the outFC false
            // constructor.
            if (_outNameFC != null)
            {
                // The input class is passed by reference to CAUtility.FindDefaultSpatialIndexSize,
                // and the result becomes the output's grid size.
                double spatialIndexSize = CAUtility.FindDefaultSpatialIndexSize(ref inFC);
                CreateOutputFeatureClass(spatRef, spatialIndexSize);
            }
        }

        /// <summary>
        /// Creates the fields for the output point feature class.
        /// </summary>
        /// <param name="spatRef">The spatial reference.</param>
        /// <param name="spatialIndexSize">The spatial index grid size (-1 for none).</param>
        /// <returns>The fields collection.</returns>
        public IFields CreateFieldsForFeatureclass(ISpatialReference spatRef, double spatialIndexSize)
        {
            IFields fields;
            IFieldsEdit fieldsEdit;
            IField field;
            IFieldEdit fieldEdit;
            IGeometryDef geometryDef;
            IGeometryDefEdit geometryDefEdit;
            try
            {
                fields = new FieldsClass();
                fieldsEdit = (IFieldsEdit)fields;

                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                // Point geometry field in the given spatial reference.
                fieldEdit.Name = "Shape";
                fieldEdit.Type = esriFieldType.esriFieldTypeGeometry;
                geometryDef = new GeometryDefClass();
                geometryDefEdit = (IGeometryDefEdit)geometryDef;
                geometryDefEdit.GeometryType = esriGeometryType.esriGeometryPoint;
                geometryDefEdit.SpatialReference = spatRef;
                // A size of -1 leaves the grid unset; any other value becomes the single grid
                // level.
                if (spatialIndexSize != -1d)
                {
                    geometryDefEdit.GridCount = 1;
                    geometryDefEdit.set_GridSize(0, spatialIndexSize);
                }
                fieldEdit.GeometryDef = geometryDef;
                fieldsEdit.AddField(field);

                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeOID;
                fieldEdit.Name = "OBJECTID";
                fieldsEdit.AddField(field);

                // Count field that SpatialDissolve fills by name.
                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                fieldEdit.Name = c_countField;
                fieldsEdit.AddField(field);

                // X and Y double fields named from the settings, which SpatialDissolve finds by
                // the same names.
                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                fieldEdit.Name = _appSettings.DefaultXCoordFields[0].ToString();
                fieldsEdit.AddField(field);

                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                fieldEdit.Name = _appSettings.DefaultYCoordFields[0].ToString();
                fieldsEdit.AddField(field);

                return fields;
            }
            finally
            {
                // Only local references are cleared; the returned fields object is unaffected.
                fieldsEdit = null;
                spatRef = null;
                field = null;
                fieldEdit = null;
                geometryDef = null;
                geometryDefEdit = null;
            }
        }

        /// <summary>
        /// Creates a graduated symbol renderer on the given field using natural breaks.
        /// </summary>
        /// <param name="fieldName">The field to classify.</param>
        /// <param name="table">The table holding the field.</param>
        /// <param name="appSettings">The global application settings.</param>
        /// <returns>The class breaks renderer.</returns>
        public static IClassBreaksRenderer CreateRenderer(string fieldName, ITable table, CAApplicationSettings appSettings)
        {
            IClassBreaksRenderer renderer;
            IClassifyGEN classify;
            ESRI.ArcGIS.Carto.ITableHistogram tableHistogram;
            ESRI.ArcGIS.CartoUI.IHistogram histogram;
            ISymbol symbol;
            ILegendInfo legendInfo;
            IClassBreaksUIProperties uiProperties;
            double[] classBreaks;
            double[] histogramValues;
            object dataValues;
            object dataFrequencies;
            // Requested class count from the settings, converted through decimal to an int.
            int numClasses = decimal.ToInt32((decimal)appSettings.RVClasses);
            try
            {
                renderer = new ClassBreaksRendererClass();
                uiProperties = (IClassBreaksUIProperties)renderer;
                legendInfo = (ILegendInfo)renderer;
                legendInfo.SymbolsAreGraduated = true;

                // Natural breaks chooses the class limits, and its class ID is recorded on the
                // renderer's UI properties.
                classify = new NaturalBreaksClass();
                uiProperties.Method = classify.ClassID;

                tableHistogram = new ESRI.ArcGIS.CartoUI.TableHistogramClass();
                histogram = (ESRI.ArcGIS.CartoUI.IHistogram)tableHistogram;
                tableHistogram.Field = fieldName;
                tableHistogram.Table = table;
                // The histogram gives the field's distinct values and their frequencies. With
                // fewer distinct values than requested classes, the class count is lowered to that
                // number.
                histogram.GetHistogram(out dataValues, out dataFrequencies);
                histogramValues = (double[])dataValues;
                if (histogramValues.Length < numClasses)
                    numClasses = histogramValues.Length;

                // Classify may change numClasses. ClassBreaks holds numClasses + 1 values: the
                // minimum, then the upper limit of each class.
                classify.Classify(dataValues, dataFrequencies, ref numClasses);
                classBreaks = (double[])classify.ClassBreaks;

                renderer.Field = fieldName;
                renderer.BreakCount = numClasses;
                renderer.MinimumBreak = classBreaks[0];

                double sizeStep;
                // Marker sizes rise evenly from RVSizeFrom to RVSizeTo. Example: 4 to 16 over 4
                // classes gives a step of 4 and sizes 4, 8, 12 and 16, while a single class
                // divides by 1 and gets RVSizeFrom.
                if (numClasses > 1)
                    sizeStep = (Convert.ToDouble(appSettings.RVSizeTo) - Convert.ToDouble(appSettings.RVSizeFrom)) / (numClasses - 1);
                else
                    sizeStep = (Convert.ToDouble(appSettings.RVSizeTo) - Convert.ToDouble(appSettings.RVSizeFrom)) / numClasses;

                for (int i = 0; i < numClasses; i++)
                {
                    // Class i runs from break i to break i + 1. A class whose two limits are equal
                    // is labelled with one value, such as 3; otherwise it is labelled as a range,
                    // such as 2 - 5.
                    renderer.set_Break(i, classBreaks[i + 1]);
                    if (classBreaks[i] == classBreaks[i + 1])
                        renderer.set_Label(i, classBreaks[i].ToString());
                    else
                        renderer.set_Label(i, classBreaks[i] + " - " + classBreaks[i + 1]);
                    uiProperties.set_LowBreak(i, classBreaks[i]);

                    // Each class takes the template symbol from the settings, cast to a marker
                    // symbol, with its size set before it is assigned.
                    symbol = appSettings.RVTemplateSymbol;
                    IMarkerSymbol markerSymbol = (IMarkerSymbol)symbol;
                    markerSymbol.Size = appSettings.RVSizeFrom + i * sizeStep;
                    renderer.set_Symbol(i, symbol);
                }
                return renderer;
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a plain Exception whose message is the original
                // exception's full text, so the original type is not kept.
                throw new Exception(ex.ToString());
            }
            finally
            {
                renderer = null;
                classify = null;
                tableHistogram = null;
                histogram = null;
                legendInfo = null;
                uiProperties = null;
            }
        }

        /// <summary>
        /// The where-clause form of a key part of a date or floating-point field. The key holds the
        /// value's display text, which a date or a comma decimal would break, so the text is read
        /// back and written as a date literal or with a decimal point.
        /// </summary>
        private static string SqlValue(IField field, string text)
        {
            // Date text is parsed with the current culture, the one that wrote it into the key,
            // and written as a date literal in year-month-day hour:minute:second form. Example for
            // doubles: in a culture that writes 3,5, the value goes into the clause as 3.5.
            if (field.Type == esriFieldType.esriFieldTypeDate)
                return "date '" + Convert.ToDateTime(text).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'";
            if (field.Type == esriFieldType.esriFieldTypeDouble || field.Type == esriFieldType.esriFieldTypeSingle)
                return Convert.ToDouble(text).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Other types, such as integers, pass through unchanged.
            return text;
        }

        /// <summary>
        /// Selects the records matching the query strings in the feature selection.
        /// </summary>
        /// <param name="featSel">The feature selection to update.</param>
        /// <param name="qStrings">The where clauses, combined as a union.</param>
        /// <param name="dispFC">The feature class to query.</param>
        /// <param name="ANDIt">If set to <c>true</c> the result is intersected with the current selection.</param>
        public static void SelectRecords(ref IFeatureSelection featSel, ArrayList qStrings, IFeatureClass dispFC, bool ANDIt)
        {
            IQueryFilter queryFilter;
            IScratchWorkspaceFactory scratchFactory;
            IWorkspace scratchWorkspace;
            ISelectionSet selSet;
            IEnumIDs enumIDs;
            IFeatureIDSet idSet;
            IFeatureIDSet keptIDSet;
            IEnumIDs currentIDs;
            try
            {
                try
                {
                    // Each clause selects object IDs using a scratch workspace, and the selections
                    // are combined by union, so a feature matching any clause is included.
                    scratchFactory = new ScratchWorkspaceFactoryClass();
                    scratchWorkspace = scratchFactory.CreateNewScratchWorkspace();
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = (string)qStrings[0];
                    selSet = dispFC.Select(queryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, scratchWorkspace);
                    int id;
                    if (qStrings.Count > 1)
                    {
                        ISelectionSet nextSet;
                        ISelectionSet combinedSet;
                        for (int i = 1; i <= qStrings.Count - 1; i++)
                        {
                            queryFilter.WhereClause = (string)qStrings[i];
                            nextSet = dispFC.Select(queryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, scratchWorkspace);
                            selSet.Combine(nextSet, esriSetOperation.esriSetUnion, out combinedSet);
                            selSet = combinedSet;
                        }
                        nextSet = null;
                        combinedSet = null;
                    }

                    // Without ANDIt, the union replaces the feature selection, or clears it when
                    // nothing matched.
                    if (!ANDIt)
                    {
                        if (selSet.Count > 0)
                        {
                            enumIDs = selSet.IDs;
                            idSet = new FeatureIDSetClass();
                            // IDs are read until the enumerator returns -1 and gathered into an ID
                            // set, whose members are then copied to an int array.
                            for (id = enumIDs.Next(); id != -1; id = enumIDs.Next())
                            {
                                idSet.Add(id);
                            }
                            Array members = (Array)idSet.Members;
                            int[] ids = new int[idSet.Count];
                            members.CopyTo(ids, 0);
                            featSel.Clear();
                            // AddList takes the count and the first array element by reference, so
                            // this branch runs only when the set is non-empty.
                            featSel.SelectionSet.AddList(idSet.Count, ref ids[0]);
                        }
                        else
                        {
                            featSel.Clear();
                        }
                    }
                    else if (selSet.Count > 0)
                    {
                        // With ANDIt, only currently selected features that also matched are kept.
                        // When nothing matched at all, this branch is skipped and the current
                        // selection stays as it is.
                        enumIDs = selSet.IDs;
                        idSet = new FeatureIDSetClass();
                        for (id = enumIDs.Next(); id != -1; id = enumIDs.Next())
                        {
                            idSet.Add(id);
                        }
                        Array members = (Array)idSet.Members;
                        int[] ids = new int[idSet.Count];
                        members.CopyTo(ids, 0);
                        // Sorting the matched IDs lets each current ID be checked with a binary
                        // search. Example: current 4, 7, 9 against matched 2, 7, 9 keeps 7 and 9.
                        Array.Sort<int>(ids);

                        // keep only the currently selected features that also match the query
                        currentIDs = featSel.SelectionSet.IDs;
                        keptIDSet = new FeatureIDSetClass();
                        for (id = currentIDs.Next(); id != -1; id = currentIDs.Next())
                        {
                            if (Array.BinarySearch<int>(ids, id) >= 0)
                                keptIDSet.Add(id);
                        }
                        // Clears the selection before adding the kept IDs, or leaves it empty when
                        // none were kept.
                        if (keptIDSet.Count > 0)
                        {
                            Array keptMembers = (Array)keptIDSet.Members;
                            int[] keptIds = new int[keptIDSet.Count];
                            keptMembers.CopyTo(keptIds, 0);
                            featSel.Clear();
                            featSel.SelectionSet.AddList(keptIDSet.Count, ref keptIds[0]);
                        }
                        else
                        {
                            featSel.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error with the message Query is too complex. is reported as the
                    // SQLTooComplex resource; any other error is rethrown unchanged.
                    if (ex.Message == "Query is too complex.")
                        throw new CAToolsException((string)CAResourceManager.Instance.GetResource(c_resources, "SQLTooComplex"));
                    throw;
                }
            }
            finally
            {
                queryFilter = null;
                scratchWorkspace = null;
                scratchFactory = null;
                currentIDs = null;
                keptIDSet = null;
            }
        }

        /// <summary>
        /// Creates the output point feature class.
        /// </summary>
        /// <param name="spatRef">The spatial reference.</param>
        /// <param name="spatialIndexSize">The spatial index grid size.</param>
        private void CreateOutputFeatureClass(ISpatialReference spatRef, double spatialIndexSize)
        {
            IWorkspace workspace;
            IFields fields;
            IDataset dataset;
            IFeatureClass featureClass;
            try
            {
                // A null or empty workspace path falls back to the application's default
                // directory.
                if (string.IsNullOrEmpty(_workSpacePathFC))
                    _workSpacePathFC = _appSettings.DefaultDirectory;
                workspace = CAUtility.OpenWorkspace(_workSpacePathFC, _DBTypeFC, out dataset);
                fields = CreateFieldsForFeatureclass(spatRef, spatialIndexSize);
                // Removes .shp wherever it occurs, provided it is found after the first character,
                // so Repeats.shp becomes Repeats.
                if (_outNameFC.IndexOf(".shp") > 0)
                    _outNameFC = _outNameFC.Replace(".shp", "");
                featureClass = CAUtility.CreateNewFeatureClass((IFeatureWorkspace)workspace, fields, _outNameFC, esriFeatureType.esriFTSimple, _configKeyword, dataset);
                // Stores the class, which SpatialDissolve fills and OutFeatureClass returns.
                _outFeatureClass = featureClass;
            }
            finally
            {
                workspace = null;
                fields = null;
                dataset = null;
                featureClass = null;
            }
        }

        /// <summary>
        /// Creates the fields for the output report table.
        /// </summary>
        /// <param name="fieldIndexes">The field indexes of the field(s) summarised by.</param>
        /// <returns>The fields collection.</returns>
        public IFields CreateFieldsForTable(ArrayList fieldIndexes)
        {
            IFields fields;
            IFieldsEdit fieldsEdit;
            IField field;
            IFieldEdit fieldEdit;
            try
            {
                IDisplayTable dispTable;
                ITable inTable;
                // Field definitions come from the layer's display table, or from the input cast to
                // ITable.
                if (_inLayer is IFeatureLayer)
                {
                    dispTable = (IDisplayTable)_inLayer;
                    inTable = dispTable.DisplayTable;
                }
                else
                {
                    inTable = (ITable)_inLayer;
                }
                IFields inFields = inTable.Fields;

                fields = new FieldsClass();
                fieldsEdit = (IFieldsEdit)fields;

                // OBJECTID and the count come first, so the summarised fields start at index 2,
                // the position FieldSummarise writes to.
                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeOID;
                fieldEdit.Name = "OBJECTID";
                fieldsEdit.AddField(field);

                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                fieldEdit.Name = c_countField;
                fieldEdit.Scale = 0;
                fieldsEdit.AddField(field);

                // Each summarised field is cloned, keeping its definition, and renamed.
                // CAUtility.RemoveFieldNamePrefix strips the prefix, and the result is passed
                // through CAUtility.IncrementField together with the fields built so far and the
                // table's DB type.
                for (int i = 0; i <= fieldIndexes.Count - 1; i++)
                {
                    field = inFields.get_Field((int)fieldIndexes[i]);
                    string fieldName = CAUtility.RemoveFieldNamePrefix(field.Name, false);
                    fieldName = CAUtility.IncrementField(fieldName, ref fields, _DBTypeTab);
                    IClone clone = ((IClone)field).Clone();
                    fieldEdit = (IFieldEdit)clone;
                    fieldEdit.Name = fieldName;
                    fieldsEdit.AddField((IField)clone);
                }
                return fields;
            }
            finally
            {
                fieldsEdit = null;
                field = null;
                fieldEdit = null;
            }
        }

        /// <summary>
        /// Creates the output report table.
        /// </summary>
        /// <param name="fieldIndexes">The field indexes of the field(s) summarised by.</param>
        public void CreateOutputTable(ArrayList fieldIndexes)
        {
            IWorkspace workspace;
            IFields fields;
            IDataset dataset;
            ITable newTable;
            try
            {
                // Only an empty path falls back to the default directory. A null path, as the
                // feature-class constructor leaves it, is passed on unchanged.
                if (_workSpacePathTab == "")
                    _workSpacePathTab = _appSettings.DefaultDirectory;
                workspace = CAUtility.OpenWorkspace(_workSpacePathTab, _DBTypeTab, out dataset);
                fields = CreateFieldsForTable(fieldIndexes);
                // Replaces the stored keyword, so the new keyword also applies to any feature
                // class created afterwards.
                _configKeyword = CAUtility.GetSDEKeyword();
                // Strips .dbf in the same way CreateOutputFeatureClass strips .shp.
                if (_outNameTab.IndexOf(".dbf") > 0)
                    _outNameTab = _outNameTab.Replace(".dbf", "");
                newTable = CAUtility.CreateNewTable((IFeatureWorkspace)workspace, fields, _outNameTab, _configKeyword);
                // Stores the table, which both FieldSummarise overloads fill and OutTable returns.
                _outTable = newTable;
            }
            finally
            {
                workspace = null;
                fields = null;
                dataset = null;
                newTable = null;
            }
        }

        /// <summary>
        /// Class representing the ReportType for a FieldSummarise operation
        /// </summary>
        public enum ReportType
        {
            FullReport = 0,
            SelectTopNRecords = 1,
            SelectTopNPercent = 2,
            /// <summary>
            /// Aliases share the three values: Full and AllRecords equal FullReport, Records and
            /// OffenderOnly equal SelectTopNRecords, and Percent and NumberOfRecords equal
            /// SelectTopNPercent, so code comparing values cannot tell an alias from its target.
            /// </summary>
            Full = FullReport, Records = SelectTopNRecords, Percent = SelectTopNPercent, OffenderOnly = SelectTopNRecords, NumberOfRecords = SelectTopNPercent, AllRecords = FullReport
        }

        /// <summary>
        /// Equality comparer for the FieldSummarise key table. Two keys are equal when a
        /// case-insensitive compare returns 0, and both are hashed in lower case so that equal keys
        /// fall into the same bucket.
        /// </summary>
        protected class myCaseInsensitiveComparer: IEqualityComparer
        {
            public CaseInsensitiveComparer myComparer;

            public myCaseInsensitiveComparer()
            {
                // The default constructor compares with the invariant culture, while GetHashCode
                // lowercases with the current culture.
                myComparer = CaseInsensitiveComparer.DefaultInvariant;
            }

            public myCaseInsensitiveComparer(System.Globalization.CultureInfo myCulture)
            {
                myComparer = new CaseInsensitiveComparer(myCulture);
            }

            /// <summary>
            /// new hides the static object.Equals(object, object) while implementing
            /// IEqualityComparer.Equals.
            /// </summary>
            public new bool Equals(Object x, Object y)
            {
                if (myComparer.Compare(x, y) == 0)
                {
                    return true;
                }
                return false;
            }

            public int GetHashCode(Object obj)
            {
                return obj.ToString().ToLower().GetHashCode();
            }
        }

        /// <summary>
        /// myReverserClass enables IComparer sorting descending
        /// </summary>
        public class myReverserClass : IComparer
        {
            /// <summary>
            /// Swapping x and y reverses the order, so Array.Sort puts the largest counts first.
            /// For two ints, CaseInsensitiveComparer falls back to an ordinary numeric comparison.
            /// </summary>
            int System.Collections.IComparer.Compare(System.Object x, System.Object y)
            {
                return (new CaseInsensitiveComparer()).Compare(y, x);
            }
       }
    }
}
