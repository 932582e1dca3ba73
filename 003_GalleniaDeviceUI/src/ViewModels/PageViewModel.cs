using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public abstract partial class PageViewModel : ObservableObject
{
}
