/*
 * Drives a detail panel for one analytics event picked from a list. It loads the event, its images
 * and a recording window from the agent client, and plays that window on a 45-second timeline.
 * OpenAsync, Previous, Next and Retry all go through LoadAsync, which resets the media, starts a
 * new cancellation source, and loads images and playback in parallel; results that arrive after a
 * newer load or Close are dropped. Timeline Position 0 maps to Moment minus 15 s and 45 maps to
 * Moment plus 30 s. A 200 ms dispatcher timer advances Position while playing, and Position writes
 * made outside the code are debounced as scrubs before seeking.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class FaceEventDetailViewModel : ObservableObject
{
    /// <summary>
    /// Used for the admin check and for handing enrollment, person editing and full playback back
    /// to the owning view.
    /// </summary>
    private readonly AnalyticsViewModel _owner;
    private readonly AgentClient _agent;
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Token source of the load in progress; ResetMedia cancels it so late results from an older
    /// event are discarded.
    /// </summary>
    private CancellationTokenSource? _request;
    private string[] _ids = [];
    private int _index;
    private AnalyticsEventPlayback? _playback;
    private PlaybackSegment? _segment;
    /// <summary>
    /// Set while the code itself writes Position, so OnPositionChanged does not treat that write as
    /// a scrub.
    /// </summary>
    private bool _ticking;
    /// <summary>
    /// Wall-clock time of the last tick, so Advance moves by real elapsed time rather than a fixed
    /// 200 ms.
    /// </summary>
    private DateTimeOffset _lastTick;
    /// <summary>
    /// When the wait for the decoder began; Tick gives up after 12 s of waiting.
    /// </summary>
    private DateTimeOffset _decoderWait;
    private bool _decoderReady;
    /// <summary>
    /// Debounce source for scrubs; Seek sets it to null, so the next Position change starts a new
    /// burst.
    /// </summary>
    private CancellationTokenSource? _scrub;
    /// <summary>
    /// Whether playback was running when the current scrub burst began, so the final seek can
    /// resume it.
    /// </summary>
    private bool _resumeScrub;

    [ObservableProperty] private bool _isOpen;
    [ObservableProperty] private bool _loading;
    [ObservableProperty] private bool _mediaLoading;
    [ObservableProperty] private bool _playbackLoading;
    [ObservableProperty] private string? _error;
    [ObservableProperty] private string? _imageMessage;
    [ObservableProperty] private string? _playbackMessage;
    [ObservableProperty] private AnalyticsEventDetail? _detail;
    [ObservableProperty] private Bitmap? _frame;
    [ObservableProperty] private Bitmap? _crop;
    [ObservableProperty] private bool _zoomFace;
    [ObservableProperty] private bool _playing;
    [ObservableProperty] private string? _playbackFile;
    [ObservableProperty] private double _playbackOffset;
    /// <summary>
    /// Default 10 places playback 5 s before Moment (10 - 15 = -5).
    /// </summary>
    [ObservableProperty] private double _position = 10;
    /// <summary>
    /// Raised just before Playing turns from true to false.
    /// </summary>
    public event Action? Pausing;

    public FaceEventDetailViewModel(AnalyticsViewModel owner, AgentClient agent)
    {
        _owner = owner;
        _agent = agent;
        _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Background, (_, _) => Tick());
        // The timer runs only while Playing; OnPlayingChanged starts and stops it.
        _timer.Stop();
    }

    public Task OpenAsync(string id, IEnumerable<string> currentList)
    {
        // Duplicates are removed by ordinal comparison. For example, ["a","b","a"] opened on "b"
        // becomes ["a","b"] with index 1.
        _ids = currentList.Distinct(StringComparer.Ordinal).ToArray();
        // An id not in the list becomes a one-item list, so _index is 0 and navigation is
        // disabled.
        if (!_ids.Contains(id)) _ids = [id];
        _index = Array.IndexOf(_ids, id);
        IsOpen = true;
        return LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Cancels any previous load and media before a new token source replaces it.
        ResetMedia();
        _request = new CancellationTokenSource();
        var ct = _request.Token;
        Loading = true;
        Error = null;
        NotifyNavigation();
        try
        {
            var detail = await _agent.GetAnalyticsEventDetailAsync(_ids[_index], ct);
            ct.ThrowIfCancellationRequested();
            if (detail is null)
            {
                Error = "این رویداد در دسترس نیست؛ ممکن است حذف یا منقضی شده باشد.";
                return;
            }
            Detail = detail;
            // Loading is cleared before media loads, so the header can show while images and video
            // are still pending.
            Loading = false;
            // Images and playback load concurrently on the same token, and either can be cancelled
            // by the next load.
            await Task.WhenAll(LoadImagesAsync(detail, ct), LoadPlaybackAsync(detail, ct));
        }
        catch (OperationCanceledException) { }
        catch (Exception)
        {
            // Failures after cancellation belong to a superseded load and are ignored.
            if (!ct.IsCancellationRequested)
                Error = "دریافت رویداد ممکن نشد؛ اتصال و دسترسی دوربین را بررسی کنید.";
        }
        finally
        {
            // On cancellation the newer load owns Loading, so it is left alone.
            if (!ct.IsCancellationRequested) Loading = false;
        }
    }

    private async Task LoadImagesAsync(AnalyticsEventDetail detail, CancellationToken ct)
    {
        MediaLoading = true;
        try
        {
            // The full frame is requested only when the detail has a frame URL; the face crop is
            // always requested.
            if (detail.FrameUrl is not null) Frame = await ReadBitmapAsync(true, detail.Event.Id, ct);
            Crop = await ReadBitmapAsync(false, detail.Event.Id, ct);
            ct.ThrowIfCancellationRequested();
            // DisplayImage falls back from frame to crop, so the message appears only when both
            // are missing.
            ImageMessage = DisplayImage is null ? "تصویر این رویداد موجود نیست یا از دیسک حذف شده است." : null;
        }
        catch (OperationCanceledException) { }
        finally
        {
            if (!ct.IsCancellationRequested)
            {
                MediaLoading = false;
                NotifyImage();
            }
        }
    }

    private async Task<Bitmap?> ReadBitmapAsync(bool frame, string id, CancellationToken ct)
    {
        try
        {
            // The frame argument selects the full-frame endpoint; otherwise the face-crop image is
            // fetched.
            var bytes = frame ? await _agent.GetAnalyticsEventFrameAsync(id, ct) : await _agent.GetAnalyticsImageAsync(id, ct);
            ct.ThrowIfCancellationRequested();
            if (bytes is null) return null;
            var bitmap = await Task.Run(() =>
            {
                using var stream = new MemoryStream(bytes);
                // Decoding runs off the UI thread, scaled to width 1280 for frames and 512 for
                // crops.
                return Bitmap.DecodeToWidth(stream, frame ? 1280 : 512, Avalonia.Media.Imaging.BitmapInterpolationMode.HighQuality);
            }, ct);
            // A bitmap finished after cancellation is disposed here, since no caller will take
            // ownership of it.
            if (ct.IsCancellationRequested) { bitmap.Dispose(); ct.ThrowIfCancellationRequested(); }
            return bitmap;
        }
        catch (OperationCanceledException) { throw; }
        catch (Exception) { return null; }
    }

    private async Task LoadPlaybackAsync(AnalyticsEventDetail detail, CancellationToken ct)
    {
        PlaybackLoading = true;
        try
        {
            // Asks for the recording around Moment on the event's channel.
            var playback = await _agent.GetAnalyticsEventPlaybackAsync(detail.Event.Channel, Moment, ct);
            ct.ThrowIfCancellationRequested();
            _playback = playback;
            OnPropertyChanged(nameof(HasRecording));
            // A null result and an event moment with no footage get different messages and leave
            // the timeline unset.
            if (playback is null) PlaybackMessage = "بررسی فیلم در این نسخهٔ سرویس در دسترس نیست.";
            else if (!playback.AvailableAtEvent) PlaybackMessage = "برای این لحظه فیلمی موجود نیست؛ ضبط خاموش بوده یا فیلم بازنویسی شده است.";
            else
            {
                // Playback aims to start 5 s before Moment; first is the segment covering Moment
                // itself.
                var start = Moment.AddSeconds(-5);
                var first = playback.Segments.First(s => s.Start <= Moment && s.End > Moment);
                // If the moment 5 s earlier is not recorded, start snaps to the start of the
                // segment covering Moment.
                if (!playback.Segments.Any(s => s.Start <= start && s.End > start)) start = first.Start;
                // Converted to seconds after playback.From and clamped. If From is Moment minus 15
                // s, a start of Moment minus 5 s gives 10.
                Seek(Math.Clamp((start - playback.From).TotalSeconds, 0, 45), true);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception)
        {
            if (!ct.IsCancellationRequested)
                PlaybackMessage = "بررسی فیلم انجام نشد؛ اتصال و دسترسی دوربین را بررسی کنید.";
        }
        finally { if (!ct.IsCancellationRequested) PlaybackLoading = false; }
    }

    public void Seek(double seconds, bool play)
    {
        // Any pending debounced scrub is cancelled, so its delayed seek cannot override this one.
        _scrub?.Cancel();
        _scrub?.Dispose();
        _scrub = null;
        var value = Math.Clamp(seconds, 0, 45);
        // Position is written under _ticking so this write does not start another scrub.
        _ticking = true;
        Position = value;
        _ticking = false;
        // Timeline value to wall time, for example value 10 gives Moment minus 5 s.
        var time = Moment.AddSeconds(value - 15);
        var segment = _playback?.Segments.FirstOrDefault(s => s.Start <= time && s.End > time);
        // Setting false first means a later true fires OnPlayingChanged again, restarting the
        // timer and the decoder wait for the new file.
        Playing = false;
        // The timeline end, or a gap with no covering segment, clears the file and shows a message
        // instead of playing.
        if (segment is null || value >= 45)
        {
            PlaybackFile = null;
            _segment = null;
            PlaybackMessage = value >= 45 ? "پایان بازهٔ رویداد" : "در این بخش از بازه، ضبطی موجود نیست.";
            return;
        }
        PlaybackMessage = play ? null : "برای دیدن این لحظه، پخش را بزنید.";
        _segment = segment;
        PlaybackFile = segment.File;
        // Offset of the target time inside the segment file, never negative.
        PlaybackOffset = Math.Max(0, (time - segment.Start).TotalSeconds);
        Playing = play;
    }

    private void Tick()
    {
        if (!Playing) return;
        var now = DateTimeOffset.UtcNow;
        if (!_decoderReady)
        {
            // If the decoder is not ready within 12 s of the wait starting, PlaybackEnded handles
            // it as an early end.
            if (now - _decoderWait > TimeSpan.FromSeconds(12)) PlaybackEnded();
            return;
        }
        var elapsed = Math.Max(0, (now - _lastTick).TotalSeconds);
        _lastTick = now;
        Advance(elapsed);
    }

    /// <summary>
    /// Moves the timeline forward; it is called by Tick and is also public.
    /// </summary>
    public void Advance(double seconds)
    {
        if (!Playing) return;
        var next = Math.Min(45, Position + seconds);
        var moment = Moment.AddSeconds(next - 15);
        // Reaching 45, having no segment, or passing the segment's end goes through Seek, which
        // picks the next segment or shows the gap or end message.
        if (next >= 45 || _segment is null || moment >= _segment.End) { Seek(next, true); return; }
        _ticking = true;
        Position = next;
        _ticking = false;
    }

    public void PlaybackEnded()
    {
        if (!Playing) return;
        // A player that stops more than 2 s before its segment ends, or with no segment, counts as
        // a failed playback.
        if (_segment is null || Moment.AddSeconds(Position - 15) < _segment.End.AddSeconds(-2))
        {
            Playing = false;
            PlaybackFile = null;
            PlaybackMessage = "پخش فیلم انجام نشد؛ دوباره تلاش کنید یا در بازپخش باز کنید.";
            return;
        }
        // Otherwise play continues at the segment's end. For example, End = Moment + 20 s gives
        // position 35.
        Seek((_segment.End - Moment).TotalSeconds + 15, true);
    }

    public void DecoderStateChanged(bool ready)
    {
        // Both timestamps are reset, so elapsed time excludes the wait and the 12 s timeout
        // restarts.
        _decoderReady = ready; _lastTick = _decoderWait = DateTimeOffset.UtcNow; OnPropertyChanged(nameof(Buffering));
    }

    /// <summary>
    /// Called without await from OnPositionChanged. Each call cancels the previous one, so only the
    /// last value of a 150 ms burst seeks.
    /// </summary>
    private async Task ScrubAsync(double value)
    {
        // Only the first call of a burst records the play state, because later calls find _scrub
        // set while playback is already paused.
        if (_scrub is null) _resumeScrub = Playing;
        _scrub?.Cancel();
        _scrub?.Dispose();
        _scrub = new CancellationTokenSource();
        var ct = _scrub.Token;
        Playing = false;
        try
        {
            await Task.Delay(150, ct);
            ct.ThrowIfCancellationRequested();
            // The panel may have closed during the delay.
            if (IsOpen) Seek(value, _resumeScrub);
        }
        catch (OperationCanceledException) { }
    }

    private void NotifyImage()
    {
        foreach (var name in new[] { nameof(DisplayImage), nameof(CanZoom), nameof(ShowBox), nameof(ZoomFrame), nameof(ImageMode) }) OnPropertyChanged(name);
    }

    private void NotifyNavigation()
    {
        OnPropertyChanged(nameof(CanPrevious));
        OnPropertyChanged(nameof(CanNext));
        OnPropertyChanged(nameof(Counter));
    }

    [RelayCommand]
    private Task Previous()
    {
        if (!CanPrevious) return Task.CompletedTask;
        // LoadAsync resets media first, so the previous event's images and playback are released.
        _index--;
        return LoadAsync();
    }

    [RelayCommand]
    private Task Next()
    {
        if (!CanNext) return Task.CompletedTask;
        _index++;
        return LoadAsync();
    }

    [RelayCommand] private Task Retry() => IsOpen ? LoadAsync() : Task.CompletedTask;

    [RelayCommand]
    private void TogglePlay()
    {
        if (Playing) { Playing = false; return; }
        // Pressing play at the end restarts from position 10.
        Seek(Position >= 45 ? 10 : Position, true);
    }

    /// <summary>
    /// Seek clamps the result to 0..45 and keeps the current play state.
    /// </summary>
    [RelayCommand] private void BackTen() => Seek(Position - 10, Playing);
    [RelayCommand] private void ForwardTen() => Seek(Position + 10, Playing);

    [RelayCommand]
    private Task Enroll()
    {
        // The event is wrapped in a new list-item view model for the owner's enrollment flow.
        if (CanEnroll && Detail is { } detail) return _owner.BeginEnrollmentAsync(new AnalyticsEventViewModel(_owner, detail.Event));
        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task Edit() => CanEdit && Detail?.Event.PersonId is { } id ? _owner.EditDetailPersonAsync(id) : Task.CompletedTask;

    [RelayCommand]
    private Task OpenPlayback() => Detail is { } detail ? _owner.OpenDetailPlaybackAsync(detail.Event.Channel, Moment) : Task.CompletedTask;

    [RelayCommand]
    public void Close()
    {
        IsOpen = false;
        ResetMedia();
        Error = null;
        // Clearing the list makes CanPrevious and CanNext false.
        _ids = [];
        NotifyNavigation();
    }

    private void ResetMedia()
    {
        _request?.Cancel();
        _request?.Dispose();
        _request = null;
        _scrub?.Cancel();
        _scrub?.Dispose();
        _scrub = null;
        Playing = false;
        PlaybackFile = null;
        _playback = null;
        _segment = null;
        Detail = null;
        var oldFrame = Frame;
        var oldCrop = Crop;
        // Bindings are cleared before the old bitmaps are disposed, so views never hold a disposed
        // image.
        Frame = Crop = null;
        oldFrame?.Dispose();
        oldCrop?.Dispose();
        ZoomFace = false;
        _ticking = true;
        Position = 10;
        _ticking = false;
        ImageMessage = PlaybackMessage = null;
        MediaLoading = PlaybackLoading = false;
        // _playback was cleared above, so HasRecording must be re-raised by hand.
        OnPropertyChanged(nameof(HasRecording));
    }

    partial void OnDetailChanged(AnalyticsEventDetail? value)
    {
        // Re-raises every computed label and flag that reads Detail.
        foreach (var name in new[] { nameof(PersonName), nameof(CameraName), nameof(DateLabel), nameof(CaptureLabel), nameof(ConfidenceLabel), nameof(CanEnroll), nameof(CanEdit), nameof(ClockLabel), nameof(StartLabel), nameof(EndLabel) }) OnPropertyChanged(name);
        NotifyImage();
    }

    partial void OnFrameChanged(Bitmap? value) => NotifyImage();
    partial void OnCropChanged(Bitmap? value) => NotifyImage();
    partial void OnZoomFaceChanged(bool value) => NotifyImage();
    /// <summary>
    /// Pausing fires only on a real true-to-false transition, before the value changes.
    /// </summary>
    partial void OnPlayingChanging(bool value) { if (!value && Playing) Pausing?.Invoke(); }

    partial void OnPlayingChanged(bool value)
    {
        if (value)
        {
            // Each start of play waits afresh for the decoder, so Tick does not advance until
            // DecoderStateChanged reports ready.
            _lastTick = _decoderWait = DateTimeOffset.UtcNow;
            _decoderReady = false;
            _timer.Start();
        }
        else
        {
            _timer.Stop();
        }
        OnPropertyChanged(nameof(PlayLabel));
        OnPropertyChanged(nameof(Buffering));
    }

    partial void OnPositionChanged(double value)
    {
        OnPropertyChanged(nameof(ClockLabel));
        // Only writes made outside the code start a debounced scrub.
        if (!_ticking) ScrubAsync(value);
    }

    public bool CanPrevious => IsOpen && _index > 0;
    public bool CanNext => IsOpen && _index < _ids.Length - 1;
    public string Counter => PersianDisplay.Digits($"{_index + 1} از {_ids.Length}");
    public string PersonName => string.IsNullOrWhiteSpace(Detail?.Event.PersonName) ? "ناشناس" : Detail!.Event.PersonName!;
    public string CameraName => PersianDisplay.Digits(Detail?.CameraName ?? "");
    public string DateLabel => Detail is null ? "" : PersianDisplay.Date(Detail.Event.Time, true, false);
    /// <summary>
    /// Uses the evidence capture time, then the event time, then the Unix epoch when there is no
    /// detail.
    /// </summary>
    public DateTimeOffset Moment => Detail?.Evidence?.CapturedAt ?? Detail?.Event.Time ?? DateTimeOffset.UnixEpoch;
    public string CaptureLabel => Detail?.Evidence is null ? "تصویر ذخیره‌شدهٔ رویداد" : "لحظهٔ تصویر: " + PersianDisplay.Date(Moment, true, false);
    public string ConfidenceLabel =>
        Detail?.Evidence?.MatchConfidence is { } confidence ? PersianDisplay.Digits($"شباهت چهره: {confidence * 100:0}٪") :
        Detail?.Event.PersonId is null ? "چهرهٔ ناشناس" : "امتیاز تطبیق برای این رویداد ذخیره نشده است";
    public bool CanEnroll => _owner.IsAdmin && Detail?.Event.Kind == "face";
    public bool CanEdit => CanEnroll && Detail?.Event.PersonId is not null;
    public bool CanZoom => Frame is not null && (Crop is not null || Detail?.Evidence?.Box is not null);
    /// <summary>
    /// Shows the crop when zoomed and a crop exists, otherwise the frame, otherwise the crop.
    /// </summary>
    public Bitmap? DisplayImage => ZoomFace && Crop is not null ? Crop : Frame ?? Crop;
    public bool ShowBox => Frame is not null && !ZoomFace && Detail?.Evidence?.Box is not null;
    /// <summary>
    /// Zoom was requested but only the full frame exists, so the view must zoom the frame itself.
    /// </summary>
    public bool ZoomFrame => ZoomFace && Crop is null && Frame is not null;
    public string ImageMode => Frame is null ? "فقط برش چهره موجود است" : ZoomFace ? "نمای نزدیک چهره" : "قاب کامل دوربین";
    /// <summary>
    /// False when there is no playback, because the lifted comparison with null is false.
    /// </summary>
    public bool HasRecording => _playback?.Segments.Count > 0;
    public string PlayLabel => Playing ? "مکث" : "پخش";
    public bool Buffering => Playing && !_decoderReady;
    /// <summary>
    /// Local wall time of the current Position; StartLabel and EndLabel give the times at positions
    /// 0 and 45.
    /// </summary>
    public string ClockLabel => PersianDisplay.Digits((Moment.AddSeconds(Position - 15)).ToLocalTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture));
    public string StartLabel => PersianDisplay.Digits(Moment.AddSeconds(-15).ToLocalTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture));
    public string EndLabel => PersianDisplay.Digits(Moment.AddSeconds(30).ToLocalTime().ToString("HH:mm:ss", CultureInfo.InvariantCulture));
}
