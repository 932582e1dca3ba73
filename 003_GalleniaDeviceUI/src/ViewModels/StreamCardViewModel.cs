/*
 * Backs one destination card. SetTarget fills the descriptive fields from a saved StreamTarget and
 * the camera list, and Apply turns each StreamStatus from the agent into the card's state and
 * figures. Start, stop, edit and delete are handed to the owning LiveStreamingViewModel, and tests
 * run through its Agent. The State string drives the Is* flags, and each Has* flag follows its
 * string's length, so an empty string means that part is hidden. Deleting takes two steps:
 * RequestDelete shows a confirmation, and ConfirmDeleteAsync acts on it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views.SystemSettings;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One card in the destinations list: what a destination is, what it is
/// doing right now, and the actions that can be taken on it. The actions
/// live on the destination itself — start/stop one stream without touching
/// its neighbours is the whole point of the feature.
/// </summary>
public sealed partial class StreamCardViewModel : ObservableObject
{
    public StreamCardViewModel(LiveStreamingViewModel owner)
    {
        // Strings start empty or as a dash so every Has* flag starts false, and "off" matches what
        // Apply picks for an unknown agent state.
        gal = owner;
        name = "";
        serviceName = "";
        brand = StreamBrands.For("custom");
        summary = "";
        state = "off";
        stateText = "پخش خاموش";
        uptime = "—";
        bitrate = "—";
        fps = "—";
        sent = "—";
        encoderText = "";
        retryText = "";
        problemMessage = "";
        problemHint = "";
        problemDetails = "";
        placeholderText = "";
        actionError = "";
    }

    readonly LiveStreamingViewModel gal;

    /// <summary>The destination the card is about, as saved.</summary>
    public StreamTarget? Target { get; private set; }

    /// <summary>
    /// Empty until SetTarget has run.
    /// </summary>
    public string Id => Target?.Id ?? "";

    public bool IsLive => State == "live";
    /// <summary>
    /// Covers both a first connection and a reconnect, which Apply maps to different states.
    /// </summary>
    public bool IsStarting => State is "starting" or "retrying";
    public bool IsAttention => State == "attention";
    public bool IsOff => State == "off";

    /// <summary>Anything but off — the button that ends it should read that way.</summary>
    public bool IsRunning => State != "off";

    /// <summary>The destination's own failure, in words.</summary>
    public bool HasProblem => ProblemMessage.Length > 0;

    /// <summary>The detail behind it, available under a toggle.</summary>
    public bool HasDetails => ProblemDetails.Length > 0;

    public bool HasActionError => ActionError.Length > 0;
    public bool HasPlaceholders => PlaceholderText.Length > 0;
    public bool HasRetry => RetryText.Length > 0;
    public bool HasTest => Test is not null;

    [ObservableProperty] string name;
    [ObservableProperty] string serviceName;
    [ObservableProperty] StreamBrand brand;
    [ObservableProperty] string summary;

    /// <summary>
    /// Holds the card's own names ("live", "starting", "retrying", "attention", "off"), not the
    /// agent's; Apply does the mapping.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsLive), nameof(IsStarting), nameof(IsAttention),
        nameof(IsOff), nameof(IsRunning))]
    string state;

    [ObservableProperty] string stateText;
    [ObservableProperty] string uptime;
    [ObservableProperty] string bitrate;
    [ObservableProperty] string fps;
    [ObservableProperty] string sent;
    [ObservableProperty] string encoderText;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRetry))]
    string retryText;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasProblem))]
    string problemMessage;

    [ObservableProperty] string problemHint;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasDetails))]
    string problemDetails;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasPlaceholders))]
    string placeholderText;

    [ObservableProperty] bool showDetails;
    [ObservableProperty] bool busy;
    [ObservableProperty] bool confirmingDelete;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasActionError))]
    string actionError;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasTest))]
    StreamTestViewModel? test;

    public void SetTarget(StreamTarget target, IReadOnlyList<CameraInfo> cameras)
    {
        Target = target;
        var service = StreamServices.Find(target.Service);
        Name = Loc.Literal(target.Name);
        ServiceName = Loc.T(service?.Name ?? target.Service);
        Brand = StreamBrands.For(target.Service);

        var preset = StreamPresets.Find(target.Preset);
        // Grid shape comes from the camera count and the saved column setting.
        var (columns, rows) = StreamLayout.Shape(target.Cameras.Length, target.Columns);
        // With one camera the summary names it by CameraId, or leaves the name empty if it is not
        // in the list; otherwise it gives the count and the grid, so a shape of 2 columns and 2
        // rows reads 2×2 in Persian digits.
        var shown = target.Cameras.Length == 1
            ? Loc.T("یک دوربین") + ": " + Loc.Literal(cameras.FirstOrDefault(c => c.CameraId == target.Cameras[0])?.Name ?? "")
            : PersianDisplay.Digits($"{target.Cameras.Length}") + " " + Loc.T("دوربین در یک تصویر") + " — " +
              PersianDisplay.Digits($"{columns}×{rows}")!;
        // The note about a missing stream key is appended only when HasKey is false.
        Summary = shown + "، " + Loc.T(preset?.Name ?? target.Preset) + (target.HasKey ? "" : "، " + Loc.T("کلید پخش وارد نشده"));
    }

    [RelayCommand]
    Task StartAsync() => gal.StartStopAsync(this, start: true);

    [RelayCommand]
    Task StopAsync() => gal.StartStopAsync(this, start: false);

    [RelayCommand]
    void Edit() => gal.Edit(this);

    [RelayCommand]
    void ToggleDetails() => ShowDetails = !ShowDetails;

    [RelayCommand]
    void RequestDelete() => ConfirmingDelete = true;

    [RelayCommand]
    void CancelDelete() => ConfirmingDelete = false;

    [RelayCommand]
    Task ConfirmDeleteAsync()
    {
        // The confirmation is cleared before the owner's delete runs, so it closes however the
        // delete goes.
        ConfirmingDelete = false;
        return gal.DeleteAsync(this);
    }

    [RelayCommand]
    async Task TestAsync()
    {
        // A test still running blocks a new one; a finished test is replaced by a fresh one.
        if (Target is null || Test?.Running == true)
        {
            return;
        }

        Test = new StreamTestViewModel(gal.Agent);
        // The test gets a copy of the target with Key set to null, and cameras are left out.
        await Test.RunAsync(new StreamTestRequest(Target with { Key = null! }, WithCameras: false));
    }

    /// <summary>
    /// Clearing Test also turns HasTest false, which closes the test view.
    /// </summary>
    [RelayCommand]
    void CloseTest() => Test = null;

    /// <summary>
    /// Takes the agent's status of this target: its state, figures since it went live, and the
    /// problem or retry the agent reports.
    /// </summary>
    public void Apply(StreamStatus status)
    {
        // Any agent state not listed, including null-like or new values, shows as off.
        State = status.State switch
        {
            "running" => "live",
            "connecting" => "starting",
            "reconnecting" => "retrying",
            "failed" => "attention",
            _ => "off",
        };
        StateText = Loc.T(State switch
        {
            "live" => "پخش زنده",
            "starting" => "در حال اتصال…",
            "retrying" => "اتصال دوباره…",
            "attention" => "پخش با خطا متوقف شد",
            _ => "پخش خاموش",
        });
        var live = State == "live";
        // Uptime counts only while live and when Since is set; a negative gap is clamped to zero.
        // For example, 3725 seconds gives 1:02:05 and 125 seconds gives 02:05.
        var up = live && status.Since is { } since ? TimeSpan.FromSeconds(Math.Max(0, (long)(DateTimeOffset.UtcNow - since).TotalSeconds)) : (TimeSpan?)null;
        Uptime = up is not { } t ? "—"
            : PersianDisplay.Digits(t.TotalHours >= 1 ? $"{(int)t.TotalHours}:{t.Minutes:00}:{t.Seconds:00}" : $"{t.Minutes:00}:{t.Seconds:00}");
        // Invariant culture fixes the number format before the digits are converted.
        Bitrate = live ? PersianDisplay.Digits(status.Kbps.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " kb/s" : "—";
        Fps = live ? PersianDisplay.Digits(Math.Round(status.Fps).ToString(System.Globalization.CultureInfo.InvariantCulture)) + " fps" : "—";
        // Sent bytes stay visible after the stream ends, as long as any were sent.
        Sent = status.SentBytes > 0 ? LiveStreamingViewModel.Volume(status.SentBytes) : "—";
        EncoderText = status.Encoder.Length > 0 ? LiveStreamingViewModel.EncoderName(status.Encoder) : "";
        // The countdown is worked out once per Apply and only changes on the next status; a retry
        // time already past shows 0.
        RetryText = State == "retrying" && status.NextRetryAt is { } next
            ? PersianDisplay.Digits(Loc.T("تلاش دوباره تا") + $" {Math.Max(0, (int)(next - DateTimeOffset.UtcNow).TotalSeconds)} " + Loc.T("ثانیه"))
            : "";
        ProblemMessage = status.Problem is null ? "" : Loc.T(status.Problem.Message);
        ProblemHint = status.Problem is null ? "" : Loc.T(status.Problem.Hint);
        // Each detail line goes on its own line, shown under the details toggle.
        ProblemDetails = status.Problem is null ? "" : string.Join(Environment.NewLine, status.Problem.Details);
        // Lists the channels that have no picture and are standing in for a camera, joined with
        // the Persian comma.
        PlaceholderText = status.PlaceholderChannels.Length == 0 ? ""
            : PersianDisplay.Digits(Loc.T("بدون تصویر، به جای دوربین:") + " " + string.Join("، ", status.PlaceholderChannels));
    }
}
