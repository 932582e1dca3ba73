/*
 * Lets a user pick a calendar date and time as separate year, month, day, hour and minute choices,
 * and turns that pick back into a time-zone offset value; a shell view model also switches between
 * live, workspace and analytics sections. Changing the year or month rebuilds the day list so the
 * chosen day stays within that month. Read assembles the parts through the shared Loc.Cal
 * calendar.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record PlaybackRange(DateTimeOffset Start, DateTimeOffset End, bool Instant = false);
public sealed record CalendarChoice(int Value, string Label);
public sealed partial class PersianDateTimeSelection : ObservableObject
{
    private readonly TimeZoneInfo _timeZone;
    [ObservableProperty] private CalendarChoice _year;
    [ObservableProperty] private CalendarChoice _month;
    [ObservableProperty] private CalendarChoice _day;
    [ObservableProperty] private CalendarChoice _hour;
    [ObservableProperty] private CalendarChoice _minute;
    public CalendarChoice[] Years { get; }
    private readonly System.Globalization.Calendar Calendar = Loc.Cal;
    public CalendarChoice[] Months { get; } = Choices(1, 12);
    public CalendarChoice[] Hours { get; } = Choices(0, 24);
    public CalendarChoice[] Minutes { get; } = Choices(0, 60);
    [ObservableProperty] private CalendarChoice[] _days = Array.Empty<CalendarChoice>();
    public PersianDateTimeSelection(DateTime value, TimeZoneInfo? timeZone = null, bool forSystemClock = false)
    {
        _timeZone = timeZone ?? TimeZoneInfo.Local;
        var currentYear = Calendar.GetYear(DateTime.Now);
        var year = Calendar.GetYear(value);
        var first = Calendar is System.Globalization.PersianCalendar ? 1300 : 1921;
        var last = Calendar is System.Globalization.PersianCalendar ? 1500 : 2121;
        // For the system clock, the range covers the calendar's fixed span, widened to include the
        // value's year; for a Persian year of 1403 that gives Choices(1300, 201). Otherwise it
        // lists the current year and the 30 before it.
        Years = forSystemClock
            ? Choices(Math.Min(first, year), Math.Max(last, year) - Math.Min(first, year) + 1)
            : Choices(currentYear - 30, 31);
        // Setting the backing fields skips OnYearChanged and OnMonthChanged, so RefreshDays runs
        // once, with the value's own day.
        _year = Years.FirstOrDefault(choice => choice.Value == year)!;
        _month = Months[Calendar.GetMonth(value) - 1];
        RefreshDays(Calendar.GetDayOfMonth(value));
        _hour = Hours[value.Hour];
        _minute = Minutes[value.Minute];
    }
    private void RefreshDays(int? selected = null)
    {
        if (Year is null || Month is null)
            return;
        // The day index is clamped, so day 31 kept across a switch to a 30-day month becomes day
        // 30.
        var day = selected ?? Day?.Value ?? 1;
        Days = Choices(1, Calendar.GetDaysInMonth(Year.Value, Month.Value));
        Day = Days[Math.Clamp(day - 1, 0, Days.Length - 1)];
    }
    public DateTimeOffset? Read()
    {
        if (Year is null || Month is null || Day is null || Hour is null || Minute is null)
            return null;
        var local = Calendar.ToDateTime(Year.Value, Month.Value, Day.Value, Hour.Value, Minute.Value, 0, 0);
        // Returns null for local times the zone skips, such as those inside a clock-forward gap.
        if (_timeZone.IsInvalidTime(local))
            return null;
        return new DateTimeOffset(local, _timeZone.GetUtcOffset(local));
    }
    /// <summary>
    /// Values are padded to two digits and passed through PersianDisplay.Digits; Hours and Minutes
    /// start at 0, so a value's hour or minute is its own index.
    /// </summary>
    private static CalendarChoice[] Choices(int first, int count) => Enumerable.Range(first, count).Select(number => new CalendarChoice(number, PersianDisplay.Digits(number.ToString("00", System.Globalization.CultureInfo.InvariantCulture)))).ToArray();
    partial void OnYearChanged(CalendarChoice value) => RefreshDays();
    partial void OnMonthChanged(CalendarChoice value) => RefreshDays();
}
public sealed partial class PostSetupViewModel : PageViewModel
{
    [ObservableProperty] private string _section;
    public PostSetupViewModel(HomeViewModel home, WorkspaceViewModel workspace, AnalyticsViewModel analytics, string section)
    {
        _section = section;
        Home = home;
        Workspace = workspace;
        Analytics = analytics;
    }
    public HomeViewModel Home { get; }
    public WorkspaceViewModel Workspace { get; }
    public AnalyticsViewModel Analytics { get; }
    public bool IsLive => Section == "live";
    /// <summary>
    /// True for any section other than live and analytics, including unknown names.
    /// </summary>
    public bool IsWorkspace => Section is not ("live" or "analytics");
    public bool IsAnalytics => Section == "analytics";
    /// <summary>
    /// Because the constructor sets _section directly, this hook, and with it Home.SetActive, only
    /// runs on later section changes.
    /// </summary>
    partial void OnSectionChanged(string value)
    {
        OnPropertyChanged(nameof(IsLive));
        OnPropertyChanged(nameof(IsWorkspace));
        OnPropertyChanged(nameof(IsAnalytics));
        Home.SetActive(value == "live");
    }
}
