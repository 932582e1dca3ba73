using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One named zone on the camera zone editor: its name, "N کادر", a choose button to make it
/// the current zone, and a remove button.
/// </summary>
public sealed partial class AlarmZoneRow : ObservableObject
{
    private AlarmEditor _editor;

    public AlarmZoneRow(AlarmEditor editor, string id, string name, MotionMask[] boxes, bool inAlarm)
    {
        _editor = editor;
        Id = id;
        // Fields are seeded directly, so construction raises no change notifications.
        _name = name;
        _boxes = boxes;
        _inAlarm = inAlarm;
    }

    public string Id { get; }

    [ObservableProperty] private string _name;
    [ObservableProperty] private MotionMask[] _boxes;

    /// <summary>The zone being edited right now.</summary>
    [ObservableProperty] private bool _current;

    [ObservableProperty] private bool _inAlarm;

    /// <summary>
    /// Follows Boxes only when the array is replaced. Changing elements in place leaves it stale.
    /// </summary>
    public string BoxCount => PersianDisplay.Digits(Boxes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " کادر";

    [RelayCommand]
    private void Choose() => _editor.CurrentZone = this;

    [RelayCommand]
    private void Remove() => _editor.RemoveZone(this);

    partial void OnBoxesChanged(MotionMask[] value) => OnPropertyChanged(nameof(BoxCount));
}
