using System;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Reflection;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Tools.Excel
{
    #region Exceptions

    public class ExcelException : System.ApplicationException
    {
        public ExcelException() { }
        public ExcelException(string message) : base( message ) { }
        public ExcelException(string message, Exception inner) : base( message, inner ) { }
    }

    #endregion

	/// <summary>
	/// Provides a method of getting Excel Workbooks running in the Running Object Table
	/// </summary>
	public class ExcelWorkbookFactory 
	{
        #region Class Constants

        private const string c_resources = "Excel";

        #endregion
        #region Class Methods

        /// <summary>
		/// Allows ROT access from unmanaged DLLs
		/// </summary>
		/// <param name="reserved">Reserved</param>
		/// <param name="prot">Running Object Table</param>
		[DllImport("ole32.dll", CallingConvention=CallingConvention.StdCall)]
		public static extern int GetRunningObjectTable( int reserved , out IRunningObjectTable prot );

		/// <summary>
		/// Allows access to binding context from unmanaged DLLs
		/// </summary>
		/// <param name="reserved">Reserved</param>
		/// <param name="ppbc">Binding Context</param>
		[DllImport("ole32.dll", CallingConvention=CallingConvention.StdCall)]
		public static extern int CreateBindCtx( int reserved , out  IBindCtx ppbc );

        /// <summary>
        /// Returns an instance of the ExcelWorkbookWrapper class around an Excel Workbook.
        /// </summary>
        /// <returns>ExcelWorkbookWrapper around an Excel Workbook.</returns>
        /// <param name="appSettings">Application settings.</param>
		public static ExcelWorkbookWrapper OpenExcelWorkbook( ref CAApplicationSettings appSettings )
		{
			object excelWorkbookObj = null;

			try
			{
				// Get the Excel Applications
				ArrayList excelApplications = GetExcelApplications();

				if( excelApplications.Count == 0 )
				{
                    MessageBox.Show( ( string )CAResourceManager.Instance.GetResource( c_resources, "OpenExcel1" ) + "\n" + ( string )CAResourceManager.Instance.GetResource( c_resources, "OpenExcel2" ), ( string )CAResourceManager.Instance.GetResource( "CrimeAnalyst", "ShortTitle" ) );
					return null;
				}
				else
				{
					excelWorkbookObj = GetUserSelectedWorkbook( excelApplications );
				}

                // A null workbook means the user cancelled the choice, so no wrapper is created.
                return excelWorkbookObj == null ? null : new ExcelWorkbookWrapper( ref excelWorkbookObj , ref appSettings );
			}
			finally
			{
				excelWorkbookObj = null;
			}
		}

		#endregion

		#region Static private methods

		/// <summary>
		/// Gets a List of Excel Application Objects from the Running Object Table
		/// </summary>
		/// <returns>The Excel Application Objects</returns>
		static ArrayList GetExcelApplications()
		{
			IRunningObjectTable rot = null;
			IEnumMoniker enumMoniker = null;
			IMoniker[] monikers = new IMoniker[1];

			object comObject = null;
			object applicationObject = null;

			ArrayList excelApplications = new ArrayList();

			try
			{
				GetRunningObjectTable( 0, out rot );

				rot.EnumRunning( out enumMoniker );
				enumMoniker.Reset();

				// Next returns 0 (S_OK) only while it fetches the single requested moniker, so the
				// loop ends when the table is exhausted.
				while( enumMoniker.Next( 1 , monikers , IntPtr.Zero ) == 0 )
				{
					IBindCtx bindCtx;
					CreateBindCtx( 0 , out bindCtx );

					rot.GetObject( monikers[0] , out comObject );
					bindCtx.ReleaseBoundObjects();

					try
					{
						// Get the application object from the comObject
						applicationObject = comObject.GetType().InvokeMember( "Application" , BindingFlags.GetProperty , null , comObject , null );

						// Check if we have got an Excel Application by trying to
						// get the workbooks from that Application object
						object workbooks = applicationObject.GetType().InvokeMember( "Workbooks" , BindingFlags.GetProperty , null , applicationObject , null );

						// Ensure only unique excel applications
						if( !excelApplications.Contains( applicationObject ) ) excelApplications.Add( applicationObject );

						monikers[0] = null;
						comObject = null;

					}
					catch( COMException )
					{
						monikers[0] = null;
						comObject = null;
						continue;
					}
					catch( TargetInvocationException )
					{
						monikers[0] = null;
						comObject = null;
						continue;
					}
					catch( MissingMethodException )
					{
						monikers[0] =  null;
						comObject = null;
						continue;
					}
				}

				return excelApplications;
			}
			catch( Exception err )
			{
                // A failure while enumerating shows an error but still returns the applications
                // collected so far.
                MessageBox.Show( ( string )CAResourceManager.Instance.GetResource( "CrimeAnalyst", "ErrorMessage" ) + " " + ( string )CAResourceManager.Instance.GetResource( "CrimeAnalyst", "ShortTitle" ) + ".\n" + err.ToString() , ( string )CAResourceManager.Instance.GetResource( "CrimeAnalyst", "ShortTitle" ) );
				return excelApplications;
			}
			finally
			{
				// release enumerators
				rot = null;
				enumMoniker = null;
				monikers = null;

				comObject = null;
				applicationObject = null;
			}
		}

		/// <summary>
		/// Displays a list of the workbooks belonging to the selected Excel Application
		/// </summary>
		/// <param name="excelApplications">The Excel Application Objects</param>
		/// <returns>The Excel Workbook</returns>
		static object GetUserSelectedWorkbook( ArrayList excelApplications )
		{
			ListDictionary workbooks = new ListDictionary();
			string workbookName;
			int workbookCount;
			object workbook;
			object workbooksObject;

			try
			{
				foreach( object excelApplication in excelApplications )
				{
					workbooksObject = excelApplication.GetType().InvokeMember( "Workbooks" , BindingFlags.GetProperty , null , excelApplication , null );
					workbookCount = Convert.ToInt32( workbooksObject.GetType().InvokeMember( "Count" , BindingFlags.GetProperty , null , workbooksObject , null ) );

					// Create a dummy array
					object[] parameters = new object[1];

					if( workbookCount > 0 )
					{
						// Index at 1 - Excel Collections are 1 based
						for( int workbookIndex = 1 ; workbookIndex <= workbookCount ; workbookIndex++ )
						{
							// Create a table of name of workbook => reference for the list
							parameters[0] = workbookIndex;
							workbook = workbooksObject.GetType().InvokeMember( "Item" , BindingFlags.GetProperty , null , workbooksObject , parameters );
							workbookName = workbook.GetType().InvokeMember( "Name" , BindingFlags.GetProperty , null , workbook , null ).ToString();

							// Add up the workbook name to the list - throw out the personal.xls
							if( workbookName != "PERSONAL.XLS" ) workbooks.Add( workbookName , workbook );
						}
					}

					// The parameters array needs to be initialized for each new usage
					// otherwise the old values keep on hanging around. Hence parameters
					// is recreated within the outer loop
				}

				// We have a list of workbook names
				string[] workbookNames = new string[workbooks.Count];
				workbooks.Keys.CopyTo( workbookNames , 0 );

				// Display a select box
				if( workbooks.Count > 1 )
				{
                    int selectedIndex = MessageBoxSelect.Show( ( string )CAResourceManager.Instance.GetResource( c_resources, "Workbook" ), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst","ShortTitle"),(System.Drawing.Icon)CAResourceManager.Instance.GetResource(c_resources, "FunctionIcon"), workbookNames);
					if( selectedIndex != - 1 )// if not cancel pressed
					{
						return workbooks[workbookNames[selectedIndex]];
					}
					else
					{
						return null;
					}
				}
				else
				{
					// Default to return the workbook - it's the only one
					return workbooks[workbookNames[0]];
				}
			}
			finally
			{
				// Clear only empties the lookup dictionary; the workbook returned in the try block
				// is unaffected.
				workbooks.Clear();
				workbooksObject = null;
				workbook = null;
			}
		}

		#endregion

        #region Class Members

        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        #endregion
	}
}
