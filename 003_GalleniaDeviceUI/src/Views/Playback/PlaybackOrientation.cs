/*
 * Keeps a video tile's channel in step with the workspace's selected playback channel and, for a
 * positive channel, fetches that camera's orientation from the agent into
 * CameraDisplayOrientation. Attach subscribes to PropertyChanged and refreshes once, while Dispose
 * unsubscribes and cancels any fetch still running.
 */
using System.ComponentModel;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Playback;

internal sealed class PlaybackOrientation : IDisposable
{
    private readonly CancellationTokenSource _lifetime = new();
    private readonly VideoTile _tile;
    private readonly WorkspaceViewModel _workspace;

    private PlaybackOrientation(VideoTile tile, WorkspaceViewModel workspace)
    {
        _tile = tile;
        _workspace = workspace;
        workspace.PropertyChanged += Changed;
        Refresh();
    }

    /// <summary>
    /// Returns null without subscribing when the tile's DataContext is not a WorkspaceViewModel;
    /// the caller owns the result and must dispose it.
    /// </summary>
    public static IDisposable? Attach(VideoTile tile)
    {
        if (tile.DataContext is not WorkspaceViewModel workspace)
        {
            return null;
        }

        return new PlaybackOrientation(tile, workspace);
    }

    private void Changed(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(WorkspaceViewModel.SelectedPlaybackChannel))
        {
            Refresh();
        }
    }

    /// <summary>
    /// Failures are swallowed below, so nothing escapes this async void method.
    /// </summary>
    private async void Refresh()
    {
        // No selection becomes channel 0, which the tile still receives, but no fetch follows.
        var channel = _workspace.SelectedPlaybackChannel ?? 0;
        _tile.Channel = channel;
        if (channel <= 0)
        {
            return;
        }

        try
        {
            // The revision is read before the await and passed to SetFetched along with the
            // fetched orientation.
            var revision = CameraDisplayOrientation.Revision(channel);
            CameraOrientation? orientation = await _workspace.Agent
                .GetCameraOrientationAsync(channel, _lifetime.Token)
                .ConfigureAwait(true);
            // Dispose may run during the await, so a late result is dropped.
            if (!_lifetime.IsCancellationRequested && orientation is not null)
            {
                CameraDisplayOrientation.SetFetched(channel, orientation, revision);
            }
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        _workspace.PropertyChanged -= Changed;
        _lifetime.Cancel();
        _lifetime.Dispose();
    }
}
