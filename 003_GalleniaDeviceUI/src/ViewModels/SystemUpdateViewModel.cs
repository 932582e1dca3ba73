/*
 * Drives the system update screen. While the screen is active it reads update status from the
 * agent every 2 seconds, starts checks and installs, and turns the latest status into Persian
 * text, progress values and button states. SetActive(true) creates a cancellation source, starts
 * the timer and reads at once. Each accepted read replaces Status, and its change handler raises
 * notifications for every derived property. Starting a job sets RequestPending plus a budget of
 * stale reads to skip, and an install needs Confirm before Install. During an install, failed
 * reads mean the device is reconnecting rather than an error, and the first successful read
 * afterwards closes the job and may reload the UI.
 */
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// System update screen. The visible verbs are <c>Check</c> and <c>Update</c>.
/// The agent is polled only while the view is active.
/// </summary>
public sealed partial class SystemUpdateViewModel : ObservableObject
{
    /// <summary>
    /// Supplies status reads and job starts, and both take the current session's cancellation
    /// token.
    /// </summary>
    private readonly AgentClient _agent;
    /// <summary>
    /// Ticks every 2 seconds at background priority, but only while the view is active.
    /// </summary>
    private readonly DispatcherTimer _poll;
    /// <summary>
    /// Non-null exactly while the view is active; SetActive uses it as the active flag and cancels
    /// it to abandon in-flight reads and starts.
    /// </summary>
    private CancellationTokenSource _active;
    /// <summary>
    /// Set while a status read is in flight so overlapping timer ticks are dropped.
    /// </summary>
    private bool _reading;
    /// <summary>
    /// Records that this job reached an install or restart phase, so later read failures count as a
    /// device restart rather than an error.
    /// </summary>
    private bool _installing;
    /// <summary>
    /// CurrentVersion captured when an install starts, compared after the job ends to decide on a
    /// reload.
    /// </summary>
    private string _versionAtStart;

    /// <summary>
    /// The last accepted read; assigning it runs OnStatusChanged, which refreshes every derived
    /// property.
    /// </summary>
    [ObservableProperty] private SystemUpdateStatus _status;
    [ObservableProperty] private string _error;
    /// <summary>
    /// True from a start request until a read is accepted or the start call fails; it counts as
    /// Working, so it also blocks a second start.
    /// </summary>
    [ObservableProperty] private bool _requestPending;
    [ObservableProperty] private bool _confirming;
    [ObservableProperty] private bool _reconnecting;
    // A read right after a start can still echo the previous phase, and must
    // not count as the job's outcome.
    private int _awaitJobPolls;

    public SystemUpdateViewModel(AgentClient agent)
    {
        _agent = agent;
        _poll = new DispatcherTimer(
            System.TimeSpan.FromSeconds(2),
            DispatcherPriority.Background,
            (_, _) =>
            {
                // _active is read once, so the null check and the token come from the same
                // session.
                var c = _active;
                if (c is not null) _ = RefreshAsync(c.Token);
            });
        // Keeps the timer idle until SetActive(true) starts it.
        _poll.Stop();
    }

    // ---- presentation ------------------------------------------------------
    public string BuiltInVersion => Status?.BuiltInVersion ?? "—";
    public bool ShowBuiltInVersion => Status?.BuiltInVersion is not null;
    public string CurrentVersion => Status?.CurrentVersion ?? "—";
    public string AvailableVersion => Status?.AvailableVersion ?? "—";

    /// <summary>
    /// Any of these turns Check and Install off and drives the busy indicator.
    /// </summary>
    public bool Working =>
        RequestPending || Reconnecting ||
        Status?.Phase is "checking" or "downloading" or "installing" or "restarting";

    /// <summary>
    /// Progress is unknown while reconnecting or when the agent sends no percentage, so the bar
    /// shows no fixed value.
    /// </summary>
    public bool IsIndeterminate => Reconnecting || Status?.Progress is null;
    public double ProgressValue => Status?.Progress ?? 0;

    public bool ShowSteps =>
        Reconnecting || Status?.Phase is "downloading" or "installing" or "restarting";

    /// <summary>
    /// Empty while reconnecting even if the last status still carries a percentage, since that
    /// number may be out of date.
    /// </summary>
    public string ProgressText => !Reconnecting && Status?.Progress is { } p
        ? PersianDisplay.Digits($"{p}٪")
        : "";

    /// <summary>مرحلهٔ فعلی (۱ تا ۵).</summary>
    private int StepNumber => Reconnecting ? 5 : Status?.Phase switch
    {
        "downloading" => Status.Step == "extract" ? 3 : 2,
        "installing" => 4,
        "restarting" => 5,
        _ => 1,
    };

