/*
 * Wraps one camera as a selectable row in the saved-layout editor, sending selection changes and
 * up/down moves to that shared editor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class SavedLayoutCamera : ObservableObject
{
    private readonly SavedLayoutEditorViewModel _editor;
    [ObservableProperty] private bool _isSelected;
    /// <summary>
    /// Starts empty, and this class never sets it, so any order label comes from outside through
    /// the generated property.
    /// </summary>
    [ObservableProperty] private string _order = "";

    public SavedLayoutCamera(CameraInfo camera, SavedLayoutEditorViewModel editor)
    {
        _editor = editor;
        Id = camera.CameraId;
        GroupId = camera.GroupId;
        Title = PersianDisplay.Digits($"کانال {camera.Channel} · {camera.Name}");
    }

    public Guid Id { get; }
    public Guid? GroupId { get; }
    public string Title { get; }
    /// <summary>
    /// Remove reaches the editor only through this hook, since it just clears IsSelected.
    /// </summary>
    partial void OnIsSelectedChanged(bool value) => _editor.Select(this, value);
    /// <summary>
    /// The editor receives the raw offset: -1 for up, 1 for down.
    /// </summary>
    [RelayCommand] private void MoveUp() => _editor.Move(this, -1);
    [RelayCommand] private void MoveDown() => _editor.Move(this, 1);
    [RelayCommand] private void Remove() => IsSelected = false;
}
