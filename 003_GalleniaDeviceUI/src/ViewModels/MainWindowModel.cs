/*
 * Selectable list items. NvrInputChoice wraps one NVR input with selection and preview state, and
 * it invokes the owner's callback on every change of Selected so the owner can recompute aggregate
 * state. PlaybackChannelChoice holds a channel number with an optional name and snapshot.
 */
using System.Text.Json;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class NvrInputChoice : ObservableObject
{
    private readonly NvrInput _input;
    private readonly Action _selectionChanged;
    [ObservableProperty] private bool _selected;
    [ObservableProperty] private Bitmap? _preview;
    [ObservableProperty] private bool _previewUnavailable;

    public NvrInputChoice(NvrInput input, Action selectionChanged)
    {
        _input = input;
        _selectionChanged = selectionChanged;
    }
    public int Number => _input.Number;
    /// <summary>
    /// Pads the number to two digits, so input 3 named "Gate" becomes "03  Gate" before digit
    /// conversion.
    /// </summary>
    public string Label => PersianDisplay.Digits($"{_input.Number:D2}  {_input.Name}");
    /// <summary>
    /// Fires on every change, including ones set from code, not only user clicks.
    /// </summary>
    partial void OnSelectedChanged(bool value) => _selectionChanged();
}

public sealed partial class PlaybackChannelChoice : ObservableObject
{
    public PlaybackChannelChoice(int channel) => Channel = channel;

    public int Channel { get; }
    public string Number => PersianDisplay.Digits(Channel.ToString(System.Globalization.CultureInfo.InvariantCulture));
    /// <summary>
    /// A non-empty name is shown as a literal; null or empty falls back to a numbered channel
    /// label.
    /// </summary>
    public string Title => Name is { Length: > 0 } name
        ? Loc.Literal(name)
        : PersianDisplay.Digits($"کانال {Channel}");
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Title))] private string? _name;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSnapshot))] private Bitmap? _snapshot;
    public bool HasSnapshot => Snapshot is not null;
}