    /// <summary>
    /// Only shown for downloading, installing, restarting or reconnecting, so StepNumber here is 2
    /// to 5. For example, downloading with Step "extract" gives step 3 of 5 and the unpacking
    /// label.
    /// </summary>
    public string StepText => ShowSteps
        ? PersianDisplay.Digits($"مرحله {StepNumber} از ۵ · ") + StepNumber switch
        {
            2 => "دریافت بسته از سرور",
            3 => "بررسی و باز کردن بسته",
            4 => "نصب نسخهٔ جدید (نمایش و ضبط برای لحظاتی قطع می‌شود)",
            5 => Status?.BuiltInVersion is not null
                ? "راه‌اندازی مجدد و بررسی سلامت سرویس‌ها"
                : "راه‌اندازی مجدد دستگاه",
            _ => "آماده‌سازی",
        }
        : "";

    /// <summary>
    /// Needs a loaded status, so Check stays off until the first read succeeds.
    /// </summary>
    public bool CanCheck => Status is not null
        && Status.Phase != "unconfigured"
        && !Working && !Confirming;

    /// <summary>
    /// Turns off once Confirming is set, so InstallAsync checks Confirming itself instead of this
    /// property.
    /// </summary>
    public bool CanInstall => Status?.Phase == "available" && !Working && !Confirming;

    public string Summary
    {
        get
        {
            // Reconnecting comes first because Status still holds the phase from before the
            // connection dropped.
            if (Reconnecting)
                return "دستگاه در حال راه‌اندازی مجدد است. ارتباط خودکار برقرار می‌شود و این صفحه به‌روز می‌شود؛ نیازی به کاری نیست.";
            return RequestPending
                ? "در حال شروع عملیات…"
                : Status?.Phase switch
                {
                    "unconfigured" => "نشانی یا کلید انتشار به‌روزرسانی روی دستگاه پیکربندی نشده است.",
                    "checking" => "در حال بررسی نسخهٔ جدید…",
                    "available" => "نسخهٔ جدید آمادهٔ دریافت است.",
                    "current" => "آخرین نسخه نصب است.",
                    "downloading" => Status.Step == "extract"
                        ? "بسته دریافت شد؛ در حال بررسی امضا و باز کردن…"
                        : "در حال دریافت بسته از سرور…",
                    "installing" => "در حال نصب نسخهٔ جدید…",
                    "restarting" => Status?.BuiltInVersion is not null
                        ? "نسخهٔ جدید نصب شد؛ سرویس‌ها در حال راه‌اندازی و بررسی سلامت هستند…"
                        : "نصب کامل شد؛ دستگاه در حال راه‌اندازی مجدد است…",
                    "restartRequired" => "نسخهٔ جدید نصب شد. راه‌اندازی خودکار انجام نشد و دستگاه باید راه‌اندازی مجدد شود.",
                    "updated" => "به‌روزرسانی با موفقیت انجام شد.",
                    "rolledBack" => "نصب کامل نشد و دستگاه به نسخهٔ قبلی برگشت.",
                    "diskFull" => "فضای آزاد سیستم برای دریافت و باز کردن بسته کافی نیست.",
                    "failed" => "به‌روزرسانی انجام نشد. اتصال به سرور انتشار را بررسی و دوباره تلاش کنید.",
                    _ => "نسخهٔ جدید را بررسی کنید.",
                };
        }
    }

    /// Arm polling with a fresh read, or stop. Entering is idempotent.
    public void SetActive(bool active)
    {
        // A repeat call with the same value does nothing, so entering twice does not start a
        // second session.
        if (active == (_active is not null)) return;
        if (active)
        {
            _active = new CancellationTokenSource();
            _poll.Start();
            _ = RefreshAsync(_active.Token);
        }
        else
        {
            // Cancelling makes an in-flight read or start stop without touching state, and the
            // stale session is then disposed.
            _poll.Stop();
            _active?.Cancel();
            _active?.Dispose();
            _active = null;
            // Cleared here because a cancelled read leaves _reading set; otherwise the next
            // activation could never read.
            _reading = false;
            Confirming = RequestPending = false;
            Error = null;
        }
    }

