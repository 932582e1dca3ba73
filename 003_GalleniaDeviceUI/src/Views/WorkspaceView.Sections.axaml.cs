using Avalonia.Controls;
using Avalonia.Threading;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views.Playback;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    private readonly DispatcherTimer _playbackClock = new() { Interval = TimeSpan.FromSeconds(1) };
    private IDisposable? _playbackOrientation;

    private WorkspaceViewModel? Workspace => DataContext as WorkspaceViewModel;

    /// <summary>Joins the section pages to the builders and the timeline to the view model.</summary>
    private void WireSections()
    {
        UpdateTabHost.Content = BuildDeviceUpdatePage();
        StartupTabHost.Content = StartupInlineTemplate.Build();
        SyncStreamList.ItemTemplate = CreatePlaybackStreamTemplate();

        Timeline.SeekRequested += (_, position) => Workspace?.TimelineSeek(position);
        Timeline.RangeChanged += (_, range) => Workspace?.TimelineRangeChanged(range.Start, range.Hours);
        Timeline.SelectionChanged += (_, range) => Workspace?.SetCutRange(range.Item1, range.Item2);
        PlaybackVideo.Ended += (_, _) => Workspace?.PlaybackEnded();

        // The playback position advances once a second while the playback page plays.
        _playbackClock.Tick += (_, _) =>
        {
            if (Workspace is { IsPlayback: true } workspace) workspace.TickPlayback();
        };
        AttachedToVisualTree += (_, _) => _playbackClock.Start();
        DetachedFromVisualTree += (_, _) => _playbackClock.Stop();
        DataContextChanged += (_, _) =>
        {
            _playbackOrientation?.Dispose();
            _playbackOrientation = PlaybackOrientation.Attach(PlaybackVideo);
        };
    }
}
