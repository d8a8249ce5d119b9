using System;
using System.Collections.Generic;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// Date recording methods
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum DateRecordingMethod
    {
        /// <summary>
        /// Single date time method
        /// </summary>
        SingleEvent,

        /// <summary>
        /// From and to date time method
        /// </summary>
        TimeWindow
    }

    /// <summary>
    /// Types of date fields that can be chosen for a search operation
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct DateFieldTypes
    {
        /// <summary>
        /// From Date
        /// </summary>
        public bool dateFieldFD;

        /// <summary>
        /// To Date
        /// </summary>
        public bool dateFieldTD;

        /// <summary>
        /// From Time
        /// </summary>
        public bool dateFieldFT;

        /// <summary>
        /// To Time
        /// </summary>
        public bool dateFieldTT;
    }

    /// <summary>
    /// To hold the formattings of the date
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum DateFormatting
    {
        /// <summary>
        /// Date stamp field 
        /// </summary>
        DateStamp,

        /// <summary>
        /// Two fields for date and time
        /// </summary>
        Separate,

        Date = DateStamp, Single = DateStamp, Time = Separate, StartEnd = Separate
    }

    /// <summary>
    /// Formattings of the dates fields
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct DateSearchParameters
    {
        /// <summary>
        /// True: Separate date and time (two fields containing search values)
        /// </summary>
        public bool seperateDateTime;

        /// <summary>
        /// True: Range date is used
        /// </summary>
        public bool rangeDate;

        /// <summary>
        /// True: Search by date is used
        /// </summary>
        public bool checkByDate;

        /// <summary>
        /// True: Search by DatesTime is used
        /// </summary>
        public bool checkByDateTimes;

        /// <summary>
        /// True: Search by Time is used
        /// </summary>
        public bool checkByTime;

        /// <summary>
        /// True: Search by Day is used
        /// </summary>
        public bool checkByWeek;

        /// <summary>
        /// Kind of search; 6 is the day-of-year search
        /// </summary>
        public int searchType;
    }

    /// <summary>
    /// To hold the Date Search Values
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct DateSearchValues
    {
        /// <summary>
        /// From Date and Time for search
        /// </summary>
        public DateTime searchFromDateTime;

        /// <summary>
        /// To Date and Time for search
        /// </summary>
        public DateTime searchToDateTime;

        /// <summary>
        /// From Date for search
        /// </summary>
        public DateTime searchFromDate;

        /// <summary>
        /// To Date for search
        /// </summary>
        public DateTime searchToDate;

        /// <summary>
        /// From Time for search
        /// </summary>
        public TimeSpan searchFromTime;

        /// <summary>
        /// To Time for search
        /// </summary>
        public TimeSpan searchToTime;

        /// <summary>
        /// To hold the Days for the search
        /// </summary>
        public List<DayOfWeek> searchDays;

        /// <summary>
        /// From Date to use for the combined date Search
        /// </summary>
        public DateTime searchFromDateComb;

        /// <summary>
        /// To Date to use for the combined date Search
        /// </summary>
        public DateTime searchToDateComb;

        /// <summary>
        /// Value to hold the month for the search
        /// </summary>
        public int month;

        /// <summary>
        /// Value to hold the day for the search
        /// </summary>
        public int day;
    }

    /// <summary>
    /// To hold the indexes to the fields within the layer
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct DateFieldIndexes
    {
        /// <summary>
        /// From Date Field Index
        /// </summary>
        public int fromDateFieldInd;

        /// <summary>
        /// To Date Field Index
        /// </summary>
        public int toDateFieldInd;

        /// <summary>
        /// From Time Field Index
        /// </summary>
        public int fromTimeFieldInd;

        /// <summary>
        /// To Time Field Index
        /// </summary>
        public int toTimeFieldInd;
    }

    /// <summary>
    /// To hold the date values of the fields
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct DateTimeRecordValues
    {
        /// <summary>
        /// Is the from date value not null?
        /// </summary>
        public Boolean fromDateNotNull;

        /// <summary>
        /// Is the to date value not null?
        /// </summary>
        public Boolean toDateNotNull;

        /// <summary>
        /// From Date of the Date Time range
        /// </summary>
        public DateTime fromDate;

        /// <summary>
        /// To Date of the Date time range
        /// </summary>
        public DateTime toDate;

        /// <summary>
        /// From Time of the Time range
        /// </summary>
        public TimeSpan fromTime;

        /// <summary>
        /// To Time of the Time range
        /// </summary>
        public TimeSpan toTime;

        /// <summary>
        /// Is the to time value not null?
        /// </summary>
        public Boolean toTimeNotNull;

        /// <summary>
        /// Is the from time value not null?
        /// </summary>
        public Boolean fromTimeNotNull;

        /// <summary>
        /// The DateTime Value for the record
        /// </summary>
        public DateTime fromDateTime;

        /// <summary>
        /// The DateTime Value for the record
        /// </summary>
        public DateTime toDateTime;
    }

    /// <summary>
    /// Date Formatting
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct DateFormatIndexes
    {
        /// <summary>
        /// Date Formatting index
        /// </summary>
        public int dateFormatIndex;

        /// <summary>
        /// DateTime Formatting Index
        /// </summary>
        public int dateTimeFormatIndex;

        /// <summary>
        /// Time Formatting Index
        /// </summary>
        public int timeFormatIndex;
    }
}
