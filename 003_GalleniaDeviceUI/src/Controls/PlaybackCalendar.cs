/*
 * Draws a month grid of dates itself and turns pointer and key input into a picked date. Layout()
 * finds the month's first day, that day's grid column from the locale's week start, and the
 * month's day count. CellRect, DayAt and Render all use it, so hit-testing and drawing agree, and
 * columns mirror when Loc.IsRtl is set. Days and OtherDays decide which dates can be picked; Pick
 * writes SelectedDate, raises DatePicked and redraws. The _hover and _focus fields carry pointer
 * and keyboard position between events, and each handler that changes them ends in
 * InvalidateVisual so Render shows the change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Controls;

public sealed class PlaybackCalendar : Control
{
    /// <summary>
    /// The grid is seven columns by six rows under a header strip; MeasureOverride and hit-testing
    /// both derive from these three sizes.
    /// </summary>
    public const double CellWidth = 40.0;
    public const double CellHeight = 34.0;
    public const double HeaderHeight = 24.0;

    /// <summary>
    /// Two-way by default, so the write made in Pick flows back to a bound source.
    /// </summary>
    public static readonly StyledProperty<DateOnly?> SelectedDateProperty = AvaloniaProperty.Register<PlaybackCalendar, DateOnly?>(nameof(SelectedDate), default(DateOnly?), defaultBindingMode: BindingMode.TwoWay);
    /// <summary>
    /// Only the year and month matter: every use passes it through CalendarText.FirstOfMonth, so
    /// any day inside the month selects that month.
    /// </summary>
    public static readonly StyledProperty<DateOnly> MonthProperty = AvaloniaProperty.Register<PlaybackCalendar, DateOnly>(nameof(Month), DateOnly.FromDateTime(DateTime.Today), defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<IReadOnlySet<DateOnly>?> DaysProperty = AvaloniaProperty.Register<PlaybackCalendar, IReadOnlySet<DateOnly>?>(nameof(Days), default(IReadOnlySet<DateOnly>?));
    public static readonly StyledProperty<IReadOnlySet<DateOnly>?> OtherDaysProperty = AvaloniaProperty.Register<PlaybackCalendar, IReadOnlySet<DateOnly>?>(nameof(OtherDays), default(IReadOnlySet<DateOnly>?));
    /// <summary>
    /// The default is evaluated once, when the type's static fields initialise, so it does not
    /// advance on its own; set it to keep the marker current.
    /// </summary>
    public static readonly StyledProperty<DateOnly> TodayProperty = AvaloniaProperty.Register<PlaybackCalendar, DateOnly>(nameof(Today), DateOnly.FromDateTime(DateTime.Today));

    /// <summary>
    /// Date under the pointer, or null when the pointer is over the header, a blank cell or outside
    /// the grid.
    /// </summary>
    private DateOnly? _hover;
    /// <summary>
    /// Keyboard cursor date; it may sit on a day that cannot be picked, and Render draws its ring
    /// only while keyboard focus is within the control.
    /// </summary>
    private DateOnly? _focus;

    public DateOnly? SelectedDate
    {
        get => GetValue(SelectedDateProperty);
        set => SetValue(SelectedDateProperty, value);
    }

    public DateOnly Month
    {
        get => GetValue(MonthProperty);
        set => SetValue(MonthProperty, value);
    }

    public IReadOnlySet<DateOnly>? Days
    {
        get => GetValue(DaysProperty);
        set => SetValue(DaysProperty, value);
    }

    public IReadOnlySet<DateOnly>? OtherDays
    {
        get => GetValue(OtherDaysProperty);
        set => SetValue(OtherDaysProperty, value);
    }

    public DateOnly Today
    {
        get => GetValue(TodayProperty);
        set => SetValue(TodayProperty, value);
    }

    /// <summary>
    /// Raised only from Pick, after SelectedDate has already been written.
    /// </summary>
    public event EventHandler<DateOnly>? DatePicked;

    static PlaybackCalendar()
    {
        AffectsRender<PlaybackCalendar>(SelectedDateProperty, MonthProperty, DaysProperty, OtherDaysProperty, TodayProperty);
        // Without this default the control could not take focus and OnKeyDown would not fire.
        FocusableProperty.OverrideDefaultValue<PlaybackCalendar>(true);
    }

    public PlaybackCalendar()
    {
        // Pin the grid to left-to-right so the calendar order is unaffected
        // by the RTL page language; column mapping handles RTL separately.
        FlowDirection = FlowDirection.LeftToRight;
        ClipToBounds = false;
    }

    public bool IsPickable(DateOnly day)
    {
        // A null set counts as containing nothing, so with both sets null no day is pickable.
        return Days?.Contains(day) == true || OtherDays?.Contains(day) == true;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // Always requests 280 by 228 whatever space is offered; six rows hold any month, since a
        // 31-day month starting in the last column ends at index 36, row 5.
        return new Size(7 * CellWidth, HeaderHeight + 6 * CellHeight);
    }

    // Grid column of a weekday: 0 is the locale's first weekday.
    private int Column(DayOfWeek day)
    {
        // Example: with a week start of Saturday (6), Monday (1) maps to (1 - 6 + 7) % 7 = 2.
        return (((int)day) - ((int)CalendarText.WeekStart) + 7) % 7;
    }

    // Cells are absolute grid-relative (drawing context carries no chrome
    // offset); column spans run LTR in drawing order and mirror for RTL.
    private Rect CellRect(int row, int column)
    {
        // The row stays the same under RTL; only the drawn column flips, so logical column 0 is
        // drawn at the right edge.
        var drawColumn = Loc.IsRtl ? 6 - column : column;
        return new Rect(drawColumn * CellWidth, HeaderHeight + row * CellHeight, CellWidth, CellHeight);
    }

    private (DateOnly First, int Column, int Count) Layout()
    {
        var first = CalendarText.FirstOfMonth(Month);
        return (first, Column(first.DayOfWeek), CalendarText.DaysInMonth(first));
    }

    private Rect RectOf(DateOnly day)
    {
        var (first, column, _) = Layout();
        // The 1st sits at the layout column and each later day one cell on, wrapping to the next
        // row every seven cells.
        var index = column + (day.DayNumber - first.DayNumber);
        return CellRect(index / 7, index % 7);
    }

    private DateOnly? DayAt(Point p)
    {
        // Points below the sixth row are not rejected here; they produce an index past the day
        // count and fall out at the range check.
        if (p.Y < HeaderHeight || p.X < 0 || p.X >= 7 * CellWidth)
        {
            return null;
        }
        var row = (int)((p.Y - HeaderHeight) / CellHeight);
        var drawColumn = (int)(p.X / CellWidth);
        var logical = Loc.IsRtl ? 6 - drawColumn : drawColumn;
        var (first, firstColumn, count) = Layout();
        // Example: X 95 gives drawn column 2, or logical 4 under RTL; Y 75 gives row 1; with the
        // 1st in column 3 the index is 7 + 4 - 3 = 8, the 9th.
        var index = row * 7 + logical - firstColumn;
        // Negative indexes are the blank cells before the 1st; indexes at or past count are blanks
        // after the month ends.
        return index < 0 || index >= count ? null : first.AddDays(index);
    }

    private IBrush Brush(string key, IBrush fallback)
    {
        // Looks the key up for the current theme variant and falls back to the given brush when it
        // is missing or not a brush.
        return this.TryFindResource(key, ActualThemeVariant, out var o) && o is IBrush brush ? brush : fallback;
    }

    public override void Render(DrawingContext context)
    {
        var font = this.TryFindResource("FontPersian", out var o) && o is FontFamily family
            ? family
            : FontFamily.Default;
        var face = new Typeface(font);
        var bold = new Typeface(font, weight: FontWeight.Bold);
        // A themed corner radius larger than 8 is capped at 8.
        var radius = Math.Min((double)(this.TryFindResource("Radius8", out var r) && r is CornerRadius cr ? cr.TopLeft : 8), 8);
        var ink = Brush("TextPrimary", Brushes.White);
        var muted = Brush("TextMuted", Brushes.Gray);
        var disabled = Brush("DisabledText", Brushes.DimGray);
        var teal = Brush("GalleniaTealBrush", Brushes.Teal);
        var availableFill = Brush("TintTeal", Brushes.DarkCyan);
        var otherFill = Brush("TintBlue", Brushes.SteelBlue);
        var onAccent = Brush("OnAccent", Brushes.White);
        var now = Brush("GalleniaBlueBrush", Brushes.DodgerBlue);
        var hover = Brush("RowHover", Brushes.Gray);
        var ring = Brush("AccentEdge", teal);

        // Weekday headers, in information order, at the top of each column.
        for (var column = 0; column < 7; column++)
        {
            // Header column N names the weekday N days after the week start, the inverse of
            // Column, so headers line up with the dates below.
            var day = (DayOfWeek)((((int)CalendarText.WeekStart) + column) % 7);
            DrawCentered(CalendarText.Weekday(day), CellRect(0, column).WithY(0).WithHeight(HeaderHeight), face, 11,
                day == DayOfWeek.Friday && Loc.Language != "en" ? Brush("Danger", muted) : muted);
        }

        var (first, firstColumn, count) = Layout();
        // Without keyboard focus no ring is drawn, even though _focus keeps its date for the next
        // time focus arrives.
        var focused = IsKeyboardFocusWithin ? _focus : null;

        for (var i = 0; i < count; i++)
        {
            var day = first.AddDays(i);
            var cell = firstColumn + i;
            var rect = CellRect(cell / 7, cell % 7);
            var inner = rect.Deflate(new Thickness(3, 2));
            var available = Days?.Contains(day) ?? false;
            // A day in both sets is treated as available only, so at most one fill is painted.
            var other = !available && (OtherDays?.Contains(day) ?? false);

            // The fill ranks available over other and selection over both;
            // hover only shows on pickable days.
            var selected = SelectedDate == day;
            IBrush textBrush = disabled;
            var typeface = face;
            if (selected)
            {
                context.DrawRectangle(teal, null, inner, radius, radius);
                textBrush = onAccent;
                typeface = bold;
            }
            else if (available)
            {
                context.DrawRectangle(availableFill, null, inner, radius, radius);
                textBrush = ink;
                typeface = bold;
            }
            else if (other)
            {
                context.DrawRectangle(otherFill, null, inner, radius, radius);
                textBrush = ink;
            }
            // Drawn after the fill so it tints on top of it; the selected day and unpickable days
            // get no hover.
            if (!selected && _hover == day && (available || other))
            {
                context.DrawRectangle(hover, null, inner, radius, radius);
            }
            // Inset one more pixel than the fill so the two-pixel pen stays inside the cell.
            if (focused == day)
            {
                context.DrawRectangle(null, new Pen(ring, 2), inner.Deflate(1), radius, radius);
            }

            // Today's number is raised three pixels to leave room for the dot drawn below it.
            DrawCentered(CalendarText.Number(CalendarText.DayOfMonth(day)), rect, typeface, 13, textBrush, day == Today ? -3 : 0);
            if (day == Today)
            {
                // On a selected day the dot takes the on-accent colour so it stays visible against
                // the teal fill.
                context.DrawEllipse(selected ? onAccent : now, null, new Point(rect.Center.X, inner.Bottom - 5), 2.2, 2.2);
            }
        }

        void DrawCentered(string text, Rect cell, Typeface typeface, double size, IBrush brush, double dy = 0)
        {
            // Invariant culture and left-to-right keep the digit string exactly as
            // CalendarText.Number returned it; the offsets centre the measured text in the cell.
            var ft = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, size, brush);
            context.DrawText(ft, new Point(cell.X + (cell.Width - ft.Width) / 2, cell.Y + (cell.Height - ft.Height) / 2 + dy));
        }
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var day = DayAt(e.GetPosition(this));
        // Redraw only when the pointer crosses into a different cell or off the grid.
        if (day == _hover)
        {
            return;
        }
        _hover = day;
        Cursor = day is { } d && IsPickable(d) ? new Cursor(StandardCursorType.Hand) : Cursor.Default;
        InvalidateVisual();
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        if (_hover != null)
        {
            _hover = null;
            InvalidateVisual();
        }
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var day = DayAt(e.GetPosition(this));
        // Clicks on blank or unpickable cells are left unhandled so they continue to route.
        if (day is { } d && IsPickable(d))
        {
            // Moving the keyboard cursor here lets arrow keys continue from the clicked day.
            _focus = d;
            Pick(d);
            e.Handled = true;
        }
    }

    protected override void OnGotFocus(GotFocusEventArgs e)
    {
        base.OnGotFocus(e);
        var first = CalendarText.FirstOfMonth(Month);
        // The existing cursor is kept only when it falls in the shown month.
        if (_focus is not { } f || CalendarText.FirstOfMonth(f) != first)
        {
            // Focus is seeded when no focus position exists yet or it lies outside the shown month.
            // It prefers the selection if it is in the shown month, then today if it is in that
            // month, else the 1st.
            var seed = SelectedDate is { } s && CalendarText.FirstOfMonth(s) == first
                ? s
                : Today >= first && Today < CalendarText.AddMonths(first, 1) ? Today : first;
            _focus = seed;
        }
        InvalidateVisual();
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        InvalidateVisual();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // With no cursor yet, keys start from the selection, then from Today.
        var current = _focus ?? SelectedDate ?? Today;
        // Under RTL the columns are mirrored, so visual left is the next day and Left adds one;
        // Home and End go to the first or last pickable day of the month, else its first or last
        // day.
        DateOnly? next = e.Key switch
        {
            Key.Left => current.AddDays(Loc.IsRtl ? 1 : -1),
            Key.Right => current.AddDays(Loc.IsRtl ? -1 : 1),
            Key.Up => current.AddDays(-7),
            Key.Down => current.AddDays(7),
            Key.PageUp => SameDay(current, -1),
            Key.PageDown => SameDay(current, 1),
            Key.Home => FirstPickable(CalendarText.FirstOfMonth(current), 1) ?? CalendarText.FirstOfMonth(current),
            Key.End => FirstPickable(CalendarText.AddMonths(current, 1).AddDays(-1), -1) ?? CalendarText.AddMonths(current, 1).AddDays(-1),
            _ => null
        };

        if (next is { } n)
        {
            _focus = n;
            // Moving the cursor out of the shown month switches Month to it, so the grid follows
            // the cursor.
            if (CalendarText.FirstOfMonth(n) != CalendarText.FirstOfMonth(Month))
            {
                Month = n;
            }
            InvalidateVisual();
            e.Handled = true;
            return;
        }

        // Enter and Space pick only a pickable cursor day; otherwise the key reaches the base
        // handler.
        if ((e.Key == Key.Enter || e.Key == Key.Space) && IsPickable(current))
        {
            Pick(current);
            e.Handled = true;
            return;
        }

        base.OnKeyDown(e);
    }

    // Same day number in another month, clamped to that month's length.
    private static DateOnly SameDay(DateOnly day, int months)
    {
        var next = CalendarText.AddMonths(day, months);
        // Example: moving the 31st into a 30-day month gives Math.Min(31, 30) = 30, so 29 days are
        // added to the date AddMonths returns.
        return next.AddDays(Math.Min(CalendarText.DayOfMonth(day), CalendarText.DaysInMonth(next)) - 1);
    }

    private DateOnly? FirstPickable(DateOnly from, int step)
    {
        var first = CalendarText.FirstOfMonth(from);
        // The loop stops once stepping leaves the month of the starting day, so a month with no
        // pickable day returns null.
        for (var d = from; CalendarText.FirstOfMonth(d) == first; d = d.AddDays(step))
        {
            if (IsPickable(d))
            {
                return d;
            }
        }
        return null;
    }

    private void Pick(DateOnly day)
    {
        // Setting the property before raising the event means handlers already see the new
        // SelectedDate.
        SelectedDate = day;
        DatePicked?.Invoke(this, day);
        InvalidateVisual();
    }
}
