using System.Collections.Generic;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// جلسهٔ پخشِ یک دوربین در پخشِ هم‌زمان: بخش‌ها و بازه‌های حرکتِ آن، فایلِ باز، وضعیتِ پخش و گزینهٔ خروجی.
/// </summary>
public sealed partial class PlaybackStreamViewModel : ObservableObject
{
	/// <summary>نام دوربین؛ تهی تا وقتی نامی در دست نیست.</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(Title), nameof(HasCameraName))]
	private string? _cameraName;

	/// <summary>برچسبِ «کانال …» با رقم‌های فارسی.</summary>
	public string Label => PersianDisplay.Digits($"کانال {Channel}");

	/// <summary>آیا نام دوربین داده شده است.</summary>
	public bool HasCameraName => CameraName is not null;

	/// <summary>برچسبِ کانال به‌همراهِ نام دوربین، اگر باشد.</summary>
	public string Title => CameraName is null ? Label : $"{Label}، {CameraName}";

	/// <summary>رنگ ثابتِ کانال.</summary>
	public Color Color { get; }

	/// <summary>قلم‌موی ساخته‌شده از رنگِ کانال.</summary>
	public IBrush Brush { get; }

	/// <summary>آیا این جلسهٔ نخست است.</summary>
	public bool IsPrimary { get; }

	/// <summary>جلسهٔ نخست برداشتنی نیست.</summary>
	public bool CanRemove => !IsPrimary;

	/// <summary>فراخوانیِ برداشتنِ این جلسه از فهرست.</summary>
	private readonly System.Action<PlaybackStreamViewModel>? _remove;

	/// <summary>
	/// When remove is null, the Remove command does nothing. A primary session reports CanRemove as
	/// false.
	/// </summary>
	public PlaybackStreamViewModel(int channel, Color color, bool primary, System.Action<PlaybackStreamViewModel>? remove = null)
	{
		Channel = channel;
		Color = color;
		// Built once here; Color has no setter, so Brush always matches it.
		Brush = new SolidColorBrush(color);
		IsPrimary = primary;
		_remove = remove;
	}

	/// <summary>
	/// Changing the channel refreshes Label and Title, but Color and Brush stay as they were at
	/// construction.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(Label), nameof(Title))]
	private int _channel;

	[ObservableProperty]
	private string? _totalLabel;

	/// <summary>برداشتنِ این کانال از فهرست.</summary>
	[RelayCommand]
	private void Remove() => _remove?.Invoke(this);

	/// <summary>بخش‌های ضبط‌شده.</summary>
	[ObservableProperty]
	private IReadOnlyList<PlaybackSegment> _segments = [];

	/// <summary>بازه‌های حرکت.</summary>
	[ObservableProperty]
	private MotionInterval[] _motion = [];

	/// <summary>فایلِ پخش.</summary>
	[ObservableProperty]
	private string _playbackFile = "";

	/// <summary>جایگاهِ کنونیِ پخش.</summary>
	[ObservableProperty]
	private double _playbackOffset;

	/// <summary>تندیِ پخش؛ ۱ سرعتِ واقعی است.</summary>
	[ObservableProperty]
	private double _playbackSpeed = 1;

	/// <summary>پخشِ وارونه.</summary>
	[ObservableProperty]
	private bool _playbackReverse;

	[ObservableProperty]
	private bool _originalAspect = true;

	/// <summary>آیا کاشی در حالِ پخش است.</summary>
	[ObservableProperty]
	private bool _tilePlaying;

	/// <summary>در این بازه ضبطی نیست.</summary>
	[ObservableProperty]
	private bool _noRecording;

	/// <summary>در حالِ بارگذاری.</summary>
	[ObservableProperty]
	private bool _loading;

	/// <summary>
	/// Plain fields rather than observable properties, so writing Current or Ended raises no change
	/// notification.
	/// </summary>
	internal PlaybackSegment? Current;

	internal PlaybackSegment? Ended;

	/// <summary>
	/// Like Version, PrepareVersion is a plain counter field. Changing either one notifies no
	/// bindings.
	/// </summary>
	internal int Version;

	internal int PrepareVersion;

	/// <summary>آیا این کانال در خروجی گرفته می‌شود.</summary>
	[ObservableProperty]
	private bool _exportSelected = true;
}
