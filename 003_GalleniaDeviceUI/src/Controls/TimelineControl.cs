/*
 * Draws a zoomable, pannable time window over recordings and lets the user click to seek, drag to
 * pan, and adjust a cut selection. StartTime and Hours set the window, and X maps any time to a
 * pixel across Bounds.Width. Render draws either one track or, when Lanes has more than one entry,
 * one bar per lane; both paths end in RenderAxis, which draws the ruler, the cut selection and the
 * playhead on top. The pointer handlers share _pressPoint, _pressStart, _dragging and _handle. A
 * press records them and captures the pointer, a move drags a handle or pans, and a release ends
 * the handle drag, reports RangeChanged after a pan, or raises SeekRequested for a plain click.
 * The wheel and arrow keys pan, zoom or nudge handles, with ClampToDay keeping the window inside
 * DayStart..DayEnd.
 */
using System.Collections.Specialized;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Controls;
/// <summary>Recording stripe synchronized with the visible time window.</summary>
public sealed class TimelineControl : Control {
    /// <summary>
    /// When Lanes holds more than one lane, Render and the hover logic switch to the per-lane
    /// layout and ignore Segments.
    /// </summary>
    public static readonly StyledProperty<IReadOnlyList<TimelineLane>?> LanesProperty = AvaloniaProperty.Register<TimelineControl, IReadOnlyList<TimelineLane>?>(nameof(Lanes));
    public IReadOnlyList<TimelineLane>? Lanes { get => GetValue(LanesProperty); set => SetValue(LanesProperty, value); }
    public const double LaneTop = 22;
    /// <summary>
    /// More than six lanes shrink each bar to 5px with a 2px gap; otherwise bars are 9px with a 4px
    /// gap. For example, 7 lanes give (5, 2).
    /// </summary>
    public static (double Height, double Gap) LaneSize(int lanes) => lanes > 6 ? (5, 2) : (9, 4);
    /// <summary>
    /// Two or more lanes need 22 + lanes × (height + gap) + 12, so 3 lanes give 22 + 39 + 12 = 73
    /// and 8 lanes give 22 + 56 + 12 = 90. Fewer than two lanes use the fixed single-track height
    /// of 68.
    /// </summary>
    public static double HeightFor(int lanes) => lanes >= 2 ? LaneTop + lanes * (LaneSize(lanes).Height + LaneSize(lanes).Gap) + 12 : 68;
    /// <summary>
    /// A single lane does not count as multi-lane, so a one-entry list still renders the single
    /// track from Segments.
    /// </summary>
    private bool MultiLane => Lanes is { Count: > 1 };
    /// <summary>
    /// With Lanes null the count is 0, which yields the larger 9px / 4px sizing.
    /// </summary>
    private double LaneHeight => LaneSize(Lanes?.Count ?? 0).Height;
    private double LaneGap => LaneSize(Lanes?.Count ?? 0).Gap;
    public static readonly StyledProperty<IReadOnlyList<LostStorageRange>?> LostRangesProperty = AvaloniaProperty.Register<TimelineControl, IReadOnlyList<LostStorageRange>?>(nameof(LostRanges));
    public static readonly StyledProperty<bool> LoadingProperty = AvaloniaProperty.Register<TimelineControl, bool>(nameof(Loading));
    public static readonly StyledProperty<IBrush?> LostBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(LostBrush));
    public IReadOnlyList<LostStorageRange>? LostRanges { get => GetValue(LostRangesProperty); set => SetValue(LostRangesProperty, value); }
    public bool Loading { get => GetValue(LoadingProperty); set => SetValue(LoadingProperty, value); }
    /// <summary>
    /// Has no setter; its value comes only from the dynamic resource binding made in the
    /// constructor, like the other brush properties.
    /// </summary>
    public IBrush? LostBrush => GetValue(LostBrushProperty);
    public static readonly StyledProperty<IReadOnlyList<MotionInterval>?> MotionProperty = AvaloniaProperty.Register<TimelineControl, IReadOnlyList<MotionInterval>?>(nameof(Motion));
    public static readonly StyledProperty<IBrush?> MotionBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(MotionBrush));
    public IReadOnlyList<MotionInterval>? Motion { get => GetValue(MotionProperty); set => SetValue(MotionProperty, value); }
    public IBrush? MotionBrush => GetValue(MotionBrushProperty);
    public static readonly StyledProperty<IReadOnlyList<PlaybackSegment>?> SegmentsProperty = AvaloniaProperty.Register<TimelineControl, IReadOnlyList<PlaybackSegment>?>(nameof(Segments));
    public static readonly StyledProperty<DateTimeOffset> StartTimeProperty = AvaloniaProperty.Register<TimelineControl, DateTimeOffset>(nameof(StartTime));
    /// <summary>
    /// The window defaults to 24 hours.
    /// </summary>
    public static readonly StyledProperty<double> HoursProperty = AvaloniaProperty.Register<TimelineControl, double>(nameof(Hours), 24);
    /// <summary>
    /// DayStart and DayEnd bound every pan and zoom through ClampToDay; if DayEnd is not after
    /// DayStart, no bound applies.
    /// </summary>
    public static readonly StyledProperty<DateTimeOffset> DayStartProperty = AvaloniaProperty.Register<TimelineControl, DateTimeOffset>(nameof(DayStart));
    public static readonly StyledProperty<DateTimeOffset> DayEndProperty = AvaloniaProperty.Register<TimelineControl, DateTimeOffset>(nameof(DayEnd));
    public DateTimeOffset DayStart { get => GetValue(DayStartProperty); set => SetValue(DayStartProperty, value); }
    public DateTimeOffset DayEnd { get => GetValue(DayEndProperty); set => SetValue(DayEndProperty, value); }
    public static readonly StyledProperty<bool> CutModeProperty = AvaloniaProperty.Register<TimelineControl, bool>(nameof(CutMode));
    public static readonly StyledProperty<DateTimeOffset> SelectionStartProperty = AvaloniaProperty.Register<TimelineControl, DateTimeOffset>(nameof(SelectionStart));
    public static readonly StyledProperty<DateTimeOffset> SelectionEndProperty = AvaloniaProperty.Register<TimelineControl, DateTimeOffset>(nameof(SelectionEnd));
    public static readonly StyledProperty<IBrush?> SelectionBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(SelectionBrush));
    public bool CutMode { get => GetValue(CutModeProperty); set => SetValue(CutModeProperty, value); }
    public DateTimeOffset SelectionStart { get => GetValue(SelectionStartProperty); set => SetValue(SelectionStartProperty, value); }
    public DateTimeOffset SelectionEnd { get => GetValue(SelectionEndProperty); set => SetValue(SelectionEndProperty, value); }
    public IBrush? SelectionBrush => GetValue(SelectionBrushProperty);
    /// <summary>
    /// Raised by MoveHandle after either end of the cut range changes, carrying the new start and
    /// end.
    /// </summary>
    public event EventHandler<(DateTimeOffset, DateTimeOffset)>? SelectionChanged;

    public static readonly StyledProperty<DateTimeOffset> PositionProperty = AvaloniaProperty.Register<TimelineControl, DateTimeOffset>(nameof(Position));
    public static readonly StyledProperty<IBrush?> TrackBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(TrackBrush));
    public static readonly StyledProperty<IBrush?> RecordedBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(RecordedBrush));
    public static readonly StyledProperty<IBrush?> LabelBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(LabelBrush));
    public static readonly StyledProperty<IBrush?> PositionBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(PositionBrush));
    public static readonly StyledProperty<IBrush?> NetworkDiskBrushProperty = AvaloniaProperty.Register<TimelineControl, IBrush?>(nameof(NetworkDiskBrush));
    public IBrush? TrackBrush => GetValue(TrackBrushProperty);
    public IBrush? RecordedBrush => GetValue(RecordedBrushProperty);
    public IBrush? LabelBrush => GetValue(LabelBrushProperty);
    public IBrush? PositionBrush => GetValue(PositionBrushProperty);
    public IBrush? NetworkDiskBrush => GetValue(NetworkDiskBrushProperty);
    /// <summary>
    /// Segments, StartTime, Hours, Position and Bounds are missing here because OnPropertyChanged
    /// invalidates for them.
    /// </summary>
    static TimelineControl() => AffectsRender<TimelineControl>(TrackBrushProperty, RecordedBrushProperty, NetworkDiskBrushProperty, LabelBrushProperty, PositionBrushProperty, LostRangesProperty, LoadingProperty, LostBrushProperty, CutModeProperty, SelectionStartProperty, SelectionEndProperty, SelectionBrushProperty, MotionProperty, MotionBrushProperty, LanesProperty);
    /// <summary>
    /// Builds a new Typeface from Fonts.Ui on each access.
    /// </summary>
    private static Typeface LabelTypeface => new(Fonts.Ui);

    public IReadOnlyList<PlaybackSegment>? Segments { get => GetValue(SegmentsProperty); set => SetValue(SegmentsProperty, value); }
    public DateTimeOffset StartTime { get => GetValue(StartTimeProperty); set => SetValue(StartTimeProperty, value); }
    public double Hours { get => GetValue(HoursProperty); set => SetValue(HoursProperty, value); }
    public DateTimeOffset Position { get => GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

    /// <summary>
    /// Raised on release when the press neither grabbed a handle nor moved more than 8px; carries
    /// the time under the pointer.
    /// </summary>
    public event EventHandler<DateTimeOffset>? SeekRequested;
    /// <summary>
    /// Raised when a pan drag is released and after every wheel pan or zoom step, carrying the new
    /// window.
    /// </summary>
    public event EventHandler<(DateTimeOffset Start, double Hours)>? RangeChanged;

    public TimelineControl() {
        // Live theme wiring instead of values probed once at startup.
        Bind(LostBrushProperty, new DynamicResourceExtension("Danger"));
        Bind(TrackBrushProperty, new DynamicResourceExtension("Track"));
        Bind(RecordedBrushProperty, new DynamicResourceExtension("GalleniaTealBrush"));
        Bind(NetworkDiskBrushProperty, new DynamicResourceExtension("NetworkDiskBrush"));
        Bind(LabelBrushProperty, new DynamicResourceExtension("TextMuted"));
        Bind(PositionBrushProperty, new DynamicResourceExtension("TextPrimary"));
        Bind(SelectionBrushProperty, new DynamicResourceExtension("TintTeal"));
        Bind(MotionBrushProperty, new DynamicResourceExtension("GalleniaBlueBrush"));
        // Time must grow to the right for X and the pointer math, so the layout stays
        // left-to-right even under a right-to-left UI. Clipping hides spans drawn past the edges,
        // and focus lets the arrow keys reach OnKeyDown.
        FlowDirection = FlowDirection.LeftToRight;
        Cursor = new Cursor(StandardCursorType.Hand);
        ClipToBounds = true;
        Focusable = true;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
        base.OnPropertyChanged(change);
        // Moves the CollectionChanged subscription to the new list and unsubscribes from the old
        // one first, so a replaced list no longer triggers redraws. A list that does not raise
        // notifications redraws only when it is replaced.
        if (change.Property == SegmentsProperty) {
            if (_observedSegments is not null) {
                _observedSegments.CollectionChanged -= OnSegmentsChanged;
            }
            _observedSegments = Segments as INotifyCollectionChanged;
            if (_observedSegments is not null) {
                _observedSegments.CollectionChanged += OnSegmentsChanged;
            }
        }
        // These properties are not registered with AffectsRender, so the redraw is requested here.
        if (change.Property == SegmentsProperty || change.Property == StartTimeProperty ||
            change.Property == HoursProperty || change.Property == Visual.BoundsProperty ||
            change.Property == PositionProperty) {
            InvalidateVisual();
        }
    }

    // A segment arriving (e.g. the seeded session recording) redraws the bar.
    private void OnSegmentsChanged(object? sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

    public override void Render(DrawingContext context) {
        double width = Bounds.Width, height = Bounds.Height;
        // A zero-sized control has nothing to draw.
        if (width <= 0 || height <= 0) return;
        // A transparent background rectangle: Control doesn't paint one itself,
        // and without it the empty parts of the timeline would not take clicks.
        context.FillRectangle(Brushes.Transparent, new Rect(0, 0, width, height));

        var start = StartTime;
        // The span is floored at one second, so Hours of 0 still gives end = start + 1 s.
        var end = start.AddHours(Math.Max(1.0 / 3600, Hours));
        // The lane layout draws everything, its axis included, and returns early.
        if (MultiLane) { RenderLanes(context, width, start, end); return; }
        // The single track is 14px tall, with its top at 48% of the height; a 68px control places
        // it at y ≈ 32.6.
        var track = new Rect(0, height * 0.48, width, 14);
        if (TrackBrush is { } trackBrush) context.FillRectangle(trackBrush, track, 7);

        // Lost ranges are hidden while Loading is true.
        foreach (var lost in Loading ? Array.Empty<LostStorageRange>() : LostRanges ?? Array.Empty<LostStorageRange>()) {
            // Clamping to the window makes a range lying fully outside it collapse to zero width,
            // and the next line skips it.
            double left = Math.Clamp(X(lost.Start), 0, width), right = Math.Clamp(X(lost.End), 0, width);
            if (right <= left || LostBrush is null) continue;
            // A minimum width of 3px keeps very short losses visible.
            var seam = new Rect(left, track.Y + 2, Math.Max(3, right - left), track.Height - 4);
            // Recording lost with its disk: filled and hatched over the track.
            context.FillRectangle(LostBrush, seam, 2);
            // Clipping to the band stops the last hatch stroke from running past its right end.
            // Strokes start every 9px and slant 7px to the right.
            using var clip = context.PushClip(seam);
            for (double x = left; x < right; x += 9)
                context.DrawLine(new Pen(TrackBrush, 2), new Point(x, seam.Bottom), new Point(x + 7, seam.Top));
        }
        // Recorded coverage, with network-disk recordings tinted so the record
        // of what lived off-box is distinguishable at a glance.
        foreach (var segment in Segments ?? Array.Empty<PlaybackSegment>()) {
            // Each segment is cut to the window before mapping. With start 00:00, Hours 24 and
            // width 960, a 06:00–12:00 segment spans x = 240 to 480.
            var left = segment.Start < start ? start : segment.Start;
            var right = segment.End > end ? end : segment.End;
            if (right <= left) continue;
            double x1 = (left - start).TotalHours / Hours * width, x2 = (right - start).TotalHours / Hours * width;
            // A network-disk segment falls back to RecordedBrush when no network-disk brush is
            // set.
            var fill = segment.NetworkDisk ? NetworkDiskBrush ?? RecordedBrush : RecordedBrush;
            if (fill is not null) context.FillRectangle(fill, new Rect(x1, track.Y + 2, Math.Max(2, x2 - x1), track.Height - 4), 5);
            // Segments whose source is not "local" get a MotionBrush overlay. "cloud" covers the
            // full band height; any other non-local source gets only a 4px strip at the top.
            if (segment.Source != "local" && MotionBrush is { } sourceBrush)
                context.FillRectangle(sourceBrush, new Rect(x1, track.Y + 2, Math.Max(2, x2 - x1), segment.Source == "cloud" ? track.Height - 4 : 4), 2);
        }
        // While loading, the localized busy label is centered on the track.
        if (Loading) {
            var busy = new FormattedText(Loc.T("در حال بارگذاری…"), System.Globalization.CultureInfo.InvariantCulture, Loc.Flow, LabelTypeface, 12, LabelBrush);
            context.DrawText(busy, new Point(Math.Max(0, (width - busy.Width) / 2), track.Y + (track.Height - busy.Height) / 2));
        }

        // A thin rule *above* the track for device motion, so it never
        // camouflages the lost bands below.
        foreach (var interval in MotionTimeline.Merge(Motion ?? Array.Empty<MotionInterval>(), start, end))
            if (MotionBrush is { } b) context.FillRectangle(b, new Rect(X(interval.Start), track.Y - 7, Math.Max(6, X(interval.End) - X(interval.Start)), 5), 2.5f);

        // Hour ruler: ticks + small labels, then the cut handles and playhead.
        RenderAxis(context, track, width, start, end);
    }

    /// <summary>One stripe per camera on a shared axis, with the
    /// lost-recording summary on the first stripe.</summary>
    private void RenderLanes(DrawingContext context, double width, DateTimeOffset start, DateTimeOffset end) {
        // This method runs only when MultiLane holds, so Lanes here has at least two entries.
        var lanes = Lanes!;
        // The stack covers every bar without a trailing gap: 3 lanes at 9/4 give 3 × 13 − 4 =
        // 35px, starting at y = 22.
        var stack = new Rect(0, LaneTop, width, lanes.Count * (LaneHeight + LaneGap) - LaneGap);
        for (int i = 0; i < lanes.Count; i++) {
            var lane = lanes[i];
            // Lane i starts at 22 + i × (height + gap), so lane 2 at 9/4 starts at y = 48.
            var bar = new Rect(0, LaneTop + i * (LaneHeight + LaneGap), width, LaneHeight);
            if (TrackBrush is { } track) context.FillRectangle(track, bar, 4);
            // Each lane fills its spans with its own fully opaque color.
            var fill = new SolidColorBrush(lane.Color, 1);
            foreach (var span in lane.Segments) {
                double x1 = Math.Clamp(X(span.Start), 0, width), x2 = Math.Clamp(X(span.End), 0, width);
                // Skips spans that lie wholly outside the window; the clamped x values keep partly
                // visible spans inside the bar.
                if (span.End <= start || span.Start >= end || x2 < x1) continue;
                context.FillRectangle(fill, new Rect(x1, bar.Y + 1, Math.Max(2, x2 - x1), bar.Height - 2), 3);
                // Network-disk spans are marked by a 2px strip along the bar's bottom edge instead
                // of a different fill.
                if (span.NetworkDisk && NetworkDiskBrush is { } network)
                    context.FillRectangle(network, new Rect(x1, bar.Bottom - 3, Math.Max(2, x2 - x1), 2), 1);
            }
            // The lost-recording summary rides over the first lane only.
            if (i == 0)
                foreach (var lost in Loading ? Array.Empty<LostStorageRange>() : LostRanges ?? Array.Empty<LostStorageRange>()) {
                    double x1 = Math.Clamp(X(lost.Start), 0, width), x2 = Math.Clamp(X(lost.End), 0, width);
                    if (x2 > x1 && LostBrush is not null)
                        context.FillRectangle(LostBrush, new Rect(x1, bar.Y + 1, Math.Max(3, x2 - x1), bar.Height - 2), 2);
                }
            // Device motion rides as a weft of tiny marks along the lane's
            // top edge, so a device's motion reads at a glance.
            var weft = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255));
            // Per-lane motion is merged for the window and drawn in white at alpha 230, 3px tall
            // and at least 4px wide.
            foreach (var interval in MotionTimeline.Merge(lane.Motion, start, end))
                context.FillRectangle(weft, new Rect(X(interval.Start), bar.Y + 1, Math.Max(4, X(interval.End) - X(interval.Start)), 3), 1.5f);
        }
        // The busy label is centered on the whole lane stack rather than on one bar.
        if (Loading) {
            var busy = new FormattedText(Loc.T("در حال بارگذاری…"), System.Globalization.CultureInfo.InvariantCulture, Loc.Flow, LabelTypeface, 12, LabelBrush);
            context.DrawText(busy, new Point(Math.Max(0, (width - busy.Width) / 2), stack.Y + (stack.Height - busy.Height) / 2));
        }
        RenderAxis(context, stack, width, start, end);
    }

    // Hour ruler plus the cut handles and playhead, drawn last so they sit on
    // top of every lane.
    private void RenderAxis(DrawingContext context, Rect track, double width, DateTimeOffset start, DateTimeOffset end) {
        // About one interval per 100px, from 1 to 12 intervals. A width of 850 gives 8 intervals,
        // so 9 tick marks are drawn.
        int ticks = Math.Max(1, Math.Min(12, (int)(width / 100)));
        // The ruler follows the UI calendar: Persian month/day in Persian,
        // Gregorian elsewhere.
        var cal = Loc.Language == "fa" ? (System.Globalization.Calendar)new System.Globalization.PersianCalendar() : new System.Globalization.GregorianCalendar();
        for (int i = 0; i <= ticks; i++) {
            double x = width * i / ticks;
            context.DrawLine(new Pen(LabelBrush, 1), new Point(x, track.Bottom + 3), new Point(x, track.Bottom + 7));
            // The rightmost tick gets no label, since a label there would start past the edge.
            if (i == ticks) continue;
            // Windows over 24 hours label each tick with month/day from the chosen calendar.
            // Windows under 0.1 hours (6 minutes) show seconds; all others show HH:mm. The
            // 5-minute zoom step (≈ 0.083 h) therefore shows seconds.
            var point = start.AddHours(Hours * i / ticks);
            var local = point.LocalDateTime;
            string format = Hours > 24 ? $"{cal.GetMonth(local):00}/{cal.GetDayOfMonth(local):00}" : local.ToString(
                Hours < 0.1 ? "HH:mm:ss" : "HH:mm",
                System.Globalization.CultureInfo.InvariantCulture);
            var label = new FormattedText(Loc.Digits(Gallenia.Device.UI.Converters.PresentationConverter.Localize(format)), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, LabelTypeface, 12, LabelBrush);
            // Labels sit at the top (y = 0), 3px right of their tick, and are pulled left so they
            // stay inside the width.
            context.DrawText(label, new Point(Math.Clamp(x + 3, 0, Math.Max(0, width - label.Width)), 0));
        }

        // Cut mode: the selected range shaded, with a handle at each end.
        if (CutMode && SelectionEnd > SelectionStart) {
            double left = X(SelectionStart), right = X(SelectionEnd);
            // The shade covers only the visible part of the selection and extends 7px above and
            // below the track.
            var shade = new Rect(Math.Clamp(left, 0, width), track.Top - 7, Math.Max(0, Math.Clamp(right, 0, width) - Math.Clamp(left, 0, width)), track.Height + 14);
            if (SelectionBrush is { } shadeBrush) context.FillRectangle(shadeBrush, shade, 4);
            context.DrawRectangle(null, new Pen(RecordedBrush, 1), shade, 4, 4);
            // A handle is drawn only if its end lies inside the window. The 10px grip is clamped
            // so it stays on screen at the edges.
            foreach (var x in new[] { left, right }) {
                if (x < 0 || x > width) continue;
                context.FillRectangle(RecordedBrush, new Rect(Math.Clamp(x - 5, 0, Math.Max(0, width - 10)), track.Top - 10, 10, track.Height + 20), 4);
                context.DrawLine(new Pen(TrackBrush, 1.5), new Point(x, track.Top - 1), new Point(x, track.Bottom + 1));
            }
        }
        // The playhead shows only when Position lies inside the window. It is kept 4px from each
        // edge so its 4px-radius knob is not clipped.
        if (Position >= start && Position <= end) {
            double px = Math.Clamp(X(Position), 4, Math.Max(4, width - 4));
            context.DrawLine(new Pen(PositionBrush, 2), new Point(px, track.Top - 6), new Point(px, track.Bottom + 8));
            context.DrawEllipse(PositionBrush, null, new Point(px, track.Top - 6), 4, 4);
        }
    }

    /// <summary>
    /// Press state read by the move and release handlers. _pressStart fixes the window start at
    /// press time, so each pan step is measured from the press instead of adding up.
    /// </summary>
    private Point _pressPoint; private DateTimeOffset _pressStart; private bool _dragging;
    /// <summary>
    /// 0 means no handle is held, 1 the selection start, and 2 the selection end.
    /// </summary>
    private int _handle;

    protected override void OnPointerPressed(PointerPressedEventArgs e) {
        base.OnPointerPressed(e);
        // Only a left-button press starts a seek, pan or handle drag.
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
        _pressPoint = e.GetPosition(this);
        _pressStart = StartTime;
        _dragging = false;
        // Taking focus here lets the arrow keys then adjust the cut handles.
        Focus();
        // Near a cut handle? Grab it and resize instead of panning.
        _handle = 0;
        if (CutMode) {
            double dStart = Math.Abs(_pressPoint.X - X(SelectionStart));
            double dEnd = Math.Abs(_pressPoint.X - X(SelectionEnd));
            // A press within 14px of a handle grabs the nearer one, and ties go to the start. For
            // example, with a press at x = 100, the start at 110 and the end at 95, the end handle
            // is grabbed (10 > 5).
            if (Math.Min(dStart, dEnd) <= 14) _handle = dStart <= dEnd ? 1 : 2;
        }
        // Capture keeps moves arriving outside the control; the move and release handlers act only
        // while it holds.
        e.Pointer.Capture(this);
        e.Handled = true;
    }

    protected override void OnPointerMoved(PointerEventArgs e) {
        base.OnPointerMoved(e);
        // Width is floored at 1 so a zero-width control does not divide by zero.
        var hoveredTime = StartTime.AddHours(e.GetPosition(this).X / Math.Max(1, Bounds.Width) * Hours);
        // The half-gap offset splits each gap between its two neighbors. At 9/4 sizing, y = 35
        // gives (35 − 22 + 2) / 13 ≈ 1.15, so lane 1. In single-track mode the index is −1.
        int lane = MultiLane ? (int)Math.Floor((e.GetPosition(this).Y - LaneTop + LaneGap / 2) / (LaneHeight + LaneGap)) : -1;
        TimelineLane? hoveredLane = MultiLane && lane >= 0 && lane < Lanes!.Count ? Lanes[lane] : null;
        // In lane mode, hovering outside every lane leaves no spans; single-track mode checks
        // Segments.
        var laneSpans = hoveredLane?.Segments ?? (MultiLane ? null : Segments);
        bool recorded = laneSpans?.Any(s => hoveredTime >= s.Start && hoveredTime <= s.End) == true;
        // A lost range is reported only where nothing is recorded and the lane index is 0 or less,
        // which covers the first lane and single-track mode, where lost ranges are drawn.
        var lost = !recorded && lane <= 0 ? LostRanges?.FirstOrDefault(r => hoveredTime >= r.Start && hoveredTime <= r.End) : null;
        string? source = laneSpans?.FirstOrDefault(s => hoveredTime >= s.Start && hoveredTime <= s.End)?.Source;
        bool networkDisk = laneSpans?.FirstOrDefault(s => hoveredTime >= s.Start && hoveredTime <= s.End)?.NetworkDisk == true;
        // The tip prefers a lost range. Otherwise it depends on the source ("cloud", "local+cloud"
        // or "local"), combined with the network-disk flag for the last two; any other source
        // gives no tip.
        string? tip = lost is not null
            ? "از دست رفته: هارد " + lost.DiskName + " قطع شد/خراب شد"
            : source == "cloud" ? "ابر نوا" : source == "local+cloud" ? (networkDisk ? "هارد شبکه و ابر نوا" : "هارد دستگاه و ابر نوا") : source == "local" ? (networkDisk ? "هارد شبکه" : "هارد دستگاه") : null;
        // When hovering a lane, its label comes first, with the source tip appended after a
        // separator.
        ToolTip.SetTip(this, hoveredLane is null ? tip : hoveredLane.Label + (tip is null ? "" : "، " + tip));
        // The hover tooltip updates on every move; everything below runs only while this control
        // holds the pointer from a press.
        if (e.Pointer.Captured != this) return;
        var point = e.GetPosition(this);
        if (_handle != 0) {
            // The dragged time is clamped to the visible window, and MoveHandle keeps the start
            // before the end.
            MoveHandle(StartTime.AddHours(Math.Clamp(point.X / Math.Max(1, Bounds.Width), 0, 1) * Hours), _handle == 1);
            e.Handled = true; return;
        }
        double dx = point.X - _pressPoint.X;
        // An 8px dead zone keeps a slightly shaky click a seek rather than a pan.
        if (Math.Abs(dx) > 8) _dragging = true;
        // Dragging right moves the window earlier. With width 960 and Hours 24, dx = 40 shifts the
        // start back 1 hour. SetCurrentValue changes the value without replacing any binding on
        // StartTime.
        if (_dragging && Bounds.Width > 0)
            SetCurrentValue(StartTimeProperty, ClampToDay(_pressStart.AddHours(-dx / Bounds.Width * Hours), Hours, DayStart, DayEnd));
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e) {
        base.OnPointerReleased(e);
        if (e.Pointer.Captured != this) return;
        var point = e.GetPosition(this);
        e.Pointer.Capture(null);
        // A handle drag ends silently because MoveHandle already raised SelectionChanged.
        // Otherwise a pan reports the new window, and a click seeks to the clamped time under the
        // pointer.
        if (_handle != 0) { _handle = 0; }
        else if (_dragging) { RangeChanged?.Invoke(this, (StartTime, Hours)); }
        else if (Bounds.Width > 0) SeekRequested?.Invoke(this, StartTime.AddHours(Math.Clamp(point.X / Bounds.Width, 0, 1) * Hours));
        e.Handled = true;
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e) {
        base.OnPointerWheelChanged(e);
        // A horizontal wheel, or any wheel with Shift held, pans by 10% of the span; a positive
        // delta moves earlier. With Hours 6, each notch shifts 0.6 hours.
        if (e.Delta.X != 0 || e.KeyModifiers.HasFlag(KeyModifiers.Shift)) {
            double pan = (e.Delta.X != 0 ? e.Delta.X : e.Delta.Y) > 0 ? -Hours * 0.1 : Hours * 0.1;
            SetCurrentValue(StartTimeProperty, ClampToDay(StartTime.AddHours(pan), Hours, DayStart, DayEnd));
            RangeChanged?.Invoke(this, (StartTime, Hours));
            e.Handled = true; return;
        }
        // Zoom steps through fixed spans, from 24 hours down to 1 minute, and a positive Y delta
        // moves toward shorter spans. Hours is matched exactly, so a span not in this list is
        // treated as 24.
        double[] steps = [24, 12, 6, 3, 1, 0.25, 5.0 / 60, 1.0 / 60];
        int current = Array.IndexOf(steps, Hours); if (current < 0) current = 0;
        int next = Math.Clamp(current + (e.Delta.Y > 0 ? 1 : -1), 0, steps.Length - 1);
        // At either end of the list, the wheel does nothing and raises no event.
        if (next == current) return;
        // Keeps the time under the pointer fixed. With start 00:00, Hours 24 and the pointer at
        // mid-width, the focus is 12:00; zooming to 12 hours sets the start to 12:00 − 6 h =
        // 06:00.
        double fraction = Bounds.Width <= 0 ? 0.5 : Math.Clamp(e.GetPosition(this).X / Bounds.Width, 0, 1);
        var focus = StartTime.AddHours(Hours * fraction);
        SetCurrentValue(HoursProperty, steps[next]);
        // Hours already holds the new span here because the line above set it.
        SetCurrentValue(StartTimeProperty, ClampToDay(focus.AddHours(-Hours * fraction), Hours, DayStart, DayEnd));
        RangeChanged?.Invoke(this, (StartTime, Hours));
        e.Handled = true;
    }

    /// <summary>Keeps the visible window inside the selected day.</summary>
    public static DateTimeOffset ClampToDay(DateTimeOffset start, double hours, DateTimeOffset dayStart, DateTimeOffset dayEnd) {
        // If the day bounds are unset or reversed, the start is returned unchanged.
        if (dayEnd <= dayStart) return start;
        // The latest start lets the window end exactly at dayEnd; a window longer than the day is
        // pinned to dayStart. For the day 00:00–24:00 with 6 hours, a start of 20:00 becomes
        // 18:00.
        var latest = dayEnd.AddHours(-hours);
        if (latest < dayStart) latest = dayStart;
        return start < dayStart ? dayStart : start > latest ? latest : start;
    }

    /// <summary>
    /// Not clamped, so times outside the window map to negative x or to x beyond the width. Callers
    /// clamp or range-check the result.
    /// </summary>
    private double X(DateTimeOffset value) => (value - StartTime).TotalHours / Math.Max(1.0 / 3600, Hours) * Bounds.Width;

    public void MoveHandle(DateTimeOffset value, bool start) {
        // Both pointer and keyboard edits go through here and are ignored outside cut mode.
        if (!CutMode) return;
        // Keeps the start at least one second before the end, and the end at least one second
        // after the start. Both values are set as local values.
        if (start) SelectionStart = value >= SelectionEnd ? SelectionEnd.AddSeconds(-1) : value;
        else SelectionEnd = value <= SelectionStart ? SelectionStart.AddSeconds(1) : value;
        SelectionChanged?.Invoke(this, (SelectionStart, SelectionEnd));
    }

    // Fine keyboard adjustment of the cut handles (arrow keys = 1 second).
    protected override void OnKeyDown(KeyEventArgs e) {
        base.OnKeyDown(e);
        if (!CutMode || e.Key is not (Key.Left or Key.Right)) return;
        // A plain arrow moves the start handle and Shift+arrow moves the end, one second per
        // press.
        bool start = !e.KeyModifiers.HasFlag(KeyModifiers.Shift);
        var value = start ? SelectionStart : SelectionEnd;
        MoveHandle(value.AddSeconds(e.Key == Key.Right ? 1 : -1), start);
        e.Handled = true;
    }
    /// <summary>
    /// The collection whose change notifications trigger redraws, kept so OnPropertyChanged can
    /// unsubscribe when Segments is replaced.
    /// </summary>
    private INotifyCollectionChanged? _observedSegments;
}
