/*
 * Defines the closed set of date/time display formats (date only, time only, and both) as an
 * Enumeration with a private constructor, so only the three static instances exist. The static
 * constructor creates them with their monikers and localized phrases. It then pairs each one with
 * its moniker for mappers and makes Date the default.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class DateTimeFormat : Enumeration<DateTimeFormat>
    {
        #region Constants and Fields

        public static readonly DateTimeFormat Date;
        public static readonly DateTimeFormat Time;
        public static readonly DateTimeFormat DateAndTime;

        /// <summary>
        /// Used by DateTimeConfiguration to build its Mapper; the order is Date, Time, DateAndTime.
        /// </summary>
        public static readonly List<System.Tuple<DateTimeFormat, string>> DateTimeFormatTuples;

        #endregion

        #region Constructors and Destructors

        static DateTimeFormat()
        {
            Date            = new DateTimeFormat("Date", Resources.DatePhrase);
            Time            = new DateTimeFormat("Time", Resources.TimePhrase);
            DateAndTime     = new DateTimeFormat("DateTime", Resources.DateTimePhrase);
            DateTimeFormatTuples = new List<System.Tuple<DateTimeFormat, string>>
                                   {
                                       new System.Tuple<DateTimeFormat, string>(Date, Date.Moniker),
                                       new System.Tuple<DateTimeFormat, string>(Time, Time.Moniker),
                                       new System.Tuple<DateTimeFormat, string>(DateAndTime,
                                                                                DateAndTime.Moniker)
                                   };

            // Must come after Date is created; before that line Date is still null.
            DefaultValue = Date;
        }

        private DateTimeFormat(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        #endregion
    }
}
