using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    /// <summary>
    /// Settings ▸ Live Streaming — the per-camera live stream editor: primary-source picker,
    /// quality presets, stream path and copy-URL.
    /// </summary>
    public partial class LiveStreamingView : UserControl
    {
        public LiveStreamingView()
        {
            // Builds the controls from the paired LiveStreamingView.axaml markup; without this
            // call the view renders empty.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
