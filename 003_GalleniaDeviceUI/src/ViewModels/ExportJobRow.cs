/*
 * Presents export jobs and their destinations as bindable rows. ExportJobRow wraps one ExportJob
 * and keeps one ExportDestinationRow per destination Kind, reusing it across updates so that a
 * loaded QR picture survives refreshes. A new job value passed to Update is swapped in and
 * announced to bindings as a change to every property. When bindings then re-read Destinations,
 * each existing row is updated in place and any new row is created. ExportDestinationRow fetches a
 * QR bitmap through the owner's Agent once its cloud link exists, and routes delete, revoke and
 * regenerate through the owner's confirmation prompt.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed class ExportJobRow : ObservableObject
{
    private WorkspaceViewModel _owner;
    /// <summary>
    /// Keyed by destination Kind; it is filled only as Destinations is read.
    /// </summary>
    private readonly Dictionary<string, ExportDestinationRow> _rows;

    public ExportJobRow(WorkspaceViewModel owner, ExportJob job)
    {
        _owner = owner;
        Job = job;
        _rows = [];
    }

    public WorkspaceViewModel Owner => _owner;
    public ExportJob Job { get; private set; }
    public string Id => Job.Id;
    public string Title => Job.Title;
    public bool Active => Job.State is "queued" or "running";

    // Only a copy already in this machine's browser storage has
    // something to read there; everywhere else the same ticket is a
    // standard download with a folder to name.
    public bool CanDownload => UiPlatform.IsBrowser && Job.State == "done" && Job.Destinations.Any(d => d.Kind == "download");

    /// <summary>
    /// Unlike CanDownload, this needs a platform download folder rather than a browser, but it has
    /// the same "done" and download-destination conditions.
    /// </summary>
    public bool CanSaveToComputer =>
        UiPlatform.Current.DownloadFolder is not null
        && Job.State == "done"
        && Job.Destinations.Any(d => d.Kind == "download");
    public bool Retryable => Job.State is "failed" or "cancelled";

    public string StateLabel
    {
        get
        {
            // Any other state, including "failed", gets the default label.
            return Job.State switch
            {
                "queued" => "در صف",
                "running" => "در حال آماده‌سازی و ارسال",
                "done" => "تکمیل شد",
                "cancelled" => "لغو شد",
                _ => "نیاز به بررسی"
            };
        }
    }

    /// <summary>
    /// Scales the job's fraction to a percentage; for example 0.42 becomes 42.
    /// </summary>
    public double Progress => Job.Progress * 100;

    public string Summary
    {
        get
        {
            // More than one channel is shown as a network list; a null list or a single channel
            // uses Job.Channel instead.
            var network = Job.Channels is { Count: > 1 };
            return (network
                ? PersianDisplay.Digits($"شبکهٔ کانال‌های {string.Join("، ", Job.Channels!)}")
                : PersianDisplay.Digits($"کانال {Job.Channel}"))
                   + "، "
                   + PersianDisplay.Date(Job.From)
                   + "، "
                   + PersianDisplay.Size(Job.Bytes);
        }
    }

    public string? Message => Job.Message;

    public string CancelLabel => Active ? "لغو" : "حذف";

    public IReadOnlyList<ExportDestinationRow> Destinations
    {
        get
        {
            // A destination's URL appears once its copy finishes, and its
            // picture is drawn once - both after the row already exists.
            return Job.Destinations.Select(d =>
            {
                if (_rows.TryGetValue(d.Kind, out var row))
                {
                    row.Update(d);
                    return row;
                }

                row = _rows[d.Kind] = new ExportDestinationRow(_owner, Job.Id, d);
                // Not awaited; for a destination without a cloud link it returns at once.
                _ = row.LoadQrAsync();
                return row;
            }).ToArray();
        }
    }

    public void Update(ExportJob value)
    {
        // Skips the refresh when the reference is the same or SameAnswer judges both values equal
        // with the AgentJson ExportJob metadata.
        if (Job == value
            || WorkspaceViewModel.SameAnswer(Job, value, AgentJson.Default.ExportJob))
            return;

        Job = value;
        // An empty property name tells bindings that every property changed, which also makes
        // Destinations be re-read.
        OnPropertyChanged(string.Empty);
    }
}

public sealed partial class ExportDestinationRow : ObservableObject
{
    private WorkspaceViewModel _owner;
    private string _jobId;
    /// <summary>
    /// Link whose QR is loaded or being loaded, so the same link is not fetched twice.
    /// </summary>
    private string? _qrFor;

    [ObservableProperty]
    private Avalonia.Media.Imaging.Bitmap? _qr;

    public ExportDestinationRow(WorkspaceViewModel owner, string jobId, ExportDestination destination)
    {
        _owner = owner;
        _jobId = jobId;
        Destination = destination;
    }

    public ExportDestination Destination { get; private set; }

    /// <summary>
    /// Kinds beginning with "usb" share one label; any unmatched kind falls through to the last
    /// label.
    /// </summary>
    public string Name => Destination.Kind.StartsWith("usb", StringComparison.Ordinal) ? "فلش USB"
        : Destination.Kind == "cloud" ? "فضای ابری نمونه"
        : Destination.Kind == "download" ? (UiPlatform.Current.DownloadFolder is null ? "دانلود در مرورگر" : "دانلود روی کامپیوتر")
        : "ویسپا";

    public string State => Destination.State switch
    {
        "queued" => "در صف",
        "running" => "در حال ارسال",
        "done" => "ارسال شد",
        "removed" => "حذف‌شده از ابر",
        "revoked" => "لینک لغو شد",
        _ => "ارسال ناموفق"
    };
    public double Progress => Destination.Progress * 100;
    /// <summary>
    /// Rounds to a whole percent; for example 0.425 gives "43" before the digits are converted.
    /// </summary>
    public string Percent => PersianDisplay.Digits($"{Destination.Progress * 100:0}٪");
    public string? Message => Destination.Message;
    public bool Failed => Destination.State == "failed";

    // A copy kept in the cloud only has an address to hand out - and a
    // picture of it, for carrying the video home on a phone.
    public string? Link => Destination.Kind == "cloud" && Destination.State == "done" ? Destination.Url : null;
    public bool HasLink => Link is not null;
    public string LinkText => Link is null ? "" : Bidi.Ltr(Link);

    public void Update(ExportDestination value)
    {
        if (Destination == value) return;
        Destination = value;

        OnPropertyChanged(string.Empty);
        // A link that appears when the copy reaches "done" triggers its QR fetch here.
        _ = LoadQrAsync();
    }

    public async Task LoadQrAsync()
    {
        var link = Link;
        if (link is null || _qrFor == link) return;

        // Recorded before the await, so a second call for the same link during the fetch returns
        // early.
        _qrFor = link;
        try
        {
            // The picture is requested by job id, and the returned bytes are decoded into a
            // bitmap.
            using var stream = new MemoryStream(await _owner.Agent.GetExportCloudQrAsync(_jobId));
            Qr = new Avalonia.Media.Imaging.Bitmap(stream);
        }
        catch (Exception)
        {
            // Cleared so the next call retries; the previous Qr bitmap stays as it was.
            _qrFor = null;
        }
    }

    [RelayCommand]
    private async Task CopyLinkAsync()
    {
        var link = Link;
        if (link is null) return;

        await ClipboardText.CopyAsync(link);
        _owner.NoteExportMessage("لینک کپی شد.");
    }

    public bool LinkRevoked => Destination.Kind == "cloud" && Destination.State == "revoked";
    public string LinkState => HasLink ? "لینک فعال" : LinkRevoked ? "لینک لغو شده" : "";

    [RelayCommand]
    private Task DeleteCloud()
    {
        // The command finishes at once; whether the delete runs is left to the owner's
        // confirmation flow.
        _owner.AskExportConfirm(
            "حذف از ابر",
            "ویدیو از فضای ابری حذف می‌شود و لینک و QR آن برای همیشه از کار می‌افتد. ادامه می‌دهید؟",
            () => _owner.DeleteExportCloudAsync(_jobId));
        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task RevokeLink()
    {
        _owner.AskExportConfirm(
            "لغو لینک",
            "لینک و QR این ویدیو بلافاصله از کار می‌افتد؛ ویدیو در ابر می‌ماند و بعداً می‌توانید لینک جدید بسازید. ادامه می‌دهید؟",
            () => _owner.RevokeExportLinkAsync(_jobId));
        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task RegenerateLink()
    {
        _owner.AskExportConfirm(
            "ساخت لینک جدید",
            "لینک و QR قبلی بلافاصله باطل می‌شود و یک لینک تازه ساخته می‌شود. ادامه می‌دهید؟",
            () => _owner.RegenerateExportLinkAsync(_jobId));
        return Task.CompletedTask;
    }
}
