/*
 * Shows the connected phones and the selected phone's log, and only while the admin check passes.
 * Open starts a loop that refreshes the phone list through the agent client every two seconds,
 * then reloads the log of the selected phone. Close cancels that loop and clears all list state. A
 * shared version counter drops log replies that arrive after the selection changed or the window
 * closed. Filter choices are rebuilt from each loaded log, and FilteredLogs is raised again
 * whenever the log or a filter changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>Full-window phone authorization and diagnostics list.</summary>
public sealed partial class ConnectedPhonesViewModel : ObservableObject
{
    private AgentClient _agent;
    private Func<bool> _isAdmin;
    /// <summary>
    /// Token source of the open window, null while closed; its token also drives revokes and log
    /// loads started by a selection change.
    /// </summary>
    private CancellationTokenSource? _poll;
    /// <summary>
    /// Raised by every log load and by Close; a load publishes rows only if the counter still holds
    /// the value it took.
    /// </summary>
    private int _logVersion;
    /// <summary>
    /// True while RefreshAsync rebuilds Phones, so OnSelectedPhoneChanged starts no extra log load;
    /// RefreshAsync loads once itself afterwards.
    /// </summary>
    private bool _refreshingRows;

    [ObservableProperty]
    private bool _isOpen;
    [ObservableProperty]
    private string _notice = "";
    [ObservableProperty]
    private PhoneRow? _selectedPhone;
    [ObservableProperty]
    private string _logFilter = "";
    [ObservableProperty]
    private IReadOnlyList<PhoneLogRow> _logs = Array.Empty<PhoneLogRow>();
    [ObservableProperty]
    private PhoneFilter? _logChannel;
    [ObservableProperty]
    private PhoneFilter? _logDay;
    [ObservableProperty]
    private PhoneFilter? _logHour;
    [ObservableProperty]
    private PhoneFilter? _logEvent;
    [ObservableProperty]
    private PhoneFilter[] _channelFilters = Array.Empty<PhoneFilter>();
    [ObservableProperty]
    private PhoneFilter[] _dayFilters = Array.Empty<PhoneFilter>();
    [ObservableProperty]
    private PhoneFilter[] _eventFilters = Array.Empty<PhoneFilter>();
    [ObservableProperty]
    private PhoneRow? _phoneToRevoke;

    public ConnectedPhonesViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        _agent = agent;
        _isAdmin = isAdmin;
    }

    /// <summary>
    /// The first entry has an empty key and means any hour; the other 24 have keys "0" to "23",
    /// which FilteredLogs compares against the hour.
    /// </summary>
    public PhoneFilter[] HourFilters { get; } = new[] { new PhoneFilter("", "همهٔ ساعت‌ها") }
        .Concat(Enumerable.Range(0, 24).Select(hour => new PhoneFilter(hour.ToString(), PersianDisplay.Digits($"{hour:D2}:۰۰"))))
        .ToArray();
    public ObservableCollection<PhoneRow> Phones { get; } = new();
    private static readonly TimeZoneInfo LogZone = Gallenia.Device.Contracts.AlertClock.Tehran;
    /// <summary>
    /// Day and hour are compared in Tehran time rather than the machine's zone; text search trims
    /// LogFilter and ignores case under the current culture.
    /// </summary>
    public IEnumerable<PhoneLogRow> FilteredLogs => Logs.Where(log =>
        Matches(LogChannel, log.Info.Channel?.ToString()) &&
        Matches(LogDay, DayKey(log)) &&
        Matches(LogHour, TimeZoneInfo.ConvertTime(log.Info.At, LogZone).Hour.ToString()) &&
        Matches(LogEvent, log.Info.Event) &&
        (string.IsNullOrWhiteSpace(LogFilter) ||
            log.Search.Contains(LogFilter.Trim(), StringComparison.CurrentCultureIgnoreCase)));

    /// <summary>
    /// A null filter or an empty key accepts every value, including a log with no channel.
    /// </summary>
    private static bool Matches(PhoneFilter? filter, string? value) => filter is null || filter.Key.Length == 0 || filter.Key == value;

    private static string DayKey(PhoneLogRow log) => TimeZoneInfo.ConvertTime(log.Info.At, LogZone)
        .ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

    [RelayCommand]
    private void Open()
    {
        if (!_isAdmin()) return;
        // Cancels any earlier loop so two polls never run at once.
        Close();
        IsOpen = true;
        _poll = new CancellationTokenSource();
        _ = PollAsync(_poll.Token);
    }

    /// <summary>Cancels polling and clears private list state on close.</summary>
    [RelayCommand]
    public void Close()
    {
        // The version bump after cancelling makes any log reply still pending be ignored.
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        _logVersion++;
        IsOpen = false;
        SelectedPhone = null;
        Phones.Clear();
        Logs = Array.Empty<PhoneLogRow>();
        Notice = "";
        PhoneToRevoke = null;
    }

    [RelayCommand]
    private void RequestRevoke(PhoneRow phone)
    {
        if (_isAdmin()) PhoneToRevoke = phone;
    }

    [RelayCommand]
    private void CancelRevoke() => PhoneToRevoke = null;

    [RelayCommand]
    private async Task ConfirmRevokeAsync()
    {
        // Needs the window open and uses its token, so closing aborts the revoke; the pending
        // phone is cleared before awaiting so a second confirm does nothing.
        if (!_isAdmin() || PhoneToRevoke is not { } phone || _poll is not { } dialog) return;
        PhoneToRevoke = null;
        var ct = dialog.Token;
        try
        {
            await _agent.RevokePhoneAsync(phone.Info.Id, ct);
            await RefreshAsync(ct);
            Notice = "اتصال گوشی حذف شد.";
        }
        catch (Exception)
        {
            // A failure caused by closing the window sets no notice.
            if (!ct.IsCancellationRequested) Notice = "حذف اتصال گوشی انجام نشد.";
        }
    }

    private async Task PollAsync(CancellationToken ct)
    {
        // Ends on cancellation or when the admin check fails; the delay starts after each refresh
        // finishes, so the interval is refresh time plus 2000 ms.
        while (!ct.IsCancellationRequested && _isAdmin())
        {
            await RefreshAsync(ct);
            try { await Task.Delay(2000, ct); } catch (OperationCanceledException) { break; }
        }
    }

    public async Task RefreshAsync(CancellationToken ct = default)
    {
        if (!_isAdmin()) return;
        try
        {
            var response = await _agent.GetConnectedPhonesAsync(ct);
            ct.ThrowIfCancellationRequested();
            if (!_isAdmin()) return;
            // The selection is kept by Id because every refresh builds new row objects.
            var selected = SelectedPhone?.Info.Id;
            var rows = (response?.Apps ?? Array.Empty<Gallenia.Device.Contracts.ConnectedPhone>())
                .OrderByDescending(p => p.LastSeen).Select(p => new PhoneRow(p)).ToArray();
            _refreshingRows = true;
            try
            {
                Phones.Clear();
                foreach (var row in rows) Phones.Add(row);
                // Keeps the earlier phone if it is still listed, otherwise picks the most recently
                // seen one; an empty list gives null.
                SelectedPhone = Phones.FirstOrDefault(p => p.Info.Id == selected) ?? Phones.FirstOrDefault();
            }
            finally { _refreshingRows = false; }
            // Logs are cleared only when the selection moved to a different phone, so the same
            // phone's log stays visible while it reloads.
            if (SelectedPhone?.Info.Id != selected) Logs = Array.Empty<PhoneLogRow>();
            Notice = Phones.Count == 0 ? "هنوز گوشی‌ای متصل نشده است." : "وضعیت هر دو ثانیه تازه می‌شود.";
            await LoadLogAsync(ct);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (Exception)
        {
            if (!ct.IsCancellationRequested) Notice = "دریافت دستگاه‌های متصل انجام نشد؛ دوباره تلاش می‌شود.";
        }
    }

    partial void OnSelectedPhoneChanged(PhoneRow? value)
    {
        if (_refreshingRows) return;
        Logs = Array.Empty<PhoneLogRow>();
        // Outside an open window the token is already cancelled, so LoadLogAsync only bumps the
        // version and returns.
        _ = LoadLogAsync(_poll?.Token ?? new CancellationToken(true));
    }

    partial void OnLogFilterChanged(string value) => OnPropertyChanged(nameof(FilteredLogs));

    partial void OnLogsChanged(IReadOnlyList<PhoneLogRow> value)
    {
        // Each list starts with an empty-key entry meaning all; channels are sorted and
        // deduplicated, while days and events keep the log's newest-first order.
        var channels = new[] { new PhoneFilter("", "همهٔ کانال‌ها") }.Concat(value.Where(log => log.Info.Channel is not null)
            .OrderBy(log => log.Info.Channel).DistinctBy(log => log.Info.Channel)
            .Select(log => new PhoneFilter(log.Info.Channel!.Value.ToString(), log.Channel))).ToArray();
        var days = new[] { new PhoneFilter("", "همهٔ روزها") }.Concat(value.DistinctBy(DayKey)
            .Select(log => new PhoneFilter(DayKey(log), PersianDisplay.Date(TimeZoneInfo.ConvertTime(log.Info.At, LogZone), false, true)))).ToArray();
        var events = new[] { new PhoneFilter("", "همهٔ رویدادها") }.Concat(value.DistinctBy(log => log.Info.Event)
            .Select(log => new PhoneFilter(log.Info.Event, log.Event))).ToArray();

        // A list is replaced only when it differs under PhoneFilter's Equals; the current choice
        // is kept by key, or falls back to entry 0 if that key is gone.
        if (!ChannelFilters.SequenceEqual(channels)) { var selected = LogChannel?.Key; ChannelFilters = channels; LogChannel = channels.FirstOrDefault(filter => filter.Key == selected) ?? channels[0]; }
        if (!DayFilters.SequenceEqual(days)) { var selected = LogDay?.Key; DayFilters = days; LogDay = days.FirstOrDefault(filter => filter.Key == selected) ?? days[0]; }
        if (!EventFilters.SequenceEqual(events)) { var selected = LogEvent?.Key; EventFilters = events; LogEvent = events.FirstOrDefault(filter => filter.Key == selected) ?? events[0]; }
        // The hour list never changes, so it is only given a first choice.
        LogHour ??= HourFilters[0];
        OnPropertyChanged(nameof(FilteredLogs));
    }
    partial void OnLogChannelChanged(PhoneFilter? value) => OnPropertyChanged(nameof(FilteredLogs));
    partial void OnLogDayChanged(PhoneFilter? value) => OnPropertyChanged(nameof(FilteredLogs));
    partial void OnLogHourChanged(PhoneFilter? value) => OnPropertyChanged(nameof(FilteredLogs));
    partial void OnLogEventChanged(PhoneFilter? value) => OnPropertyChanged(nameof(FilteredLogs));

    private async Task LoadLogAsync(CancellationToken ct)
    {
        // The version is taken before the early returns, so even an aborted call makes older
        // pending loads stale.
        var version = ++_logVersion;
        if (SelectedPhone?.Info.Id is not { } id || ct.IsCancellationRequested || !_isAdmin()) return;
        try
        {
            var rows = await _agent.GetPhoneLogAsync(id, ct);
            // E.g. load A takes version 5 and load B version 6; when A's reply arrives the counter
            // is 6, so A's rows are dropped.
            if (!ct.IsCancellationRequested && _isAdmin() && version == _logVersion && SelectedPhone?.Info.Id == id)
                Logs = rows.OrderByDescending(l => l.At).Select(l => new PhoneLogRow(l)).ToArray();
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (Exception)
        {
            // A failed load that has already been superseded sets no notice.
            if (!ct.IsCancellationRequested && version == _logVersion) Notice = "گزارش این گوشی دریافت نشد.";
        }
    }
}