    private async Task RefreshAsync(CancellationToken ct)
    {
        // One read at a time: the timer never overlaps itself.
        if (_reading) return;
        _reading = true;
        try
        {
            SystemUpdateStatus status;
            try
            {
                status = await _agent.GetSystemUpdateAsync(ct);
                if (ct.IsCancellationRequested) return;
                // The error is taken from every read, even one the check below then drops. With
                // _awaitJobPolls at 3, the post-decrement skips reads equal to Status while it is
                // 3, 2 and 1, and a fourth equal read is accepted. A read that differs is accepted
                // at once.
                Error = status.Error;
                // Ride out the pre-job window: after a start, the first reads can echo
                // the previous state while the new job is still booting. Keep the
                // pending state through a bounded number of such reads instead of
                // flashing a stale or falsely-final result.
                if (RequestPending && status == Status && _awaitJobPolls-- > 0)
                    return;
                // Records whether this is the first successful read after failed ones.
                var reconnecting = Reconnecting;
                Status = status;
                RequestPending = false;
                if (status.Phase is "installing" or "restarting")
                    _installing = true;
                // Because && binds tighter than ||, this holds for any successful read after a
                // reconnect, whatever its phase, or for updated or rolledBack once an install
                // phase was seen.
                if (reconnecting || _installing
                    && status.Phase is "updated" or "rolledBack")
                {
                    // The job (or its reconnect) just ended — the version may
                    // already have flipped during an outage this poller never
                    // observed, so reload once a result is reported.
                    Reconnecting = false;
                    _installing = false;
                    // For example, a post-reconnect read with a new CurrentVersion reloads, and
                    // rolledBack with the starting version does not.
                    if (status.CurrentVersion != _versionAtStart
                        || status.Phase == "updated")
                        _ = Task.Delay(1500, ct).ContinueWith(
                            _ => Dispatcher.UIThread.Post(() => UiPlatform.Current.Reload()),
                            TaskScheduler.Default);
                }
            }
            catch (System.Exception ex) when (!ct.IsCancellationRequested)
            {
                // A failure while the last status was installing or restarting is taken to be the
                // device going down, so the job is marked as installing even if this poller never
                // saw that phase itself.
                if (!_installing && Status?.Phase is "installing" or "restarting")
                    _installing = true;
                if (_installing)
                {
                    Reconnecting = true;
                    return;
                }
                // Read errors stay hidden while work is shown as in progress. Otherwise the
                // agent's own message is used, or a generic one.
                if (!Working)
                    Error = ex is AgentApiException
                        ? ex.Message : "خواندن وضعیت به‌روزرسانی ممکن نشد.";
            }
            catch (System.OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return;
            }
        }
        finally
        {
            // A cancelled read leaves _reading alone, so it cannot clear the flag of a newer
            // session; SetActive(false) clears it instead.
            if (!ct.IsCancellationRequested)
                _reading = false;
        }
    }

    [RelayCommand]
    private async Task CheckAsync() => await StartAsync(install: false);

    [RelayCommand]
    private void Confirm()
    {
        // First of two steps: this only opens the confirmation, and the install command does the
        // work.
        if (CanInstall) Confirming = true;
    }

    [RelayCommand]
    private void Cancel() => Confirming = false;

    [RelayCommand]
    private async Task InstallAsync()
    {
        // Checked again because the phase may have changed between confirming and this call.
        if (!Confirming || Status?.Phase != "available") return;
        Confirming = false;
        await StartAsync(install: true);
    }

    private async Task StartAsync(bool install)
    {
        var active = _active;
        // Install skips CanCheck because InstallAsync has already checked Confirming and the
        // phase.
        if (active is null || Working || (!install && !CanCheck)) return;
        var ct = active.Token;
        RequestPending = true;
        // Ignore the pre-job window's stale reads for a bounded time; a result
        // that still instantly looks final is then accepted as genuine (a
        // no-op check = "آخرین نسخه نصب است.").
        _awaitJobPolls = 3;
        // The reconnect and reload logic in RefreshAsync relies on this fresh flag and the saved
        // version.
        if (install) { _installing = false; _versionAtStart = Status?.CurrentVersion; }
        Error = null;
        try
        {
            await _agent.StartSystemUpdateAsync(install, ct);
        }
        catch (System.Exception ex) when (!ct.IsCancellationRequested)
        {
            Error = ex is AgentApiException ? ex.Message : "شروع به‌روزرسانی انجام نشد.";
            RequestPending = false;
        }
        catch (System.OperationCanceledException) when (ct.IsCancellationRequested) { }
    }

    /// <summary>
    /// The listed properties depend only on Status, RequestPending, Confirming and Reconnecting, so
    /// each of those changes runs this.
    /// </summary>
    private void NotifyActions()
    {
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(Working));
        OnPropertyChanged(nameof(CanCheck));
        OnPropertyChanged(nameof(CanInstall));
        OnPropertyChanged(nameof(IsIndeterminate));
        OnPropertyChanged(nameof(ProgressValue));
        OnPropertyChanged(nameof(ProgressText));
        OnPropertyChanged(nameof(ShowSteps));
        OnPropertyChanged(nameof(StepText));
    }

    partial void OnStatusChanged(SystemUpdateStatus value)
    {
        // The version properties change only with Status, so they are raised here and not in
        // NotifyActions.
        OnPropertyChanged(nameof(CurrentVersion));
        OnPropertyChanged(nameof(BuiltInVersion));
        OnPropertyChanged(nameof(ShowBuiltInVersion));
        // Surface the agent's reason here so a refused request explains itself.
        if (value?.Error is { } statusError) Error = statusError;
        OnPropertyChanged(nameof(AvailableVersion));
        NotifyActions();
    }

    partial void OnRequestPendingChanged(bool value) => NotifyActions();

    partial void OnConfirmingChanged(bool value) => NotifyActions();

    partial void OnReconnectingChanged(bool value) => NotifyActions();
}
