using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One camera in the user editor, allowed or not for the user being edited.</summary>
public sealed partial class CameraAccessViewModel : ObservableObject
{
    public CameraAccessViewModel(CameraInfo camera) => Camera = camera;

    public CameraInfo Camera { get; }
    public int Channel => Camera.Channel;
    public string Name => Camera.Name;

    [ObservableProperty] private bool _isAllowed;
}
