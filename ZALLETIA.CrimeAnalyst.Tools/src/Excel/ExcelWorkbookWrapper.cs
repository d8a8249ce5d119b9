/*
 * Reads the user's selected Excel range through late-bound COM calls and turns it into field
 * definitions, a preview table and a row cursor. GetFields must run first: it parses the
 * selection's R1C1 address into column and row counts, keeps the selection range, and types one
 * ExcelField per column from the header row and the number format of the row below it.
 * LoadSampleData and NextRow then read cells by building A to Z, AA-style addresses against that
 * kept range. NextRow shares m_currentRow with Reset.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;

using ESRI.ArcGIS.Output;
using System.Threading;
using System.Reflection;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Tools.Excel
{
	public class ExcelWorkbookWrapper: IExcelRow, IExcelCursor, IDisposable
    {
        #region Constants

        const string c_resources = "Excel";
        const string c_text = "Text";
        const string c_double = "Double";
        const string c_integer = "Integer";
        const string c_datetime = "Date/Time";
        /// <summary>
        /// Passed as the reference-style argument of Address so addresses come back as
        /// R-row-C-column text, which GetFields parses.
        /// </summary>
        const int c_referenceStyleR1C1 = -4150;
        #endregion

        #region Member Variables
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        private object m_excelWorkbook; // actually a Microsoft.Office.Interfaces.Excel._Workbook
		private object m_excelRange; // actually a Microsoft.Office.Interfaces.Excel.Range
		/// <summary>
		/// One-based row within the selection that the next NextRow call reads; row 1 is the
		/// header, so a reset cursor returns the headers first.
		/// </summary>
		private long m_currentRow = 1;
		/// <summary>
		/// Selection row count including the header, or -1 when whole columns were selected and
		/// NextRow has no last row to stop at.
		/// </summary>
		private int m_rowCount;
		private ArrayList m_excelColNames;
		/// <summary>
		/// Raw header text per column, with generated names for blanks, parallel to the cleaned
		/// unique names in m_excelColNames.
		/// </summary>
		private ArrayList m_originalExcelNames;
		private CAApplicationSettings m_AppSettings;

		private ArrayList m_row;
        #endregion

        public ExcelWorkbookWrapper(ref object excelWorkbook, ref CAApplicationSettings appSettings)
        {
            m_excelWorkbook = excelWorkbook;
            m_AppSettings = appSettings;
        }

        /// <summary>
        /// Widens the int count: 0 before GetFields runs, -1 for whole-column selections.
        /// </summary>
        public long RowCount
		{
			get{ return m_rowCount; }
		}

		public ArrayList ExcelColNames
		{
			get{ return m_excelColNames; }
		}

		public ArrayList OriginalExcelColNames
		{
			get{ return m_originalExcelNames; }
		}
                
		/// <summary>
		/// Builds one ExcelField per selected column and sets the range, counts and name lists that
		/// the other methods read. Each rejected selection shows a message and returns an empty
		/// list; an unexpected exception returns the fields built before it.
		/// </summary>
		public ArrayList GetFields()
		{
			object excelWindows, excelWindow_Unknown, activeCell;
			object[] parameters;
			string excelRange;
			string[]excelRangeSplit = null;
			string [] cleanStart ;
			string[] cleanEnd;
			int excelRangeRowCount, excelRangeColCount;
			string[] AlphabetArray;
			string alphaPrefix = "";
			int remExcelCol = 0;
			int excelMultiAlphaCol = 0;
			string excelColName;
			ArrayList currentExcelNames;			
            ArrayList excelFields = new ArrayList();
			AlphabetArray = new string[] {"A","B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};

			try
			{
                parameters = new object[1];
    			// Window 1 supplies both the active cell and the selection; if it is missing, Item
    			// throws and the import stops.
    			excelWindows = m_excelWorkbook.GetType().InvokeMember("Windows",BindingFlags.GetProperty,null,m_excelWorkbook,null);
                
                try
                {
			    	parameters[0] = 1;
			    	excelWindow_Unknown = excelWindows.GetType().InvokeMember("Item",BindingFlags.GetProperty, null, excelWindows, parameters);
                }
                catch(TargetInvocationException)
                {
                    MessageBox.Show("There are no open windows in the workbook.\n" + 
                        "If the spreadsheet is being used within Internet Explorer please export it an *.xls file and try again.",
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return excelFields;
                }

				// Get info about current cell
                char firstExcelAlphaCol = (char)0;
                char firstExcelNumCol = (char)0;
                // NumberFormat is returned in US notation, whatever the user's culture.
                string decimalSep = ".";
                string percentSign = "%";
				try
				{
					activeCell = excelWindow_Unknown.GetType().InvokeMember("ActiveCell", BindingFlags.GetProperty, null,excelWindow_Unknown,null);
			        parameters = new object[]{Missing.Value, Missing.Value, c_referenceStyleR1C1};
                    string excelCell = activeCell.GetType().InvokeMember("Address",BindingFlags.GetProperty,null,activeCell, parameters).ToString();
                    // For an active cell addressed as R2C3, this takes 'R', and the loop below
                    // skips the digits and sets firstExcelNumCol to 'C'; these two letters later
                    // split the range address.
                    firstExcelAlphaCol = (char)(excelCell.Substring(0, 1).ToCharArray()[0]);
                    
                    for (int c=1; c < excelCell.ToCharArray().Length; c++)
                    {
                        char thisChar = (char)(excelCell.ToCharArray()[c]);
                        if (!char.IsNumber(thisChar))
                        {
                            firstExcelNumCol = thisChar;                            
                            break;
                        }
                    }

                    
				}
				catch
                {
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "RangeSelect"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return excelFields;
                }

				// Get info about last cell in selected range
                m_excelRange = excelWindow_Unknown.GetType().InvokeMember("RangeSelection",BindingFlags.GetProperty,null,excelWindow_Unknown,null);
                parameters = new object[]{Missing.Value, Missing.Value, c_referenceStyleR1C1};
                excelRange = m_excelRange.GetType().InvokeMember("Address",BindingFlags.GetProperty,null,m_excelRange, parameters).ToString();


				// An address with no column letter, such as R2:R5 for whole rows, gives no column
				// count and is rejected.
				if (excelRange.IndexOf(firstExcelNumCol)<0)
				{
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "RangeSelect") + " " + (string)_resourceManager.GetResource(c_resources, "RowSelect"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return excelFields;
                }

                // A comma separates the areas of a multi-area selection, which one column list
                // cannot describe.
                if (excelRange.IndexOf(",") != -1)
                {
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "RangeSelect") + " " + (string)_resourceManager.GetResource(c_resources, "DiscontinuousSelect"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return excelFields;
                }

				// set rowCount & excelRangeRowCount & excelRangeColCount
				if (excelRange.IndexOf(firstExcelAlphaCol)<0 & excelRange.IndexOf(":")>= 0)
				{
					excelRangeSplit = excelRange.Split(new char[]{':'});
					string startCol = excelRangeSplit[0].Replace(firstExcelNumCol.ToString(),"");
					string endCol = excelRangeSplit[1].Replace(firstExcelNumCol.ToString(),"");

					excelRangeColCount = Convert.ToInt32(endCol)-Convert.ToInt32(startCol)+1;

					excelRangeRowCount = -1;
					m_rowCount = -1;
				}
				else if(excelRange.IndexOf(firstExcelAlphaCol)<0 & excelRange.IndexOf(":")< 0)
				{
					excelRangeColCount = 1;
					m_rowCount = -1;
				}
				else
				{
					// Regular block: R2C1:R10C4 strips to 2C1:10C4, and splitting on C gives rows
					// 2 to 10 and columns 1 to 4, so 4 columns and 9 rows including the header.
					excelRange = excelRange.Replace(firstExcelAlphaCol.ToString(),"");
					excelRangeSplit = excelRange.Split(new char[]{':'});

					cleanStart = excelRangeSplit[0].Split(new char[]{firstExcelNumCol});
					cleanEnd = excelRangeSplit[1].Split(new char[]{firstExcelNumCol});

					excelRangeColCount = Convert.ToInt32(cleanEnd[1])-Convert.ToInt32(cleanStart[1])+1;

					excelRangeRowCount = (Convert.ToInt32(cleanEnd[0])-Convert.ToInt32(cleanStart[0])+1);
					m_rowCount = excelRangeRowCount;
				}

				// create fields
				m_excelColNames = new ArrayList();
				m_originalExcelNames = new ArrayList();
				for (int i=0;i<=excelRangeColCount-1;i++)
				{
					ExcelField thisField = new ExcelField();
					parameters = new object[]{alphaPrefix + AlphabetArray[excelMultiAlphaCol].ToString() + "1", Missing.Value};
					excelWindow_Unknown =m_excelRange.GetType().InvokeMember("Range",BindingFlags.GetProperty, null,m_excelRange, parameters);
					object excelValue = excelWindow_Unknown.GetType().InvokeMember("Value",BindingFlags.GetProperty, null,excelWindow_Unknown, null);

                    // A blank header is replaced by the FieldName resource plus the one-based
                    // column number, so a blank third column becomes FieldName3.
                    if (excelValue == null || excelValue.ToString() == "")
                        excelValue = (string)_resourceManager.GetResource(c_resources, "FieldName") + (i + 1);

                    m_originalExcelNames.Add(excelValue.ToString());
                                        					
                    if (excelValue != null)
						excelColName = CAUtility.ReplacePunctuation(excelValue.ToString());
					else
						excelColName = "";

					// A sorted copy is searched so that m_excelColNames keeps column order; a name
					// that cleans to empty or repeats an earlier column falls back to the numbered
					// name.
					currentExcelNames = (ArrayList)m_excelColNames.Clone();
					currentExcelNames.Sort();
					if (excelColName == "" || currentExcelNames.BinarySearch(excelColName)>=0)
						excelColName = (string)_resourceManager.GetResource(c_resources, "FieldName") + (i+1);
					m_excelColNames.Add(excelColName);
					thisField.skip = false;
					thisField.name = excelColName;

					thisField.type = c_text;
					thisField.length = 50;
					thisField.decimalPlaces = 0;

					// Names listed as default X or Y coordinate fields become Integer of length 10
					// without any format check; all other columns start as Text of length 50.
					if (m_AppSettings.DefaultXCoordFields.Contains(excelColName) | m_AppSettings.DefaultYCoordFields.Contains(excelColName))
					{
						thisField.type = c_integer;
						thisField.length = 10;
					}
					else
					{
						// The type comes from the number format of the first data row only, row 2
						// of the selection.
						parameters = new object[]{alphaPrefix + AlphabetArray[excelMultiAlphaCol].ToString() + "2", Missing.Value};
						excelWindow_Unknown = m_excelRange.GetType().InvokeMember("Range",BindingFlags.GetProperty, null,m_excelRange, parameters);
						excelValue = excelWindow_Unknown.GetType().InvokeMember("NumberFormat",BindingFlags.GetProperty, null,excelWindow_Unknown, null);

						if (excelValue.ToString().StartsWith("[")) // dates
						{
							;
						}
						else
						{
							if (excelValue.ToString()=="0")
							{
								thisField.type = c_integer;
							}
							else
							{
								// Worked cases: General has no 0 and stays Text; #,##0 ends at its
								// first 0 and becomes Integer; 0.00 has a dot right after its
								// first 0 and becomes Double.
								int decimalIndex = excelValue.ToString().IndexOf("0");
								if (decimalIndex != -1)
								{
									if (excelValue.ToString().IndexOf(decimalSep)==-1 || decimalIndex+1 >= excelValue.ToString().Length || excelValue.ToString().Substring(decimalIndex+1,1) != decimalSep)
									{
										thisField.type = c_integer;
									}
									else
									{
										int decimalPlaces = 0;
										// Counts the zeros straight after the dot: 0.00 gives 2
										// decimals and length 12; 0.0% stops at the percent sign
										// with 1.
										for (int j=decimalIndex+2;j<=excelValue.ToString().Length-1;j++)
										{
											if (excelValue.ToString().Substring(j,1) != "0") break;
											decimalPlaces++;
										}
										thisField.type = c_double;
										thisField.length = decimalPlaces+10;
										// A percent format adds two decimal places, so 0.0% stores
										// 3, since Excel holds a value such as 12.5% as 0.125.
										if (excelValue.ToString().EndsWith(percentSign))
										{
											thisField.decimalPlaces = decimalPlaces + 2;
										}
										else
										{
											thisField.decimalPlaces = decimalPlaces;
										}
									}
								}
							}
						}
					}

					excelFields.Add(thisField);

					// After every 26th column the letter returns to A and the prefix takes the
					// next letter: after i = 25 (Z) the next address uses AA, and after i = 51 it
					// uses BA.
					int alphaPrefix_Int = System.Math.DivRem(i+1,26, out remExcelCol);
					if (remExcelCol == 0)
					{
						excelMultiAlphaCol = 0;
						alphaPrefix = AlphabetArray [alphaPrefix_Int - 1].ToString();
					}
					else
					{
						excelMultiAlphaCol += 1;
					}
				}

				return excelFields;
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " 
					+ (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return excelFields;
			}
			finally
			{
				excelWindow_Unknown = null;
                excelWindows = null;
                activeCell = null;
			}
		}

		/// <summary>
		/// Returns a string-typed preview of up to ten data rows, selection rows 2 to 11, with
		/// colCount columns named from the second column of fieldTable's rows. rowCount is the
		/// RowCount value including the header; -1 reads all ten.
		/// </summary>
		public DataTable LoadSampleData(int rowCount, int colCount, ref DataTable fieldTable)
		{
			object excelWindow_Unknown;
			object[] parameters;
			DataRow rwFile;
			object excelValue;
			DataColumn colFile = null;

			string[] AlphabetArray;
			string alphaPrefix = "";
			int remExcelCol = 0;
			int excelMultiAlphaCol = 0;

			AlphabetArray = new string[] {"A","B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};

			try
			{

				DataTable tableExcel = new DataTable("Excel2");

				for (int i=0; i<=colCount-1; i++)
				{
					colFile = new DataColumn(fieldTable.Rows[i][1].ToString());
					colFile.DataType = System.Type.GetType("System.String");
					tableExcel.Columns.Add(colFile);
				}

				if (rowCount == -1)
					rowCount = 11;


				// Row 1 is the header, so j starts at 2; a 5-row selection including the header
				// yields 4 preview rows.
				for (long j=2; j<=11 & j <= rowCount; j++)
				{
					rwFile = tableExcel.NewRow();

					excelMultiAlphaCol = 0;
					remExcelCol = 0;
					alphaPrefix = "";
					for (int k=0; k<=colCount-1; k++)
					{
						parameters = new object[]{alphaPrefix + AlphabetArray[excelMultiAlphaCol].ToString()+ j.ToString(), Missing.Value};
						excelWindow_Unknown = m_excelRange.GetType().InvokeMember("Range",BindingFlags.GetProperty, null,m_excelRange, parameters);
						excelValue = excelWindow_Unknown.GetType().InvokeMember("Value",BindingFlags.GetProperty, null,excelWindow_Unknown, null);

						rwFile[k] = excelValue;

						int alphaPrefix_Int = System.Math.DivRem(k+1,26, out remExcelCol);
						if (remExcelCol == 0)
						{
							excelMultiAlphaCol = 0;
							alphaPrefix = AlphabetArray [alphaPrefix_Int - 1].ToString();
						}
						else
						{
							excelMultiAlphaCol += 1;
						}

					}
					tableExcel.Rows.Add(rwFile);
				}

				return tableExcel;

			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " 
					+ (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // Errors produce a null table rather than a partial one.
                return null;
			}
			finally
			{
				excelWindow_Unknown = null;
			}
		}

        #region IExcelCursor Members

        public void Reset()
        {
			m_currentRow = 1;
		}

		/// <summary>
		/// Reads the row at m_currentRow into m_row and advances. It needs GetFields to have set
		/// m_excelColNames and m_excelRange; with a row count of -1 this check never ends the walk.
		/// </summary>
		public void NextRow()
		{
			// Past the last row m_row becomes null, so GetValue returns null for every index.
			if (m_rowCount != - 1 && m_currentRow > m_rowCount)
			{
				m_row = null;
				return;
			}
			int remExcelCol = 0;
			int excelMultiAlphaCol = 0;
			object[] parameters;
			object excelWindow_Unknown;
			string alphaPrefix = "";
			int alphaPrefix_Int;

			string[] AlphabetArray;
			AlphabetArray = new string[] {"A","B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"};

			m_row = new ArrayList();
			try
			{
				for (int i=0;i<=m_excelColNames.Count-1;i++)
				{
					parameters = new object[]{alphaPrefix + AlphabetArray[excelMultiAlphaCol].ToString() + m_currentRow.ToString(), Missing.Value};
					excelWindow_Unknown = m_excelRange.GetType().InvokeMember("Range",BindingFlags.GetProperty, null,m_excelRange, parameters);
					object excelValue = excelWindow_Unknown.GetType().InvokeMember("Value",BindingFlags.GetProperty, null,excelWindow_Unknown, null);

					m_row.Add(excelValue);

					alphaPrefix_Int = System.Math.DivRem(i+1,26, out remExcelCol);
					if (remExcelCol == 0)
					{
						excelMultiAlphaCol = 0;
						alphaPrefix = AlphabetArray[alphaPrefix_Int - 1].ToString();
					}
					else
					{
						excelMultiAlphaCol += 1;
					}
				}
				// Advances only after every column is read, so after a failure the same row is
				// read again on the next call.
				m_currentRow ++;
			}
			catch (TargetInvocationException tie)
			{
				throw(new ExcelException("Could not process next row.", tie));
			}
			catch(Exception err)
			{
				System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " 
					+ (string) _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return;
			}
			finally
			{
				excelWindow_Unknown = null;
			}
        }
        #endregion

        #region IExcelRow Members

        /// <summary>
        /// index is a zero-based column position in ExcelColNames order; an index beyond the row's
        /// count throws.
        /// </summary>
        public object GetValue( int index)
		{
			if (m_row == null)
				return null;
			return m_row[index];
		}

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops the references held here; it neither closes the workbook nor releases the COM
        /// objects.
        /// </summary>
        public void Dispose()
        {
            m_excelWorkbook = null;
            m_excelRange = null;
            m_AppSettings = null;
        }

        #endregion
    }

    /// <summary>
    /// Typing Area of Structures
    /// </summary>
    /// 
    public struct ExcelField
    {
        /// <summary>
        /// Set by GetFields: skip starts false, type is the Text, Double or Integer name, and
        /// length and decimalPlaces follow the format rules there.
        /// </summary>
        public bool skip;
        public string name;
        public string type;
        public int length;
        public int decimalPlaces;
    }

    /// <summary>
    /// Reset, then NextRow once per row, with each row's values read through IExcelRow.
    /// </summary>
    public interface IExcelCursor
    {
		void NextRow();
		void Reset();
    }
    
    public interface IExcelRow
    {
		object GetValue(int index);
    }

}
