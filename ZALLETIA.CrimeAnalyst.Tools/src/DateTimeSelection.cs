using System;
using System.Collections;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Tools
{
	/// <summary>
	/// The DateTimeSelection class provides a means of returning a selected Date or Time 
	/// </summary>
	public class DateTimeSelection
    {
        #region Constructors

        /// <summary>
        /// Class Constructor for DateTimeSelection.
        /// </summary>
        /// <param name="appSettings">CAApplicationSettings Object</param>
        public DateTimeSelection( CAApplicationSettings appSettings )
		{
            _appSettings = appSettings;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Gets An Active Time Selection Point
        /// </summary>
        /// <param name="cursor">A Cursor</param>
        /// <param name="selectionSet">A Selection Set</param>
        /// <param name="dateFieldTypes">Date Field Types</param>
        /// <param name="dateFieldIndexes">Date Field Indexes</param>
        /// <param name="searchParams">Search Params</param>
        /// <param name="searchValues">Search Date Parameters</param>
        public void GetSelectionDateTime( ICursor cursor , ref ISelectionSet selectionSet , DateFieldTypes dateFieldTypes , DateFieldIndexes dateFieldIndexes , DateSearchParameters searchParams , DateSearchValues searchValues )
		{
			IRow row = null;

			try
			{
                // -1 marks each format index as not yet detected. GetRecordValues may fill them in
                // and reuses them for later rows, which is why they are passed by ref.
                DateFormatIndexes dateFormatIndexes = new DateFormatIndexes();
                dateFormatIndexes.dateFormatIndex = -1;
                dateFormatIndexes.dateTimeFormatIndex = -1;
                dateFormatIndexes.timeFormatIndex = -1;

				// Create an Array
				ArrayList ids = new ArrayList();

                row = cursor.NextRow();
                while( row != null )
                {
                    DateTimeRecordValues recordValues;

                    // Check for any errors on this row - no rows should throw an
                    // error at this point as they have been checked before
                    if( CADateTimeUtility.GetRecordValues(ref row , ref _appSettings, dateFieldTypes, dateFieldIndexes, searchParams, ref dateFormatIndexes, out recordValues) )
                    {
                        if( CADateTimeUtility.CheckDateTime( recordValues, searchParams, searchValues ) )
                        {
                            ids.Add( row.OID );
                        }
                    }
                    row = cursor.NextRow();
                }

				if( ids.Count > 0 )
				{
					// ArrayList holds boxed values, so ToArray with typeof(Int32) produces the
					// int[] that AddList needs. The Count check above keeps featureIDs[0] valid.
					int[] featureIDs = ( int[] ) ids.ToArray( typeof( Int32 ) );
					// The IDs are added to the existing selection set, so the caller is
					// responsible for clearing it first if a fresh selection is wanted.
					selectionSet.AddList( ids.Count , ref featureIDs[0] );
				}
			}
			finally
			{
				row = null;
			}
		}

        #endregion
        #region Class Members

        private CAApplicationSettings _appSettings;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        #endregion
    }
}
