/*
 * Edits a weekly recording plan stored as a string with one character per day and hour, drawn as
 * seven rows of 24 cells. A left-button press sets an anchor cell and captures the pointer. Moves
 * update the opposite corner, and release calls Apply, which writes the PaintSlot digit into every
 * cell of the rectangle and pushes the new string back through the two-way Schedule property. The
 * anchor is the only drag state: Render reads it to overlay a translucent preview, and losing
 * capture discards it without writing. An invalid Schedule is drawn and edited as all continuous.
 */
namespace Gallenia.Device.UI.Controls;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.Contracts;

/// Haftalık kayıt planı seçicisi: 7×24 hücre, sürükleyerek üç durumdan birini uygular (ya da silgiyle boşaltır).
public sealed class RecordingScheduleGrid : Control
{
    public static readonly StyledProperty<string> ScheduleProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, string>(
            nameof(Schedule),
            RecordingSchedule.Fill(RecordingSlot.Continuous),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly StyledProperty<int> PaintSlotProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, int>(nameof(PaintSlot), (int)RecordingSlot.Continuous);

    public static readonly StyledProperty<double> RowHeightProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, double>(nameof(RowHeight), 22d);

    public static readonly StyledProperty<IBrush?> ContinuousFillProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, IBrush?>(nameof(ContinuousFill));

    public static readonly StyledProperty<IBrush?> MotionFillProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, IBrush?>(nameof(MotionFill));

    public static readonly StyledProperty<IBrush?> EmptyFillProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, IBrush?>(nameof(EmptyFill));

    public static readonly StyledProperty<IBrush?> SelectionStrokeProperty =
        AvaloniaProperty.Register<RecordingScheduleGrid, IBrush?>(nameof(SelectionStroke));

    /// <summary>
    /// Set only while a drag is in progress; null means no selection is pending, so pointer moves
    /// are ignored.
    /// </summary>
    private (int Day, int Hour)? _anchor;
    /// <summary>
    /// Cell under the pointer during a drag, forming the selection corner opposite the anchor.
    /// </summary>
    private (int Day, int Hour) _current;

    /// Canlı plan: gün ve saat başına bir karakter; geçersizse sürekli kayıt varsayılır.
    public string Schedule
    {
        get => GetValue(ScheduleProperty);
        set => SetValue(ScheduleProperty, value);
    }

    /// Sürükleme/tıklama ile yazılacak dilim: 0 sil, 1 sürekli, 2 hareketli.
    public int PaintSlot
    {
        get => GetValue(PaintSlotProperty);
        set => SetValue(PaintSlotProperty, value);
    }

    /// Satır yüksekliği.
    public double RowHeight
    {
        get => GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }

    public IBrush? ContinuousFill
    {
        get => GetValue(ContinuousFillProperty);
        set => SetValue(ContinuousFillProperty, value);
    }

    public IBrush? MotionFill
    {
        get => GetValue(MotionFillProperty);
        set => SetValue(MotionFillProperty, value);
    }

    public IBrush? EmptyFill
    {
        get => GetValue(EmptyFillProperty);
        set => SetValue(EmptyFillProperty, value);
    }

    public IBrush? SelectionStroke
    {
        get => GetValue(SelectionStrokeProperty);
        set => SetValue(SelectionStrokeProperty, value);
    }

    static RecordingScheduleGrid()
    {
        AffectsRender<RecordingScheduleGrid>(ScheduleProperty, PaintSlotProperty, ContinuousFillProperty, MotionFillProperty, EmptyFillProperty, SelectionStrokeProperty);
        AffectsMeasure<RecordingScheduleGrid>(RowHeightProperty);
    }

    public RecordingScheduleGrid()
    {
        // Grafikler hep sola-sağa okunur (zaman ekseni ve içerikleri LTR olmalı): arayüz dil yönü ızgara görünümünü de çevirmesin.
        FlowDirection = Avalonia.Media.FlowDirection.LeftToRight;
        ClipToBounds = true;
        Focusable = true;
        Cursor = new Cursor(StandardCursorType.Hand);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // Height is always seven rows; an unbounded width falls back to 528, which is 22 pixels
        // for each of 24 hours.
        return new Size(double.IsInfinity(availableSize.Width) ? 528 : availableSize.Width, RowHeight * 7);
    }

    /// <summary>
    /// One column per hour across the whole width, never narrower than 1 pixel.
    /// </summary>
    private double CellWidth => Math.Max(1d, Bounds.Width / 24);

    /// <summary>
    /// Positions outside the grid clamp to the nearest edge cell, so dragging past the control
    /// still selects up to day 6 or hour 23.
    /// </summary>
    private (int Day, int Hour) CellAt(Point p) => (
        Math.Clamp((int)(p.Y / RowHeight), 0, 6),
        Math.Clamp((int)(p.X / CellWidth), 0, 23));

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (!IsEnabled)
        {
            return;
        }

        var pointer = e.GetCurrentPoint(this);
        if (!pointer.Properties.IsLeftButtonPressed)
        {
            return;
        }

        // Capturing the pointer keeps move and release events coming here even when the drag
        // leaves the control, and gesture recognizers are kept from claiming the drag.
        e.PreventGestureRecognition();
        _anchor = _current = CellAt(pointer.Position);
        e.Pointer.Capture(this);
        e.Handled = true;
        InvalidateVisual();
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_anchor is null)
        {
            return;
        }

