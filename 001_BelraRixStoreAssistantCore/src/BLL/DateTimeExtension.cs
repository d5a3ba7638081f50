using System;
using System.Globalization;

namespace BelraRix.StoreAssistant.Core.BLL
{
    /// <summary>
    /// Date helpers used by filters, reports and financial years.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// The text form of dates shown and typed in the program.
        /// </summary>
        public const string DDMMYYYYFormat = "dd/MM/yyyy";

        /// <summary>
        /// The same date at midnight.
        /// </summary>
        public static DateTime NullifyTimeComponant(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// The date as DD/MM/YYYY, for example 05/04/2024.
        /// </summary>
        public static string ToStringInDDMMYYYYFormat(this DateTime date)
        {
            return date.ToString(DDMMYYYYFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The last day of the year that starts on the given date, for example 31/03/2025 for a
        /// year starting on 01/04/2024.
        /// </summary>
        public static DateTime GetEndDateOfYear(this DateTime startDate)
        {
            return startDate.Date.AddYears(1).AddDays(-1);
        }

        /// <summary>
        /// The first day of the date's month.
        /// </summary>
        public static DateTime GetFirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// The last day of the date's month.
        /// </summary>
        public static DateTime GetLastDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }
    }
}
