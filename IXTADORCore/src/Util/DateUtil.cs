/*
 * Parses and formats dates, treating DefaultDateTime as "no value", which formats to an empty
 * string. It also computes ages in whole months and renders them as years or months using resource
 * phrases.
 */
using System;
using System.Globalization;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Util;

public static class DateUtil
{
    /// <summary>
    /// Mutable and shared by every caller; it starts as default(DateTime) unless replaced, and all
    /// comparisons here use its current value.
    /// </summary>
    public static DateTime DefaultDateTime;

    public static DateTime Parse(string s)
    {
        return Parse(s, DefaultDateTime);
    }

    /// <summary>
    /// Any parse error, including a null input, returns defaultValue instead of throwing; parsing
    /// uses the current culture.
    /// </summary>
    public static DateTime Parse(string s, DateTime defaultValue)
    {
        try
        {
            return DateTime.Parse(s);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public static string FormatDatePart(this DateTime dateTime)
    {
        return dateTime != DefaultDateTime
            ? dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)
            : string.Empty;
    }

    public static string FormatTimePart(this DateTime dateTime)
    {
        return dateTime != DefaultDateTime
            ? dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern)
            : string.Empty;
    }

    public static string Format(this DateTime dateTime)
    {
        if (dateTime == DefaultDateTime)
        {
            return string.Empty;
        }

        // There are locales (fi-fi, for instance) where the date and timeFormat are separated by a full stop. 
        // Let's use pure logic rather than rely on a separator.

        return FormatDatePart(dateTime) + " " + FormatTimePart(dateTime);
    }

    public static int CalculateAgeInMonths(this DateTime birthdate)
    {
        return CalculateAgeInMonths(birthdate, DateTime.Now);
    }

    /// <summary>
    /// Returns 0 for MinValue inputs or a birthdate not before asOfDate. Example: born on day 20 of
    /// month 3 of year Y, as of day 10 of month 3 of year Y+1, the count is 12 months. It drops to
    /// 11 because day 20 is later than day 10.
    /// </summary>
    public static int CalculateAgeInMonths(this DateTime birthdate, DateTime asOfDate)
    {
        if (birthdate == DateTime.MinValue || asOfDate == DateTime.MinValue || birthdate.CompareTo(asOfDate) >= 0)
        {
            return 0;
        }

        var age = asOfDate.Year * 12 + (asOfDate.Month - 1) - (birthdate.Year * 12 + (birthdate.Month - 1));
        if (birthdate.Day > asOfDate.Day)
        {
            --age;
        }

        return age;
    }

    public static string FormatAge(this DateTime birthdate)
    {
        return FormatAge(birthdate, DateTime.Now);
    }

    /// <summary>
    /// Under 12 months the age is shown in months, otherwise in whole years, with singular or
    /// plural phrases. A zero-month age gives an empty string.
    /// </summary>
    public static string FormatAge(this DateTime birthdate, DateTime asOfDate)
    {
        var ageInMonths = CalculateAgeInMonths(birthdate, asOfDate);

        if (ageInMonths == 0)
        {
            return string.Empty;
        }

        var ageInYears = ageInMonths / 12;
        return ageInYears > 0
            ? ageInYears + " " + (ageInYears == 1 ? Resources.YearPhrase : Resources.YearsPhrase)
            : ageInMonths + " " + (ageInMonths == 1 ? Resources.MonthPhrase : Resources.MonthsPhrase);
    }
}
