using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;


namespace ZALLETIA.CrimeAnalyst.Core
{
    [System.Runtime.InteropServices.ComVisible(false)]
	/// <summary>
	/// Summary description for CADateTimeUtility.
	/// </summary>
	public class CADateTimeUtility
	{   
		/// <summary>
		/// Marks that no format has been matched or cached yet. Every valid cached index is above
		/// it.
		/// </summary>
		static int c_formatIndexUnknown = -1;
        private static readonly ArrayList _timeFormatsToPad;

		public static int FormatIndexUnknown
		{
			get
			{
				return c_formatIndexUnknown;
			}
		}

		/// <summary>
		/// Parses a date string with the configured date formats. dateFormatIndex is a cache shared
		/// across calls: it is tried first, and on a miss it is replaced by the first format that
		/// matches. Throws FormatException when no format matches, and the index is then left at
		/// FormatIndexUnknown.
		/// </summary>
		public static DateTime FindDateIndex(string dateValue, ref int dateFormatIndex, ref CAApplicationSettings appSettings)
		{
			DateTime tmpDateTime = new DateTime();
			
			//If index for date format has been cached
			if (dateFormatIndex > c_formatIndexUnknown)
			{
				try
				{
					// The parse uses the invariant culture so the result does not depend on the
					// machine's regional settings.
					tmpDateTime = DateTime.ParseExact(dateValue, appSettings.DateFormats[dateFormatIndex].ToString(), CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					// The value is resetting here, so a column that mixes formats leads to a full
					// search for the record that differs, and the new match is cached for later
					// rows.
					dateFormatIndex = c_formatIndexUnknown; //not in the cached format, now need to find the correct format
				}
			}

			//If index for date format has NOT been cached
			if (dateFormatIndex <= c_formatIndexUnknown)
			{
				for (int i = 0; i < appSettings.DateFormats.Count; i++)
				{
					try
					{
						tmpDateTime = DateTime.ParseExact(dateValue, appSettings.DateFormats[i].ToString(), CultureInfo.InvariantCulture);
						// The index is set only after ParseExact succeeds, so a failed try never
						// leaves a stale index behind.
						dateFormatIndex = i;
					}
					catch(FormatException)
					{
						//Try next format, but keep in flow here...						
						continue;
					}
					//Format matched...break out of loop and end flow...
					break;
				}

				if (dateFormatIndex <= c_formatIndexUnknown)
				{
					//Format not found....error.
					string message = String.Format("{0} could not be parsed using configured date formats.", dateValue);
					throw new FormatException(message);
				}
			}

			return tmpDateTime;
		}

		/// <summary>
		/// Works the same way as FindDateIndex, but uses TimeFormats and ParseTimeUsingFormat so
		/// that short hour values get padded.
		/// </summary>
		public static DateTime FindTimeIndex(string dateValue, ref int timeFormatIndex, ref CAApplicationSettings appSettings)
		{
			DateTime tmpDateTime = new DateTime();
			
			//If index for time format has been cached
			if (timeFormatIndex > c_formatIndexUnknown)
			{
				try
				{
					tmpDateTime = ParseTimeUsingFormat(dateValue, appSettings.TimeFormats[timeFormatIndex].ToString());
				}
				catch (FormatException)
				{
					timeFormatIndex = c_formatIndexUnknown; //not in the cached format, now need to find the correct format
				}
			}

			//If index for time format has NOT been cached
			if (timeFormatIndex <= c_formatIndexUnknown)
			{
				for (int i = 0; i < appSettings.TimeFormats.Count; i++)
				{
					try
					{
						tmpDateTime = ParseTimeUsingFormat(dateValue, appSettings.TimeFormats[i].ToString());
						timeFormatIndex = i;
					}
					catch(FormatException)
					{
                        //Try next format, but keep in flow here...						
						continue;
					}
                    //Format matched...break out of loop and end flow...
					break;
				}

				if (timeFormatIndex <= c_formatIndexUnknown)
				{
					//Format not found....error.
					string message = String.Format("{0} could not be parsed using configured time formats.", dateValue);
					throw new FormatException(message);
				}
			}

			return tmpDateTime;
		}

        /// <summary>
        /// These hour-only formats need zero-padding before ParseExact, because inputs such as "7"
        /// or "930" come without a leading zero.
        /// </summary>
        static CADateTimeUtility()
        {
            _timeFormatsToPad = new ArrayList();
            _timeFormatsToPad.Add("HH");
            _timeFormatsToPad.Add("HHmm");
        }

        /// <summary>
        /// Parses a time-of-day string. The date part of the result is today's date and should be
        /// ignored. On failure it throws FormatException, with the value and the format in the
        /// message and the original exception kept as the inner one.
        /// </summary>
        public static DateTime ParseTimeUsingFormat(string timeValue,
                                                    string timeFormat)
        {
            // "H" is swapped for "HH" so the padding step below applies to it. Example: "7" is
            // padded to "07".
            if (timeFormat == "H") // unpadded hours
            {
                // ParseExact can mangle this value unless we use an alternative format specifier with a leading 0.   
                timeFormat = "HH";
            }
                            
            if (_timeFormatsToPad.Contains(timeFormat))
            {
                    timeValue = timeValue.Trim();
                    // The format may require a leading 0, eg "H" rather than "HH", so make sure it's there.
                    if (timeValue.Length < timeFormat.Length)
                    {
                        // Example: "930" with "HHmm" becomes "0930", which parses as 09:30.
                        timeValue = timeValue.PadLeft(timeFormat.Length, '0');
                    }
            }                                          

            try
            {
                return DateTime.ParseExact(timeValue,
                                           timeFormat,
                                           CultureInfo.InvariantCulture);
            } 
            catch(FormatException ex)
            {
                string message = String.Format("{0} could not be parsed using format: {1}", timeValue, timeFormat);
                throw new FormatException(message, ex);
            }
        }

		/// <summary>
		/// Works the same way as FindDateIndex, but with the combined DateTimeFormats list and its
		/// own cached index.
		/// </summary>
		public static DateTime FindDateTimeIndex(string dateValue, ref int dateTimeFormatIndex, ref CAApplicationSettings appSettings)
		{
			DateTime tmpDateTime = new DateTime();
			
			//If index for date format has been cached
			if (dateTimeFormatIndex > c_formatIndexUnknown)
			{
				try
				{
					tmpDateTime = DateTime.ParseExact(dateValue, appSettings.DateTimeFormats[dateTimeFormatIndex].ToString(), CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					dateTimeFormatIndex = c_formatIndexUnknown; //not in the cached format, now need to find the correct format
				}
			}

			//If index for date format has NOT been cached
			if (dateTimeFormatIndex <= c_formatIndexUnknown)
			{
				for (int i = 0; i < appSettings.DateTimeFormats.Count; i++)
				{
					try
					{
						tmpDateTime = DateTime.ParseExact(dateValue, appSettings.DateTimeFormats[i].ToString(), CultureInfo.InvariantCulture);
						dateTimeFormatIndex = i;
					}
					catch(FormatException)
					{
						//Try next format, but keep in flow here...						
						continue;
					}
					//Format matched...break out of loop and end flow...
					break;
				}

				if (dateTimeFormatIndex <= c_formatIndexUnknown)
				{
					//Format not found....error.
					string message = String.Format("{0} could not be parsed using configured date/time formats.", dateValue);
					throw new FormatException(message);
				}
			}

			return tmpDateTime;
		}

		/// <summary>
		/// A record qualifies only if it passes every check that is enabled. The order is date or
		/// date-time range, then time window, then weekday. Each later check runs only when the
		/// earlier ones passed.
		/// </summary>
		public static bool CheckDateTime(DateTimeRecordValues dateTimeRecordValues, DateSearchParameters searchParameters, DateSearchValues searchValues)
		{
			//************************************************
			//Check seperation - ranging
			//************************************************
			bool qualified = true;
			if (searchParameters.checkByDate)
			{
				if (!searchParameters.checkByDateTimes)
				{
					//Check dates only
					if (!CheckDateOnly(dateTimeRecordValues, searchValues, searchParameters.rangeDate))
					{
						qualified = false;
					}
				}
				else
				{
					//Check continuous dateTimes
					//Note: record's date range can encompass user's searchDateTime range.
					if (!CheckContinuousTime(dateTimeRecordValues, searchValues, searchParameters.seperateDateTime, searchParameters.rangeDate, searchParameters.checkByDateTimes))
					{
						qualified = false;
					}
				}
			}


			//************************************************
			//Check Time
			//************************************************
			bool timeQualified = true;
			if (qualified)
			{
				if (searchParameters.checkByTime)
				{
					if (!CheckTimeWindow(dateTimeRecordValues, searchValues))
					{
						timeQualified = false;
					}
				}
			}

			//************************************************
			//Check seperation - weeks
			//************************************************
			bool weekQualified = true;
			if (qualified)
			{
				//Proceed with week
				if (timeQualified)
				{
					if (searchParameters.checkByWeek)
					{
						if (!CheckWeek(dateTimeRecordValues, searchValues.searchDays))
						{
							weekQualified = false;
						}
					}
				}
			}
			//************************************************
			//Return result
			//************************************************
			if (qualified & timeQualified & weekQualified)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A single date must fall inside the search range, or equal searchFromDate when rangeDate
		/// is false. A from/to pair qualifies when the two ranges overlap (ranged), or when it
		/// covers searchFromDate (not ranged). A record with no from-date never qualifies.
		/// </summary>
		private static bool CheckDateOnly(DateTimeRecordValues dateTimeRecordValues, DateSearchValues dateSearchValues, bool rangeDate)
		{
			bool qualified = false;

			//IF fromDate is not null AND toDate is null
			if (dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull)
			{
				if (rangeDate)
				{
					if (dateTimeRecordValues.fromDate.Date.CompareTo(dateSearchValues.searchFromDate.Date) >= 0 
						& dateTimeRecordValues.fromDate.Date.CompareTo(dateSearchValues.searchToDate.Date) <= 0)
					{
						qualified = true;
					}
				}
				else
				{
					//Same date...
					if (dateTimeRecordValues.fromDate.Date.CompareTo(dateSearchValues.searchFromDate.Date) == 0)
					{
						qualified = true;
					}
				}
			}
				//OTHERWISE fromDate is not null AND toDate is not null
			else if (dateTimeRecordValues.fromDateNotNull & dateTimeRecordValues.toDateNotNull)
			{
				if (rangeDate)
				{
					// Two ranges overlap unless one ends before the other starts. The negation
					// keeps touching end dates as a match.
					if (!(dateSearchValues.searchToDate.Date.CompareTo(dateTimeRecordValues.fromDate.Date) < 0 
						| dateSearchValues.searchFromDate.Date.CompareTo(dateTimeRecordValues.toDate.Date) > 0))
					{
						qualified = true;
					}
				}
				else
				{
					if (dateTimeRecordValues.fromDate.Date.CompareTo(dateSearchValues.searchFromDate.Date) <= 0 
						& dateTimeRecordValues.toDate.Date.CompareTo(dateSearchValues.searchFromDate.Date) >= 0)
					{
						qualified = true;
					}
				}
			}
			return qualified;
		}


        /// <summary>
        /// Evaluates if a record's date/time fall within user specified continuous time duration 
        /// </summary>
        /// <param name="dateTimeRecordValues"></param>
        /// <param name="dateSearchValues"></param>
        /// <param name="separateDateTimes"></param>
        /// <param name="checkRangeDate"></param>
        /// <param name="checkTimes"></param>
        /// <returns></returns>
        /// <remarks>
        //Within Continuous = [DateRangeFrom TO DateRangeTo]
        //Start    = |-------|  |  |-------|
        //End      |  |-------|  |-------|
        //Value    |     <>     |     <>     |        |     <>     |       |     <>     |  |  |     <>     |  |     <>     |  |     <>     |
        //Result      false           true              false            false             false            true 
        /// </remarks>
		private static bool CheckContinuousTime(DateTimeRecordValues dateTimeRecordValues, DateSearchValues dateSearchValues,
			bool separateDateTimes, bool checkRangeDate, bool checkTimes)
		{
			bool qualified = false;
			DateTime dateTimeValFrom = dateTimeRecordValues.fromDate;
			DateTime dateTimeValTo = dateTimeRecordValues.toDate;

			if (separateDateTimes)
			{
				if (dateTimeRecordValues.fromTimeNotNull)
				{
					dateTimeValFrom = new DateTime(
						dateTimeRecordValues.fromDate.Year,
						dateTimeRecordValues.fromDate.Month,
						dateTimeRecordValues.fromDate.Day,
						dateTimeRecordValues.fromTime.Hours,
						dateTimeRecordValues.fromTime.Minutes,
                        0);
				}
				if (dateTimeRecordValues.toTimeNotNull)
				{
					dateTimeValTo = new DateTime(
						dateTimeRecordValues.toDate.Year,
						dateTimeRecordValues.toDate.Month,
						dateTimeRecordValues.toDate.Day,
						dateTimeRecordValues.toTime.Hours,
						dateTimeRecordValues.toTime.Minutes,
                        0);
				}
			}
            

			//IF value's fromDate is NOT null AND toDate IS null
			if (dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull)
			{
				if(checkRangeDate | checkTimes)
				{
					if (dateTimeValFrom.CompareTo(dateSearchValues.searchFromDateComb) >= 0 &
						dateTimeValFrom.CompareTo(dateSearchValues.searchToDateComb) <= 0)
					{
						qualified = true;
					}
				}
					//Same dateTimes...
				else if (dateTimeValFrom.CompareTo(dateSearchValues.searchFromDateComb) == 0)
				{
					qualified = true;
				}
			}
				//OTHERWISE fromDate and to date are not null
			else if (dateTimeRecordValues.fromDateNotNull & dateTimeRecordValues.toDateNotNull)
			{
				// The same overlap test as CheckDateOnly, but at date-time precision. Shared end
				// points count as a match.
				if (!(dateSearchValues.searchToDateComb.CompareTo(dateTimeValFrom) < 0 
					| dateSearchValues.searchFromDateComb.CompareTo(dateTimeValTo) > 0))
				{
					qualified = true;
				}
			}
			return qualified;
		}

		//Sunrise/Sunset to Midnight      |---------------------|        |
		//Sunrise/Sunset to Sunrise/Sunset|---------------------|        |
		//3pm to 7am                      |----------|   |-------|        |  |
		//8pm to 10pm                     |   |---------------|        |  |
		//8pm to 4am                      |---|                |   |----|  |
		//11pm to 2am                     |---|            |---|  |--|    |
		private static bool CheckTimeWindow(DateTimeRecordValues dateTimeRecordValues, DateSearchValues searchValues)
		{
			bool qualified = false;

			//Get time only
			TimeSpan recordValueFromTime = dateTimeRecordValues.fromDate.TimeOfDay;
			TimeSpan recordValueToTime = dateTimeRecordValues.toDate.TimeOfDay;

			//Both fromDate and toDate are not null
			if (dateTimeRecordValues.fromDateNotNull & dateTimeRecordValues.toDateNotNull)
			{
				// Example: 1 Mar 22:00 to 2 Mar 23:00 is 25 hours, so it matches whatever the
				// window is.
				TimeSpan diffTS = dateTimeRecordValues.toDate.Subtract(dateTimeRecordValues.fromDate);
				//IF the difference in dates is over 24 hours, return true here
				if (diffTS.TotalHours >= 24)
				{
					qualified = true;
				}
					//OTHERWISE the record's from date is earlier than the to date...
				else if (recordValueFromTime.CompareTo(recordValueToTime) <= 0)
				{
					//Check if search fromtime is earlier than search totime
					if (searchValues.searchFromTime.CompareTo(searchValues.searchToTime) <= 0)
					{
						//Example:
						//3pm to 7am   |----------|
						//Check if search fromtime to search totime check withing the record from/to window
						//Result     |  |---------------|  |
						//First part makes sure the search to/from times are both after the record from time
						//Second part makes sure the search to/from times are both before the record to time
						if (!(searchValues.searchFromTime.CompareTo(recordValueFromTime) < 0 & searchValues.searchToTime.CompareTo(recordValueFromTime) < 0 
							| searchValues.searchFromTime.CompareTo(recordValueToTime) > 0 & searchValues.searchToTime.CompareTo(recordValueToTime) > 0))
						{
							qualified = true;
						}
					}
						//Cross midngiht...search from time is later than search to time...(cross mindnight)
					else if(!(searchValues.searchFromTime.CompareTo(recordValueFromTime) < 0 & TimeSpan.Parse("23:59:59").CompareTo(recordValueFromTime) < 0 
						| searchValues.searchFromTime.CompareTo(recordValueToTime) > 0 & TimeSpan.Parse("23:59:59").CompareTo(recordValueToTime) > 0) 
						| !(TimeSpan.Parse("00:00:00").CompareTo(recordValueFromTime) < 0 & searchValues.searchToTime.CompareTo(recordValueFromTime) < 0 
						| TimeSpan.Parse("00:00:00").CompareTo(recordValueToTime) > 0 & searchValues.searchToTime.CompareTo(recordValueToTime) > 0))
					{
						qualified = true;
					}
				}
				else
				{
					//***********************************************************************
					//If search fromtime and search totime don't fall within record from time 
					//and record to time...return false
					//Example...
					//Search: searchFromTime     9am
					//        searchToTime       3pm
					//Record: recordFromDate     1pm
					//        recordToDate       5pm
					//***********************************************************************
					// Search is afternoon to morning... |----------|   |-------|       |  |
					// Search is morning to afternoon    |     |----------|          |  |
					//searchFromTime is later than searchToTime, so search is afternoon to morning
					//Example...
					//Search: searchFromTime     9pm
					//        searchToTime       3am
					//Record: recordFromDate     12pm
					//        recordToDate       7am
					
					if (searchValues.searchFromTime.CompareTo(searchValues.searchToTime) > 0)
					{
						qualified = true;
					}
					//From and to date are not null, so just checking time...
					//Example...
					//Search: searchFromTime     3pm
					//        searchToTime       8am
					//Record: recordFromDate                    10pm
					//        recordToDate                                    7am

					else if (recordValueFromTime.CompareTo(searchValues.searchToTime) <= 0 | recordValueToTime.CompareTo(searchValues.searchFromTime) >= 0)
					{
						qualified = true;
					}
				}
			}

			//fromDate not null BUT toDate is null
			if (dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull && dateTimeRecordValues.fromTimeNotNull)
			{
				//Search: searchFromTime     9am
				//        searchToTime       3am
				//Record: recordFromDate     12pm
				if (searchValues.searchFromTime.CompareTo(searchValues.searchToTime) <= 0)
				{
					if (recordValueFromTime.CompareTo(searchValues.searchFromTime) >= 0 
						& recordValueFromTime.CompareTo(searchValues.searchToTime) <= 0)
					{
						qualified = true;
					}
				}
				//Search is afternoon to morning... |----------|   |-------|       |  |
				else if(recordValueFromTime.CompareTo(searchValues.searchFromTime) >= 0 
					& recordValueFromTime.CompareTo(TimeSpan.Parse("23:59:59")) <= 0 
					| recordValueFromTime.CompareTo(TimeSpan.Parse("00:00:00")) >= 0 & recordValueFromTime.CompareTo(searchValues.searchToTime) <= 0)
				{
					qualified = true;
				}
			}
			return qualified;
		}

		
		/// <summary>
		/// A single day, or from and to dates on the same calendar day, is checked directly. A
		/// longer range matches if any day it covers is in searchDays.
		/// </summary>
		private static bool CheckWeek(DateTimeRecordValues dateTimeRecordValues, System.Collections.Generic.List<DayOfWeek> searchDays)
		{
			bool qualified = false;
			DayOfWeek recordDay1;
			DayOfWeek recordDay2;
			TimeSpan diffTS = dateTimeRecordValues.toDate.Subtract(dateTimeRecordValues.fromDate);

			if (!dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull)
			{
				qualified = false;
			}
			else if (dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull | dateTimeRecordValues.toDate.ToShortDateString() == dateTimeRecordValues.fromDate.ToShortDateString())
			{
				//Check if fromDate day falls within the search days collection
				recordDay1 = dateTimeRecordValues.fromDate.DayOfWeek;
				if (searchDays.Contains(recordDay1))
				{
					qualified = true;
				}
			}
			else if (dateTimeRecordValues.fromDateNotNull & dateTimeRecordValues.toDateNotNull)
			{
				//Check to see if user is using more than 7 days...just return true
				if (diffTS.Days > 7)
				{
					qualified = true;
				}

				//Loop through range...
				recordDay1 = dateTimeRecordValues.fromDate.DayOfWeek;
				recordDay2 = dateTimeRecordValues.toDate.DayOfWeek;
				bool stop = false;
				DateTime tmpDTDay = dateTimeRecordValues.fromDate;
				while (!stop)
				{
					if (searchDays.Contains(recordDay1))
					{
						qualified = true;
						break;
					}
					//advance a day
					if (tmpDTDay.Date >= dateTimeRecordValues.toDate.Date)
					{
						stop = true;
					}
					tmpDTDay = tmpDTDay.AddDays(1);
					recordDay1 = tmpDTDay.DayOfWeek;
				}
			}

			return qualified;
		}

		/// <summary>
		/// Combines the weekday and time-window checks. A record qualifies if some day it covers is
		/// a search day and the part of the record on that day hits the time window.
		/// </summary>
		public static bool CheckTimeWindowOnDays(DateTimeRecordValues dateTimeRecordValues, DateSearchParameters searchParameters, DateSearchValues searchValues)
		{
			bool qualified = false;
			DayOfWeek recordDay1;
			DayOfWeek recordDay2;
			TimeSpan diffTS = dateTimeRecordValues.toDate.Subtract(dateTimeRecordValues.fromDate);

			//If neither time fields are not null
			if (!dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull)
			{
				qualified = false;
			}
				//If both fields are the same day...
			else if (dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull | dateTimeRecordValues.toDate.ToShortDateString() == dateTimeRecordValues.fromDate.ToShortDateString())
			{
				//Check if fromDate day falls within the search days collection
				recordDay1 = dateTimeRecordValues.fromDate.DayOfWeek;
				if (searchValues.searchDays.Contains(recordDay1))
				{
					qualified = CheckTimeWindow(dateTimeRecordValues, searchValues);
				}
			}
			else if (dateTimeRecordValues.fromDateNotNull & dateTimeRecordValues.toDateNotNull)
			{
				//Check to see if user is using more than 7 days...just return true
				if (diffTS.Days > 7)
				{
					qualified = true;
				}

				//Loop through range...
				recordDay1 = dateTimeRecordValues.fromDate.DayOfWeek;
				recordDay2 = dateTimeRecordValues.toDate.DayOfWeek;
				DateTime tmpRecordFromDateTime = dateTimeRecordValues.fromDate;
				bool stop = qualified;
				while (!stop)
				{
					if (searchValues.searchDays.Contains(recordDay1))
					{
						//if on the first day, set day's record toTime to be end of day...basically ignoring toTime.
						if (dateTimeRecordValues.fromDate == tmpRecordFromDateTime) //first day
						{
							// DateTimeRecordValues is copied by value here (so it must be a struct
							// for the original to stay unchanged). The first day is clipped to run
							// from the record's start until 23:59:59.
							DateTimeRecordValues firstDayValues = dateTimeRecordValues;
							firstDayValues.toDateTime = new DateTime(firstDayValues.fromDateTime.Year, firstDayValues.fromDateTime.Month, firstDayValues.fromDateTime.Day, 23, 59, 59);
							firstDayValues.toDate = new DateTime(firstDayValues.fromDateTime.Year, firstDayValues.fromDateTime.Month, firstDayValues.fromDateTime.Day, 23, 59, 59);
							firstDayValues.toTime = new TimeSpan(23,59,59);
							qualified = CheckTimeWindow(firstDayValues, searchValues);
						}
						else if (tmpRecordFromDateTime.Date == dateTimeRecordValues.toDate.Date)
						{
							//if on the last day, set day's record from date to be beginning of day...basically ignoring fromTime.
							DateTimeRecordValues lastDayValues = dateTimeRecordValues;
							// The last day is clipped to run from 00:00 until the record's end
							// time.
							lastDayValues.fromDateTime = new DateTime(lastDayValues.toDateTime.Year, lastDayValues.toDateTime.Month, lastDayValues.toDateTime.Day, 00, 00, 00);
							lastDayValues.fromDate = new DateTime(lastDayValues.toDateTime.Year, lastDayValues.toDateTime.Month, lastDayValues.toDateTime.Day, 00, 00, 00);
							lastDayValues.fromTime = new TimeSpan(0,0,0);							
							qualified = CheckTimeWindow(lastDayValues, searchValues);
						}
						else
						{
							// A day fully inside the record covers every time of day, so it always
							// matches the window.
							qualified = true;
						}
					}
					//advance a day
					if (tmpRecordFromDateTime.Date >= dateTimeRecordValues.toDate.Date)
					{
						stop = true;
					}					
					tmpRecordFromDateTime = tmpRecordFromDateTime.AddDays(1);
					recordDay1 = tmpRecordFromDateTime.DayOfWeek;
					if (qualified)
					{
						break;
					}
					
				}
			}

			return qualified;
		}

		/// <summary>
		/// Matches records that touch searchValues.month/day in any year. A span of 365 days or
		/// more is accepted at once, except for 29 February, which still needs a leap year inside
		/// the span.
		/// </summary>
		public static bool CheckDayOfYear(DateTimeRecordValues dateTimeRecordValues, DateSearchValues searchValues)
		{
			bool qualified = false;
			TimeSpan diffTS = dateTimeRecordValues.toDate.Subtract(dateTimeRecordValues.fromDate);

			//If neither time fields are not null
			if (!dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull)
			{
				qualified = false;
			}
				//If both fields are the same day...
			else if (dateTimeRecordValues.fromDateNotNull & !dateTimeRecordValues.toDateNotNull | dateTimeRecordValues.toDate.ToShortDateString() == dateTimeRecordValues.fromDate.ToShortDateString())
			{
				if (dateTimeRecordValues.fromDate.Day == searchValues.day & dateTimeRecordValues.fromDate.Month == searchValues.month)
				{
					qualified = true;
				}
			}
			else if (dateTimeRecordValues.fromDateNotNull & dateTimeRecordValues.toDateNotNull)
			{
				//If the record spans a year or more (and not searching for 29 February)...just return true
				if (!(searchValues.month == 2 & searchValues.day == 29) & diffTS.Days >= 365)
				{
					qualified = true;
				}

				if (qualified == false)
				{
					//Multiple year support...
					if (dateTimeRecordValues.fromDate.Year == dateTimeRecordValues.toDate.Year)
					{
						//Example...
						//fromDateTime = 3/29/2008 10:00
						//toDateTime   = 4/1/2008
						if ((searchValues.month == 2 & searchValues.day == 29) & DateTime.IsLeapYear(dateTimeRecordValues.fromDate.Year) | (searchValues.month != 2 | searchValues.day != 29))
						{
							//Create temp DateSearchValues
							DateSearchValues tmpSearchValues = new DateSearchValues();
							tmpSearchValues.searchFromDate = new DateTime(dateTimeRecordValues.fromDate.Year, searchValues.month, searchValues.day);
							qualified = CheckDateOnly(dateTimeRecordValues, tmpSearchValues, false);
						}
					}
					else
					{
						//Example...
						//1/1/2007 10:00
						//1/1/2008 10:00
						//Note: find if year within is true, then search for month/day combos
						if ((searchValues.month == 2 & searchValues.day == 29) & DateTime.IsLeapYear(dateTimeRecordValues.fromDate.Year) | 
							(searchValues.month != 2 | searchValues.day != 29))
						{
							//...query new date range here: 1/1/2007 - 12/31/2007
							DateTimeRecordValues tmpDateTimeRecValues = dateTimeRecordValues;
							tmpDateTimeRecValues.toDate = new DateTime(dateTimeRecordValues.fromDate.Year, 12, 31);
							tmpDateTimeRecValues.fromDateNotNull = true;
							tmpDateTimeRecValues.toDateNotNull = true;

							//Create temp DateSearchValues
							DateSearchValues tmpSearchValues = new DateSearchValues();
							tmpSearchValues.searchFromDate = new DateTime(dateTimeRecordValues.fromDate.Year, searchValues.month, searchValues.day);
							qualified = CheckDateOnly(tmpDateTimeRecValues, tmpSearchValues, false);
						}
						if (!qualified)
						{
							if ((searchValues.month == 2 & searchValues.day == 29) & DateTime.IsLeapYear(dateTimeRecordValues.toDate.Year) | 
								(searchValues.month != 2 | searchValues.day != 29))
							{
								//...query new date range here: 1/1/2008 - 12/31/2008
								DateTimeRecordValues tmpDateTimeRecValues = dateTimeRecordValues;
								// The to-year part is checked by clipping the record so it starts
								// on 1 January of its to-year.
								tmpDateTimeRecValues.fromDate = new DateTime(dateTimeRecordValues.toDate.Year, 1, 1);
								tmpDateTimeRecValues.fromDateNotNull = true;
								tmpDateTimeRecValues.toDateNotNull = true;

								//Create temp DateSearchValues
								DateSearchValues tmpSearchValues = new DateSearchValues();
								tmpSearchValues.searchFromDate = new DateTime(dateTimeRecordValues.toDate.Year, searchValues.month, searchValues.day);
								qualified = CheckDateOnly(tmpDateTimeRecValues, tmpSearchValues, false);
							}
						}
						if (!qualified)
						{
							if (searchValues.month == 2 & searchValues.day == 29)
							{
								//Here if searching for 2/29
								//Loop through years
								int numSearchYears = dateTimeRecordValues.fromDate.AddYears(1).Year; //no need to include the from or to years here, they're covered above...
								int numVals = dateTimeRecordValues.toDate.AddYears(-1).Year;
								for (int i = numSearchYears; i <= numVals; i++)
								{
									if (DateTime.IsLeapYear(i))
									{
										qualified = true;
										break;
									}
								}
							}
						}
					}
				}
			}
			return qualified;
		}

        /// <summary>
        /// Reads one row into dTRValues, taking date fields either as native dates or as text
        /// parsed with the cached format indexes. Returns false only when a time text fails to
        /// parse. A date text that fails to parse just marks that date as null.
        /// </summary>
        public static bool GetRecordValues(
            ref IRow row,
            ref CAApplicationSettings appSettings,
            DateFieldTypes dateFieldTypes,
            DateFieldIndexes dateFieldIndexes,
            DateSearchParameters searchParams, 
            ref DateFormatIndexes dateFormatIndexes, 
            out DateTimeRecordValues dTRValues)
        {
            dTRValues = new DateTimeRecordValues();

            //Set initial values
            dTRValues.fromDateNotNull = false;
            dTRValues.toDateNotNull = false;
            dTRValues.fromTimeNotNull = false;
            dTRValues.toTimeNotNull = false;


            //*******************
            //Get date values
            //*******************
            if (dateFieldTypes.dateFieldFD)
            {
                //From field is date type
                if (row.get_Value(dateFieldIndexes.fromDateFieldInd) != System.DBNull.Value)
                {
                    dTRValues.fromDate = (DateTime)row.get_Value(dateFieldIndexes.fromDateFieldInd);
                    dTRValues.fromDateNotNull = true;
                }
            }
            else
            {
                //From field is text type
                if (row.get_Value(dateFieldIndexes.fromDateFieldInd) != System.DBNull.Value)
                {
                    try
                    {
                        if (searchParams.seperateDateTime)
                        {
                            //Get fromDate
                            dTRValues.fromDate = CADateTimeUtility.FindDateIndex(
                                (string)row.get_Value(dateFieldIndexes.fromDateFieldInd),
                                ref dateFormatIndexes.dateFormatIndex,
                                ref appSettings);
                        }
                        else
                        {
                            //get fromDateTime
                            dTRValues.fromDate = CADateTimeUtility.FindDateTimeIndex(
                                (string)row.get_Value(dateFieldIndexes.fromDateFieldInd),
                                ref dateFormatIndexes.dateTimeFormatIndex,
                                ref appSettings);
                        }
                        dTRValues.fromDateNotNull = true;
                    }
                    catch(System.FormatException)
                    {
                        dTRValues.fromDateNotNull = false;
                    }
                }
            }
            // An index of -1 means there is no to-date field. toDate then copies fromDate, and the
            // check near the end marks the record as single-valued.
            if (dateFieldIndexes.toDateFieldInd != -1)
            {
                if (dateFieldTypes.dateFieldTD)
                {
                    if (row.get_Value(dateFieldIndexes.toDateFieldInd) != System.DBNull.Value)
                    {
                        dTRValues.toDate = (DateTime)row.get_Value(dateFieldIndexes.toDateFieldInd);
                        dTRValues.toDateNotNull = true;
                    }
                }
                else
                {
                    //To field is text type
                    if (row.get_Value(dateFieldIndexes.toDateFieldInd) != System.DBNull.Value)
                    {
                        try
                        {
                            if (searchParams.seperateDateTime)
                            {
                                //Get toDate
                                dTRValues.toDate = CADateTimeUtility.FindDateIndex(
                                    (string)row.get_Value(dateFieldIndexes.toDateFieldInd),
                                    ref dateFormatIndexes.dateFormatIndex,
                                    ref appSettings);
                            }
                            else
                            {
                                //get toDateTime
                                dTRValues.toDate = CADateTimeUtility.FindDateTimeIndex(
                                    (string)row.get_Value(dateFieldIndexes.toDateFieldInd),
                                    ref dateFormatIndexes.dateTimeFormatIndex,
                                    ref appSettings);
                            }
                            dTRValues.toDateNotNull = true;
                        }
                        catch(System.FormatException)
                        {
                            dTRValues.toDateNotNull = false;
                        }
                    }
                }
            }
            else
            {
                dTRValues.toDate = dTRValues.fromDate;
            }

            //*******************
            //Get time values
            //*******************
            if (searchParams.seperateDateTime)
            {
                //***************
                //Get from time
                //***************
                if (dateFieldTypes.dateFieldFT)
                {
                    //From time is date type
                    if (row.get_Value(dateFieldIndexes.fromTimeFieldInd) != System.DBNull.Value)
                    {
                        dTRValues.fromDateTime = (DateTime)row.get_Value(dateFieldIndexes.fromTimeFieldInd);
                        //Need to merge fromDate and fromDateTime here to make the following evaluations more straightforward
                        dTRValues.fromDate = new DateTime(
                            dTRValues.fromDate.Year,
                            dTRValues.fromDate.Month,
                            dTRValues.fromDate.Day,
                            dTRValues.fromDateTime.Hour,
                            dTRValues.fromDateTime.Minute,
                            0);
                        dTRValues.fromTimeNotNull = true;
                    }
                }
                else
                {
                    //From time is text
                    if (row.get_Value(dateFieldIndexes.fromTimeFieldInd) != System.DBNull.Value &&
                        ((string)row.get_Value(dateFieldIndexes.fromTimeFieldInd)).Trim() != ""
                        )
                    {
                        try
                        {
                            //Get time value
                            dTRValues.fromDateTime = CADateTimeUtility.FindTimeIndex(
                                (string)row.get_Value(dateFieldIndexes.fromTimeFieldInd),
                                ref dateFormatIndexes.timeFormatIndex,
                                ref appSettings);
                            //Need to merge fromDate and fromDateTime here to make the following evaluations more straightforward
                            dTRValues.fromDate = new DateTime(
                                dTRValues.fromDate.Year,
                                dTRValues.fromDate.Month,
                                dTRValues.fromDate.Day,
                                dTRValues.fromDateTime.Hour,
                                dTRValues.fromDateTime.Minute,
                                0);
                        }
                        catch(System.FormatException)
                        {
                            // A time that is present but unparseable rejects the whole row, which
                            // is stricter than how a bad date is handled.
                            return false;
                        }
                        dTRValues.fromTimeNotNull = true;
                    }
                }
                //***************
                //Get to time
                //***************
                if (dateFieldIndexes.toTimeFieldInd != -1)
                {
                    if (dateFieldTypes.dateFieldTT)
                    {
                        //To time is date type
                        if (row.get_Value(dateFieldIndexes.toTimeFieldInd) != System.DBNull.Value)
                        {
                            dTRValues.toDateTime = (DateTime)row.get_Value(dateFieldIndexes.toTimeFieldInd);
                            //Need to merge toDate and toDateTime here to make the following evaluations more straightforward
                            dTRValues.toDate = new DateTime(
                                dTRValues.toDate.Year,
                                dTRValues.toDate.Month,
                                dTRValues.toDate.Day,
                                dTRValues.toDateTime.Hour,
                                dTRValues.toDateTime.Minute,
                                0);
                            dTRValues.toTimeNotNull = true;
                        }
                    }
                    else
                    {
                        //To time is text
                        if (row.get_Value(dateFieldIndexes.toTimeFieldInd) != System.DBNull.Value &&
                            ((string)row.get_Value(dateFieldIndexes.toTimeFieldInd)).Trim() != ""
                            )
                        {
                            try
                            {
                                //Get time value
                                dTRValues.toDateTime = CADateTimeUtility.FindTimeIndex(
                                    (string)row.get_Value(dateFieldIndexes.toTimeFieldInd),
                                    ref dateFormatIndexes.timeFormatIndex,
                                    ref appSettings);
                                //Need to merge toDate and toDateTime here to make the following evaluations more straightforward
                                dTRValues.toDate = new DateTime(
                                    dTRValues.toDate.Year,
                                    dTRValues.toDate.Month,
                                    dTRValues.toDate.Day,
                                    dTRValues.toDateTime.Hour,
                                    dTRValues.toDateTime.Minute,
                                    0);
                            }
                            catch(System.FormatException)
                            {
                                return false;
                            }
                            dTRValues.toTimeNotNull = true;
                        }
                    }
                }
                if (dTRValues.fromDateNotNull)
                {
                    // fromTime is taken from fromDateTime, which holds the parsed time, or keeps
                    // its default of midnight when no time was read.
                    dTRValues.fromTime = dTRValues.fromDateTime.TimeOfDay;
                }
                if (dTRValues.toDateNotNull)
                {
                    dTRValues.toTime = dTRValues.toDateTime.TimeOfDay;
                    // toTimeNotNull is set from toDateNotNull even when no to-time field was read.
                    // toTime is then the default of 00:00.
                    dTRValues.toTimeNotNull = true;
                }
            }
            else
            {
                //Time is part of date...
                if (dTRValues.fromDateNotNull)
                {
                    dTRValues.fromTime = dTRValues.fromDate.TimeOfDay;
                    dTRValues.fromTimeNotNull = true;
                }
                if (dTRValues.toDateNotNull)
                {
                    dTRValues.toTime = dTRValues.toDate.TimeOfDay;
                    dTRValues.toTimeNotNull = true;
                }
            }
            //Not worrying about times for day of year functionality...forced to date only...
            if (searchParams.searchType == 6)
            {
                // Search type 6 drops the to-date when it equals the from-date. Boxing the
                // DateTime makes the null test always false.
                if ((object)dTRValues.toDate == null || dTRValues.toDate.CompareTo(dTRValues.fromDate) == 0)
                {
                    dTRValues.toDateNotNull = false;
                }
                else
                {
                    dTRValues.toDateNotNull = true;
                }
            }
            // A to-date equal to the from-date holds no more information, so the record is treated
            // as a single point in time.
            if (dTRValues.fromDate.CompareTo(dTRValues.toDate) == 0)
            {
                dTRValues.toDateNotNull = false;
            }

            // fromDateTime and toDateTime are rebuilt from the merged date and time parts so that
            // they agree with fromDate and toDate.
            if (dTRValues.fromDateNotNull)
            {
                dTRValues.fromDateTime = new DateTime(
                    dTRValues.fromDate.Year
                    , dTRValues.fromDate.Month
                    , dTRValues.fromDate.Day
                    , dTRValues.fromTime.Hours
                    , dTRValues.fromTime.Minutes
                    , dTRValues.fromTime.Seconds);
            }
            if (dTRValues.toDateNotNull)
            {
                dTRValues.toDateTime = new DateTime(
                    dTRValues.toDate.Year
                    , dTRValues.toDate.Month
                    , dTRValues.toDate.Day
                    , dTRValues.toTime.Hours
                    , dTRValues.toTime.Minutes
                    , dTRValues.toTime.Seconds);
            }

            return true;
        }

		/// <summary>
		/// Insert timestamp value into 24 hour segment
		/// </summary>
		/// <param name="dateTimeVal"></param>
		/// <param name="clockArray"></param>
		public static void PopulateSingleSegment(DateTime dateTimeVal, ref decimal[,] clockArray)
		{
            int tmpDay;
			// DayOfWeek numbers Sunday as 0, so Sunday is moved to the last column and every other
			// day shifts down by one to give a Monday-first layout.
			if (dateTimeVal.DayOfWeek == DayOfWeek.Sunday)
			{
				tmpDay = 6;
			}
			else
			{
				tmpDay = (int)dateTimeVal.DayOfWeek-1;
			}
			// Rows are hours 0-23 and columns are weekdays with Monday first, so the grid must be
			// at least 24 by 7. Example: Sunday 14:xx adds 1 to [14, 6], and Tuesday 03:xx adds 1
			// to [3, 1].
			clockArray[dateTimeVal.Hour, tmpDay] += 1;
		}

		/// <summary>
		/// Spread record over segments...
		/// </summary>
		/// <param name="fromDate"></param>
		/// <param name="toDate"></param>
		/// <param name="clockArray"></param>
		public static void PopulateSegmentRange(DateTime fromDate, DateTime toDate, ref decimal[,] clockArray)
		{
			// A reversed range adds nothing to the grid.
			if (fromDate.CompareTo(toDate) > 0)
			{
				return;
			}
			TimeSpan differenceTS = toDate.Subtract(fromDate);

			//Adjust to date if more than 7 days. We only want to spread individual events up to 1 week
            if (differenceTS.TotalDays >= 7)
            {
                // The spread is capped at seven days, so any longer span is counted as exactly one
                // full week from the start.
                toDate = fromDate.AddDays(7);
                differenceTS = toDate.Subtract(fromDate);
            }

			//Count the number of hours
			decimal numHours = Decimal.Floor(Convert.ToDecimal(differenceTS.TotalHours));
			
			//Count the number of minutes
			decimal numMinutes = Decimal.Floor(Convert.ToDecimal(differenceTS.TotalMinutes));
			// TotalMinutes covers the whole span, so the minutes already counted in whole hours
			// are removed, leaving the minutes past the last full hour. Example: 2h30m gives 150 -
			// 120 = 30.
			numMinutes -= 60 * numHours;

			//If there are no leftover minutes, decrement the main time variable...
			//this is so the initial record above isn't used when looking up segment key...
			if (numMinutes == 0 && numHours > 0 && fromDate.Minute == 0 && toDate.Minute == 0)
			{
				// An exact number of hours ends on an hour boundary, and that closing hour holds
				// no part of the event. Example: 13:00 to 15:00 gives numHours 1, so the weight is
				// 1/2 for each of the 13 and 14 slots.
				numHours -= 1;
			}

			decimal tmpIncrementValue;
			int tmpHour = 0;
			int tmpDay = 0;

			//If more hours
			if (numHours != 0)
			{
				//If end of hour index
				if (toDate.Minute == 0)
				{
                    // Every hour slot the event touches gets an equal share, so the shares add up
                    // to one event. The decimal division keeps the fraction rather than truncating
                    // it.
                    tmpIncrementValue = 1 / (numHours + 1);
					// A to-time on the hour is exclusive, so the last slot filled is the hour
					// before it. At midnight this wraps back to hour 23 of the previous day.
					tmpHour = toDate.Hour - 1;
					tmpDay = (int)toDate.DayOfWeek;
					if (tmpHour == -1)
					{
						tmpHour = 23;
						tmpDay -= 1;
						if (tmpDay == -1)
						{
							// The day values here are raw DayOfWeek numbers (Sunday = 0), not grid
							// columns, so stepping back from Sunday wraps to Saturday (6).
							tmpDay = 6;
						}
					}
				}
				else
				{
                    // The slots run from the start hour to the to-hour inclusive, e.g. 13:30-15:10
                    // touches 13, 14 and 15, so each gets a third.
                    tmpIncrementValue = 1 / (Decimal.Floor(Convert.ToDecimal(toDate.Subtract(fromDate.Date.AddHours(fromDate.Hour)).TotalHours)) + 1);
					tmpHour = toDate.Hour;
					tmpDay = (int)toDate.DayOfWeek;
				}
			}
			else
			{
				// A span shorter than the boundary rules above puts the whole weight into the
				// start hour alone.
				tmpIncrementValue = 1;
				tmpHour = fromDate.Hour;
				tmpDay = (int)fromDate.DayOfWeek;
			}

			int startHour = fromDate.Hour;
			int startDay = (int)fromDate.DayOfWeek;

			//Loop through the hours...
			bool stop = false;
			while (stop == false)
			{
				int day = 0;
                // The raw DayOfWeek number is mapped to a Monday-first column, the same way as in
                // PopulateSingleSegment.
                if (startDay == 0)
				{
					day = 6;
				}
				else
				{
					day = startDay-1;
				}
				clockArray[startHour, day] += tmpIncrementValue;
				// The loop stops only when it reaches the end slot exactly. The 7-day clamp above
				// keeps it from running more than one full week around the grid.
				if (startHour == tmpHour & startDay == tmpDay)
				{
					stop = true;
					break;
				}
				// The hour and day step together here, with DayOfWeek 6 (Saturday) wrapping to 0
				// (Sunday), so the walk can run past the end of a week.
				if (startHour >= 23)
				{
					if (startDay >= 6)
					{
						startDay = 0;
					}
					else
					{
						startDay += 1;
					}
					startHour = 0;
				}
				else
				{
					startHour += 1;
				}
			}
            
		}

		public static void AdjustFor24HourSpread(ref Nullable<DateTime> fromDateTime, ref Nullable<DateTime> toDateTime, bool singleEvents)
		{
			if (fromDateTime.HasValue & toDateTime.HasValue)
			{
				if (((DateTime)fromDateTime).CompareTo(toDateTime) == 0)
				{
					if (((DateTime)fromDateTime).TimeOfDay.Equals(TimeSpan.Zero))
					{
						// A single value at exactly midnight is read as a whole day, so the range
						// is stretched to 23:59:59 that same day.
						toDateTime = fromDateTime.Value.AddDays(1);
						toDateTime = toDateTime.Value.AddSeconds(-1);
					}
				}
				else
				{
					// A to-value at midnight is read as covering that whole day, so it is pushed
					// to 23:59:59 of the same date.
					if (((DateTime)toDateTime).TimeOfDay.Equals(TimeSpan.Zero))
					{
						toDateTime = toDateTime.Value.AddDays(1);
						toDateTime = toDateTime.Value.AddSeconds(-1);
					}
				}
			}
			else if (fromDateTime.HasValue & !toDateTime.HasValue)
			{
				// A lone midnight from-value becomes a full day only when events are not being
				// counted one at a time.
				if (((DateTime)fromDateTime).TimeOfDay.Equals(TimeSpan.Zero) & !singleEvents)
				{
					toDateTime = fromDateTime.Value.AddDays(1);
					toDateTime = toDateTime.Value.AddSeconds(-1);
				}
			}
		}

		public static void AdjustFor24HourSpread(ref DateTimeRecordValues dTRValues, bool singleEvents)
		{
			if (dTRValues.fromDateNotNull & !dTRValues.toDateNotNull)
			{
				// A date with no time part (00:00) and no to-date is stretched to cover the whole
				// day, with toDateTime rebuilt so it matches.
				if (dTRValues.fromTime.Equals(TimeSpan.Zero) & !singleEvents)
				{
					dTRValues.toDate = dTRValues.fromDate.AddDays(1);
					dTRValues.toDate = dTRValues.toDate.AddSeconds(-1);
					dTRValues.toTime = dTRValues.toDate.TimeOfDay;
					dTRValues.toDateNotNull = true;
					if (dTRValues.toDateNotNull)
					{
						dTRValues.toDateTime = new DateTime(
                            dTRValues.toDate.Year
                            , dTRValues.toDate.Month
                            , dTRValues.toDate.Day
                            , dTRValues.toTime.Hours
                            , dTRValues.toTime.Minutes
                            , dTRValues.toTime.Seconds);
					}
				}
			}
			else if (dTRValues.fromDateNotNull & dTRValues.toDateNotNull)
			{
				// This case comes from a to-date equal to the from-date. A midnight start then
				// becomes a full-day range.
				if (dTRValues.fromDate.CompareTo(dTRValues.toDate) == 0)
				{
					if (dTRValues.fromTime.Equals(TimeSpan.Zero))
					{
						dTRValues.toDate = dTRValues.fromDate.AddDays(1);
						dTRValues.toDate = dTRValues.toDate.AddSeconds(-1);
						dTRValues.toTime = dTRValues.toDate.TimeOfDay;
						if (dTRValues.toDateNotNull)
						{
							dTRValues.toDateTime = new DateTime(
								dTRValues.toDate.Year
								, dTRValues.toDate.Month
								, dTRValues.toDate.Day
								, dTRValues.toTime.Hours
								, dTRValues.toTime.Minutes
								, dTRValues.toTime.Seconds);
						}
					}
				}
				else
				{
					// A to-time at midnight means the range runs to the end of that to-day, so it
					// becomes 23:59:59.
					if (dTRValues.toTime.Equals(TimeSpan.Zero))
					{
						dTRValues.toDate = dTRValues.toDate.AddDays(1);
						dTRValues.toDate = dTRValues.toDate.AddSeconds(-1);
						dTRValues.toTime = dTRValues.toDate.TimeOfDay;
						if (dTRValues.toDateNotNull)
						{
							dTRValues.toDateTime = new DateTime(
								dTRValues.toDate.Year
								, dTRValues.toDate.Month
								, dTRValues.toDate.Day
								, dTRValues.toTime.Hours
								, dTRValues.toTime.Minutes
								, dTRValues.toTime.Seconds);
						}
					}
				}
			}
		}

		/// <summary>
		/// 1 is Monday through 7 is Sunday, which is not the .NET DayOfWeek numbering. Any other
		/// value throws.
		/// </summary>
		public static string ConvertNumberToDay(int dayOfWeek)
		{			
			string tmpDay;
			switch (dayOfWeek)
			{
			case 1:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2","Monday");
				break;
			case 2:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Tuesday");
				break;
			case 3:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Wednesday");
				break;
			case 4:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Thursday");
				break;
			case 5:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Friday");
				break;
			case 6:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Saturday");
				break;
			case 7:
				tmpDay = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Sunday");
				break;
			default:
				throw new ArgumentOutOfRangeException("Day of week must be between 1 and 7.");
			}
			return tmpDay;
		}

		/// <summary>
		/// Function to convert day type to a day name.
		/// </summary>
		/// <param name="dayOfWeek"></param>
		/// <returns></returns>
		public static string ConvertNetDayOfWeekToDay(DayOfWeek dayOfWeek)
        {
            string d;
            switch (dayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2","Monday");
                    break;
                case System.DayOfWeek.Tuesday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Tuesday");
                    break;
                case System.DayOfWeek.Wednesday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Wednesday");
                    break;
                case System.DayOfWeek.Thursday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Thursday");
                    break;
                case System.DayOfWeek.Friday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Friday");
                    break;
                case System.DayOfWeek.Saturday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Saturday");
                    break;
                case System.DayOfWeek.Sunday:
                    d = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Sunday");
                    break;
                default:
                    d = "";
                    break;
            }
            return d;
        }

		/// <summary>
		/// Function to convert a day name to a day type.
		/// </summary>
		/// <param name="dayOfWeek"></param>
		/// <returns></returns>
		public static DayOfWeek ConvertDayToNetDayOfWeek(string dayOfWeek)
		{			
			if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2","Monday"))
			{
				return System.DayOfWeek.Monday;
			}
			else if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Tuesday"))
			{
				return System.DayOfWeek.Tuesday;
			}
			else if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Wednesday"))
			{
				return System.DayOfWeek.Wednesday;
			}
			else if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Thursday"))
			{
				return System.DayOfWeek.Thursday;
			}
			else if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Friday"))
			{
				return System.DayOfWeek.Friday;
			}
			else if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Saturday"))
			{
				return System.DayOfWeek.Saturday;
			}
			else if (dayOfWeek == (string)CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Sunday"))
			{
				return System.DayOfWeek.Sunday;
			}
			throw new ArgumentException("Invalid date string ["+dayOfWeek+"]");
		}
	}

}
