/*
 * View-model wrappers for an analytics screen. Person and sample items each hold a replaceable
 * bitmap that they release in Dispose, while attendance rows and the small records format contract
 * data for display. Sample items send their open and delete commands back to the owning
 * AnalyticsViewModel, so they must be created with that owner.
 */
using System.Globalization;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
namespace Gallenia.Device.UI.ViewModels;

public sealed partial class AnalyticsPersonViewModel : ObservableObject, IDisposable
{
    [ObservableProperty] private int _entryIndex;
    [ObservableProperty] private Bitmap? _image;
    public AnalyticsPersonViewModel(AnalyticsPerson info) => Info = info;
    /// <summary>
    /// Takes the first text element rather than the first char, so a surrogate pair or a combining
    /// sequence stays whole; a blank name falls back to a question-mark glyph.
    /// </summary>
    public string Initial => StringInfo.GetNextTextElement(string.IsNullOrWhiteSpace(Name) ? "؟" : Name.Trim());
    public string GroupLabel => string.IsNullOrWhiteSpace(Group) ? "بدون گروه" : Group;
    public bool Enabled => Info.Enabled;
    /// <summary>
    /// Always yields ten dots, and the first min(count, 10) are filled: for example, 3 samples give
    /// 3 filled and 7 empty. The array is rebuilt on each read.
    /// </summary>
    public IReadOnlyList<AnalyticsSampleDot> SampleDots => Enumerable.Range(0, 10).Select(i => new AnalyticsSampleDot(i < Info.Samples.Count)).ToArray();
    public AnalyticsPerson Info { get; }
    public string Name => Info.Name;
    public string Group => Info.Group;
    public string SampleCount => PersianDisplay.Digits($"{Info.Samples.Count} نمونه");
    public string EnabledLabel => Info.Enabled ? "فعال" : "غیرفعال";
    /// <summary>
    /// Setting Image to null after disposing it goes through the generated setter, so bound views
    /// are notified to drop the released bitmap.
    /// </summary>
    public void Dispose() { Image?.Dispose(); Image = null; }
}
public sealed partial class AnalyticsSampleViewModel : ObservableObject, IDisposable
{
    readonly AnalyticsViewModel _owner;
    [ObservableProperty] private Bitmap? _image;
    public AnalyticsSampleViewModel(AnalyticsViewModel owner, string personId, string id) { _owner = owner; PersonId = personId; Id = id; }
    public string? SourceEventId { get; init; }
    [RelayCommand] private Task OpenDetail() => _owner.OpenSampleEventAsync(this);
    public string PersonId { get; }
    public string Id { get; }
    [RelayCommand] private Task Delete() => _owner.DeleteSampleAsync(this);
    public void Dispose() { Image?.Dispose(); Image = null; }
}

public sealed record AttendanceRowViewModel(AttendanceRow Info)
{ public int EntryIndex { get; set; }
    public string Initial => StringInfo.GetNextTextElement(string.IsNullOrWhiteSpace(Name) ? "؟" : Name.Trim());
    public string Name => Info.Name; public string Group => Info.Group;
    public string Arrival => Time(Info.FirstSeen); public string LastSeen => Time(Info.LastSeen);
    public bool HasEvent => Info.CropEventId is not null;
    public bool Present => Info.Present; public string Status => Present ? "حاضر" : "غایب";
    /// <summary>
    /// Converts to local time before formatting as 24-hour HH:mm:ss with invariant culture, then
    /// passes the text through PersianDisplay.Digits; a missing time shows a dash.
    /// </summary>
    private static string Time(DateTimeOffset? t) => t is null ? "—" : PersianDisplay.Digits(t.Value.LocalDateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture)); }
public sealed record AnalyticsGroupChoice(string Value, string Label, bool Selected);
public sealed record AnalyticsSampleDot(bool Filled);
public sealed record AnalyticsRange(int Hours, string Label);
