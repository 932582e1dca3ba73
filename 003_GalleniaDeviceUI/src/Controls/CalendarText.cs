using System.Globalization;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Controls;

/// <summary>Months, week days and numbers of the playback calendar in the active calendar (Persian for "fa").</summary>
internal static class CalendarText
{
    // The Persian and Arabic weeks start on Saturday, the English week on Sunday.
    public static DayOfWeek WeekStart => Loc.Language == "en" ? DayOfWeek.Sunday : DayOfWeek.Saturday;

    public static int DayOfMonth(DateOnly day) => Loc.Cal.GetDayOfMonth(day.ToDateTime(TimeOnly.MinValue));

    public static DateOnly FirstOfMonth(DateOnly day) => day.AddDays(1 - DayOfMonth(day));

    public static int DaysInMonth(DateOnly day)
    {
        var cal = Loc.Cal;
        var date = day.ToDateTime(TimeOnly.MinValue);
        return cal.GetDaysInMonth(cal.GetYear(date), cal.GetMonth(date));
    }

    public static DateOnly AddMonths(DateOnly day, int months) =>
        DateOnly.FromDateTime(Loc.Cal.AddMonths(day.ToDateTime(TimeOnly.MinValue), months));

    public static string Number(int value) => PersianDisplay.Digits(value.ToString(CultureInfo.InvariantCulture));

    public static string Weekday(DayOfWeek day) => Loc.Language switch
    {
        "en" => day.ToString()[..2],
        "ar" => new[] { "ح", "ن", "ث", "ر", "خ", "ج", "س" }[(int)day],
        _ => new[] { "ی", "د", "س", "چ", "پ", "ج", "ش" }[(int)day],
    };
}