        var cell = CellAt(e.GetPosition(this));
        // Repaints only when the pointer crosses into another cell.
        if (cell != _current)
        {
            _current = cell;
            InvalidateVisual();
        }

        e.Handled = true;
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        if (_anchor is not { } anchor)
        {
            return;
        }

        // The final corner is read from the release position, even if no move event reported that
        // cell.
        _current = CellAt(e.GetPosition(this));
        // The anchor is cleared before capture is released, so OnPointerCaptureLost finds no
        // pending drag and leaves state alone.
        _anchor = null;
        e.Pointer.Capture(null);
        Apply(anchor, _current);
        e.Handled = true;
        InvalidateVisual();
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        // A capture taken away mid-drag drops the selection without writing anything.
        if (_anchor is null)
        {
            return;
        }

        _anchor = null;
        InvalidateVisual();
    }

    private void Apply((int Day, int Hour) a, (int Day, int Hour) b)
    {
        // Works on a copy of the schedule; cell (day, hour) is at index day*24 + hour, so day 2,
        // hour 5 is index 53.
        var cells = (RecordingSchedule.ValidSchedule(Schedule) ? Schedule : RecordingSchedule.Fill(RecordingSlot.Continuous)).ToCharArray();
        // PaintSlot is clamped to 0..2 and turned into its digit, so 7 writes '2' and -1 writes
        // '0'.
        var slot = (char)('0' + Math.Clamp(PaintSlot, 0, 2));
        // The toggle applies only to a single-cell click whose cell already holds the slot being
        // painted, not to a drag.
        if (a == b && cells[a.Day * 24 + a.Hour] == slot)
        {
            // Zaten aynı değerdeki tek hücreye tıklamak onu boşaltır.
            slot = '0';
        }

        // Min and Max normalise both corners, so dragging up-left fills the same rectangle as
        // dragging down-right.
        for (var day = Math.Min(a.Day, b.Day); day <= Math.Max(a.Day, b.Day); day++)
        {
            for (var hour = Math.Min(a.Hour, b.Hour); hour <= Math.Max(a.Hour, b.Hour); hour++)
            {
                cells[day * 24 + hour] = slot;
            }
        }

        // SetCurrentValue changes the value without replacing an existing binding, so the two-way
        // binding carries the new plan to its source.
        SetCurrentValue(ScheduleProperty, new string(cells));
    }

    public override void Render(DrawingContext context)
    {
        var schedule = RecordingSchedule.ValidSchedule(Schedule) ? Schedule : RecordingSchedule.Fill(RecordingSlot.Continuous);
        var cellWidth = CellWidth;
        var rowHeight = RowHeight;
        var empty = EmptyFill ?? Brushes.Gray;
        for (var day = 0; day < 7; day++)
        {
            for (var hour = 0; hour < 24; hour++)
            {
                var brush = schedule[day * 24 + hour] switch
                {
                    '1' => ContinuousFill ?? Brushes.Teal,
                    '2' => MotionFill ?? Brushes.Orange,
                    _ => empty,
                };
                // Every sixth hour boundary gets a wider 2-pixel gap, splitting the day into four
                // 6-hour blocks; other cells are separated by 0.75.
                var gap = hour % 6 == 0 && hour > 0 ? 2 : 0.75;
                context.DrawRectangle(brush, null, new Rect(hour * cellWidth + gap, day * rowHeight + 1.5, Math.Max(1, cellWidth - gap - 0.75), Math.Max(1, rowHeight - 3)), 3, 3);
            }
        }

        if (_anchor is { } anchor)
        {
            // The preview covers whole cells inclusively: anchor (day 1, hour 3) and current (day
            // 3, hour 5) span three days and three hours.
            var rect = new Rect(
                Math.Min(anchor.Hour, _current.Hour) * cellWidth,
                Math.Min(anchor.Day, _current.Day) * rowHeight,
                (Math.Abs(_current.Hour - anchor.Hour) + 1) * cellWidth,
                (Math.Abs(_current.Day - anchor.Day) + 1) * rowHeight).Deflate(0.5);
            var brush = PaintSlot switch { 1 => ContinuousFill, 2 => MotionFill, _ => empty };
            // The preview fill is drawn at 45% opacity so cells underneath stay visible, and the
            // outline is then drawn at full opacity.
            using (context.PushOpacity(0.45))
            {
                context.DrawRectangle(brush, null, rect, 4, 4);
            }

            context.DrawRectangle(null, new Pen(SelectionStroke ?? Brushes.White, 2), rect, 4, 4);
        }
    }
}
