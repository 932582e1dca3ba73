/*
 * Connects a face event detail sheet to its view model and video tile. It passes the tile's live
 * flag to the model. When the model raises Pausing, it copies the current frame into a still
 * image, and it drops that still when playback restarts or the shown item, file or offset changes.
 * It also saves keyboard focus when the sheet opens and restores it on close, and maps Escape and
 * the arrow keys to close, next and previous.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class FaceEventDetailView : UserControl
{
    private FaceEventDetailViewModel? _model;
    private IInputElement? _previousFocus;
    /// <summary>
    /// Still frame owned by this view, shown in PausedFrame; ClearPause disposes it and sets it to
    /// null.
    /// </summary>
    private RenderTargetBitmap? _paused;

    public FaceEventDetailView()
    {
        InitializeComponent();
        EventVideo.PropertyChanged += (_, e) =>
        {
            if (e.Property == VideoTile.IsLiveProperty)
                _model?.DecoderStateChanged(EventVideo.IsLive);
        };
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        // Detach the handlers from the old model first, so a replaced model no longer drives this
        // view.
        if (_model is not null)
        {
            _model.Pausing -= CapturePause;
            _model.PropertyChanged -= Changed;
        }

        base.OnDataContextChanged(e);
        _model = DataContext as FaceEventDetailViewModel;
        if (_model is not null)
        {
            _model.Pausing += CapturePause;
            _model.PropertyChanged += Changed;
        }
    }

    private void Changed(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FaceEventDetailViewModel.IsOpen))
        {
            if (_model?.IsOpen == true)
            {
                _previousFocus = TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement();
                // Focus is posted so it runs later on the UI thread; IsOpen is checked again in
                // case the sheet closed in between.
                Dispatcher.UIThread.Post(() => { if (_model?.IsOpen == true) CloseDetail?.Focus(); });
            }
            else { ClearPause(); _previousFocus?.Focus(); }
        }

        if (e.PropertyName is nameof(FaceEventDetailViewModel.Detail) or nameof(FaceEventDetailViewModel.PlaybackFile) or nameof(FaceEventDetailViewModel.PlaybackOffset) ||
            (e.PropertyName == nameof(FaceEventDetailViewModel.Playing) && _model?.Playing == true)) ClearPause();
    }

    private void CapturePause()
    {
        // Only a live tile at least one pixel wide and tall is captured; otherwise any existing
        // still is kept.
        if (EventVideo is not { IsLive: true } || EventVideo.Bounds.Width < 1 || EventVideo.Bounds.Height < 1) return;
        ClearPause();
        // Size is the tile bounds cut to whole pixels at 96 DPI, so 640.7 by 360.2 becomes 640 by
        // 360.
        _paused = new(new((int)EventVideo.Bounds.Width, (int)EventVideo.Bounds.Height), new(96, 96));
        _paused.Render(EventVideo);
        PausedFrame.Source = _paused;
    }

    private void ClearPause()
    {
        PausedFrame.Source = null; _paused?.Dispose(); _paused = null;
    }

    private void OnPlaybackEnded(object? sender, EventArgs e) => _model?.PlaybackEnded();

    private void OnSheetKeyDown(object? sender, KeyEventArgs e)
    {
        if (_model?.IsOpen != true) return;
        if (e.Key == Key.Escape) { _model.Close(); e.Handled = true; return; }

        // Arrow keys raised by a Slider are left to the slider.
        if (e.Source is not Slider && e.Key is Key.Left or Key.Right)
        {
            // In right-to-left layouts Left moves to the next item; otherwise Right does.
            if (e.Key == (Loc.IsRtl ? Key.Left : Key.Right)) _model.NextCommand.Execute(null);
            else _model.PreviousCommand.Execute(null);
            e.Handled = true;
        }
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _model?.Close(); ClearPause();
        base.OnDetachedFromVisualTree(e);
    }
}
