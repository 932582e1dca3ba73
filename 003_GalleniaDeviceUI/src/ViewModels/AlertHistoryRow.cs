using System.Globalization;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
namespace Gallenia.Device.UI.ViewModels;
// One entry of the notification log.  A sound alarm lands in the same log, so its
// fields surface here.
public sealed partial class AlertHistoryRow(AlertHistory item) : ObservableObject
{
    public AlertHistory Item { get; } = item;
    /// <summary>
    /// An alarm's own name takes precedence over the trigger category's name.
    /// </summary>
    public string Title => Item.AlarmName ?? AlarmTriggers.Name(Item.Category);
    public bool IsAlarm => Item.AlarmId is not null;

    public string? Subtitle => IsAlarm
        ? AlarmTriggers.Name(Item.Category) + (Item.Channel > 0 ? "، کانال " + PersianDisplay.Digits(Item.Channel.ToString(CultureInfo.InvariantCulture)) : "")
        : null;

    public string Time => AlertClock.Date(Item.Time);
    /// <summary>
    /// Any state not listed, "failed" included, shows the failure text.
    /// </summary>
    public string State => Item.State switch
    {
        "done" => "ارسال شد",
        "retry" => "تلاش دوباره",
        "queued" => "در صف",
        "recorded" => "ثبت شد",
        _ => "ارسال ناموفق"
    };

    public string? Caption => Item.Caption;
    public string Message => Item.Message;
    public bool Failed => Item.State == "failed";
    public string? SeverityLabel => Item.Severity is null ? null : AlarmTriggers.SeverityName(Item.Severity);
    public bool IsCritical => Item.Severity == "critical";
    public bool IsImportant => Item.Severity == "important";
    // Acknowledgement is someone's statement about a moment in the past, so it is offered on
    // alarm rows only and once.
    public bool CanAcknowledge => IsAlarm && !Acknowledged;
    /// <summary>
    /// Whether the row was acknowledged depends only on AckAt. A null AckBy concatenates as empty
    /// text.
    /// </summary>
    public bool Acknowledged => Item.AckAt is not null;
    public string? AckText => Item.AckAt is { } at
        ? "دیده شد: " + Item.AckBy + "، " + AlertClock.Date(at) : null;
    public bool HasPhoto => Photo is not null;
    [ObservableProperty]
    private Bitmap? _photo;

    /// <summary>
    /// HasPhoto is derived from Photo, so it has no change notification of its own and must be
    /// raised here.
    /// </summary>
    partial void OnPhotoChanged(Bitmap? value) => OnPropertyChanged(nameof(HasPhoto));
}
