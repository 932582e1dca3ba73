/*
 * Wraps one analytics event, either a plate read or a face, as an entry of the owner's Events list
 * and derives its display texts from the event record. Two lazy caches sit behind the getters: the
 * relative-time group and the plate regex match. RefreshRelativeTime recomputes the time group,
 * and RefreshPresentation clears the plate cache and re-announces the derived texts. Update swaps
 * in a new record, refreshes these values, asks the owner to re-evaluate its latest recognition
 * and drops the now-stale image. The commands hand enrollment and detail viewing back to the
 * owner.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Services;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class AnalyticsEventViewModel(AnalyticsViewModel owner, Gallenia.Device.Contracts.AnalyticsEvent info) : ObservableObject, IDisposable
{
    public AnalyticsViewModel Owner { get; } = owner;
    private Gallenia.Device.Contracts.AnalyticsEvent info = info;
    public string Id => info.Id;
    public bool IsPlate => info.Kind == "plate";
    [ObservableProperty] public partial bool ShowTimeGroup { get; set; }
    /// <summary>
    /// This is a linear search of the owner's list and gives -1 when the entry is not in it.
    /// </summary>
    public int EntryIndex => Owner.Events.IndexOf(this);
    public bool IsRecognized => !IsPlate && !string.IsNullOrWhiteSpace(info.PersonName);
    /// <summary>
    /// This treats whitespace-only names as unknown, but PersonName below substitutes only for
    /// null.
    /// </summary>
    public string DisplayPersonName => string.IsNullOrWhiteSpace(info.PersonName) ? "ناشناس" : info.PersonName;
    /// <summary>
    /// A null Text yields null here, and the comparison with true turns that into false.
    /// </summary>
    public bool PlateIsLatin => info.Text?.Any(c => c is >= 'A' and <= 'Z' or >= 'a' and <= 'z') == true;
    public string PlateFallbackText => PlateIsLatin ? info.Text : PlateText;
    public string ClockLabel => PersianDisplay.Digits(info.Time.LocalDateTime.ToString("HH:mm", CultureInfo.InvariantCulture));
    private string? _relativeGroup;
    /// <summary>
    /// Computed on first read and changed afterwards only by RefreshRelativeTime, so it stays fixed
    /// until that is called.
    /// </summary>
    public string RelativeGroup => _relativeGroup ??= GetRelativeGroup();
    /// <summary>
    /// The buckets are under 1, 5 and 15 minutes, then today or a date. A 10-minute-old event falls
    /// into the third bucket. A future time gives a negative age and lands in the first bucket.
    /// </summary>
    private string GetRelativeGroup()
    {
        if (DateTimeOffset.Now - info.Time < TimeSpan.FromMinutes(1)) return "همین الان";
        if (DateTimeOffset.Now - info.Time < TimeSpan.FromMinutes(5)) return "چند دقیقه پیش";
        if (DateTimeOffset.Now - info.Time < TimeSpan.FromMinutes(15)) return "۵ دقیقه پیش";
        return info.Time.LocalDateTime.Date != DateTime.Now.Date ? PersianDisplay.Date(info.Time, false, false) : "امروز";
    }
    public string KindText => IsPlate ? "پلاک‌خوان" : "چهره";
    public string TimeLabel => PersianDisplay.Date(info.Time, true, false);
    public string PlateText => string.IsNullOrWhiteSpace(info.Text) ? "پلاک ناخوانا" : PersianDisplay.Digits(info.Text);
    private Match? _plateParts;
    /// <summary>
    /// The match runs on PlateText after digit conversion; .NET \d matches any Unicode decimal
    /// digit. The shape is two digits, letters, three digits and two digits, with optional spaces
    /// between them.
    /// </summary>
    private Match PlateParts => _plateParts ??= Regex.Match(PlateText, @"^(\d{2})\s*([\p{L}]+)\s*(\d{3})\s*(\d{2})$");
    public bool HasStructuredPlate => IsPlate && PlateParts.Success;
    /// <summary>
    /// When the match fails, the groups give empty strings rather than throwing.
    /// </summary>
    public string PlateStart => PlateParts.Groups[1].Value;
    public string PlateLetter => PlateParts.Groups[2].Value;
    public string PlateEnd => PlateParts.Groups[3].Value;
    public string PlateProvince => PlateParts.Groups[4].Value;
    public bool CanEnroll => !IsPlate && Owner.IsAdmin;
    public string PersonName => info.PersonName ?? "ناشناس";
    [ObservableProperty] public partial Bitmap? Image { get; set; }
    public void Update(Gallenia.Device.Contracts.AnalyticsEvent value)
    {
        // When the record is equal to the current one, nothing is notified and the image is kept.
        if (info == value) return;
        info = value;
        OnPropertyChanged(nameof(PersonName));
        RefreshPresentation();
        Owner.NotifyLatestRecognition();
        // The bitmap belonged to the previous record.
        Image?.Dispose();
        Image = null;
    }
    public void RefreshPresentation()
    {
        // The cache must be cleared before the notifications below, so the getters re-parse the
        // new text.
        _plateParts = null;
        RefreshRelativeTime();
        OnPropertyChanged(nameof(DisplayPersonName));
        OnPropertyChanged(nameof(IsRecognized));
        OnPropertyChanged(nameof(ClockLabel));
        OnPropertyChanged(nameof(HasStructuredPlate));
        OnPropertyChanged(nameof(PlateText));
        OnPropertyChanged(nameof(PlateStart));
        OnPropertyChanged(nameof(PlateLetter));
        OnPropertyChanged(nameof(PlateEnd));
        OnPropertyChanged(nameof(PlateProvince));
        OnPropertyChanged(nameof(PlateIsLatin));
        OnPropertyChanged(nameof(PlateFallbackText));
    }

    public void RefreshRelativeTime()
    {
        var group = GetRelativeGroup();
        // Raising the notification only on a real change avoids needless rebinding on repeated
        // calls.
        if (_relativeGroup == group)
        {
            return;
        }

        _relativeGroup = group;
        OnPropertyChanged(nameof(RelativeGroup));
    }

    [RelayCommand] private Task Enroll() => Owner.BeginEnrollmentAsync(this);
    /// <summary>
    /// Plate events have no detail view, so this completes immediately.
    /// </summary>
    [RelayCommand] private Task OpenDetail() => IsPlate ? Task.CompletedTask : Owner.OpenFaceEventAsync(Id);
    public void Dispose() { Image?.Dispose(); Image = null; }
}
