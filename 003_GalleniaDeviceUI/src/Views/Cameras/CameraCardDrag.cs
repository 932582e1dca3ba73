using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Cameras;

/// <summary>
/// Moves one camera card, or the cards selected with it, with the pointer, without Avalonia's
/// <c>DragDrop</c> service. The folder it is released into is taken from the folder list beneath the
/// pointer, or else the channel of the card or empty position under it, both tested by position.
/// The pointer is captured while the card is held, and lists scroll when it rests near their edges.
/// </summary>
public sealed partial class CameraCardDrag
{
    /// <summary>How far the pointer travels before a press is taken as a move rather than a click.</summary>
    public const double Threshold = 6;

    /// <summary>The strips at the top and the bottom of a list that scroll it while a card is held, and how far each step scrolls.</summary>
    private const double EdgeZone = 28, EdgeStep = 14;

    private readonly CameraRowView _card;
    private readonly Control _handle;
    private Point? _start;
    private bool _fromHandle, _dragging;
    private IPointer? _pointer;
    private TopLevel? _top;
    private Point _last;
    private Border? _label;
    private TextBlock? _hint;
    private ListBoxItem? _highlight;
    private ScrollViewer? _folderScroll;
    private DispatcherTimer? _edgeTimer;

    /// <summary>
    /// The drag in progress. Starting another drag cancels this one, so only one card acts on the pointer.
    /// </summary>
    public static CameraCardDrag? Active { get; private set; }

    /// <summary>The cameras this drag carries: the press card alone, or every card selected.</summary>
    public IReadOnlyList<CameraRowViewModel> Cameras { get; private set; } = Array.Empty<CameraRowViewModel>();
    public string Title { get; private set; } = "";
    public string Hint { get; private set; } = "";
    public CameraCardDrag(CameraRowView card, Control handle)
    {
        _card = card;
        _handle = handle;
    }

    public FolderChoice? TargetFolder { get; private set; }
    public int? TargetChannel { get; private set; }

    /// <summary>True while the pointer is over a folder or a channel the cameras can be dropped on.</summary>
    private bool Allowed => TargetFolder is not null || TargetChannel is not null;

    private CameraRowViewModel? Row => _card.DataContext as CameraRowViewModel;

    /// <summary>
    /// Takes the press. A press on the handle is captured at once; a press anywhere else with a mouse
    /// becomes a move only once the pointer has travelled <see cref="Threshold"/>, and is left to the
    /// card otherwise, so a click behaves as a click.
    /// </summary>
    public void OnPressed(object? sender, PointerPressedEventArgs e)
    {
        // Clears state from an earlier press whose release never arrived.
        Reset();
        if (Row?.Owner is not { CanManageCameras: true } || !e.GetCurrentPoint(_card).Properties.IsLeftButtonPressed)
            return;
        // Presses on the card's own buttons, text boxes, combo boxes and sliders stay theirs.
        var source = e.Source as Visual;
        _fromHandle = source is not null && (source == _handle || _handle.IsVisualAncestorOf(source));
        if (!_fromHandle)
        {
            // A touch or pen press off the handle is left to the card, so only the handle drags
            // with those pointers.
            if (e.Pointer.Type != PointerType.Mouse)
                return;
            if (source is null ||
                source.GetSelfAndVisualAncestors().TakeWhile(v => v != _card).Any(v => v is Button or TextBox or ComboBox or Slider))
                return;
        }
        _start = e.GetPosition(_card);
        _pointer = e.Pointer;
        // Only handle presses are captured and handled at once. Other presses are captured in
        // Begin, so until then the card still gets its click.
        if (_fromHandle)
        {
            _handle.Focus();
            e.Pointer.Capture(_card);
            _handle.Opacity = 0.65;
            e.Handled = true;
        }
    }

    public void OnMoved(object? sender, PointerEventArgs e)
    {
        if (_start is not { } start || e.Pointer != _pointer)
            return;
        if (!e.GetCurrentPoint(_card).Properties.IsLeftButtonPressed)
        {
            // The button was released elsewhere and the release never reached this card.
            Cancel();
            return;
        }
        if (!_dragging)
        {
            var travelled = e.GetPosition(_card) - start;
            // The distance is measured across plus down, not in a straight line. A move of 4
            // across and 3 down counts as 7 and starts a drag, though the straight distance is 5.
            if (Math.Abs(travelled.X) + Math.Abs(travelled.Y) < Threshold)
                return;
            // Without a row or a top level no drag can start, so the press is dropped and later
            // moves do not retry.
            if (!Begin(e.Pointer))
            {
                Reset();
                return;
            }
        }
        if (_top is not null)
            Update(e.GetPosition(_top));
        e.Handled = true;
    }

    public void OnReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_start is null || e.Pointer != _pointer)
            return;
        var row = Row;
        // A release past the threshold with no move event before it still becomes a drag, so a
        // fast flick drops the card rather than counting as a click.
        if (!_dragging && _start is { } at)
        {
            var travelled = e.GetPosition(_card) - at;
            if (Math.Abs(travelled.X) + Math.Abs(travelled.Y) >= Threshold)
                Begin(e.Pointer);
        }
        if (!_dragging)
        {
            // A press on the handle that never moved previews the card at its own channel.
            var fromHandle = _fromHandle;
            Reset();
            if (fromHandle && row is { Owner.CanManageCameras: true })
            {
                row.Owner.PreviewCameraOrder(row, row.Channel);
                e.Handled = true;
            }
            return;
        }
        // The target is taken again at the release point, which may differ from the last move.
        if (_top is not null)
            Update(e.GetPosition(_top));
        // These are read before Reset, because Reset clears the targets. Reset runs before Drop,
        // so the label, timer and capture are gone before the move starts.
        var folder = TargetFolder;
        var channel = TargetChannel;
        var cameras = Cameras;
        e.Handled = true;
        Reset();
        // Permission is checked again, since it may have changed while the card was held.
        if (row is not null && row.Owner.CanManageCameras)
            Drop(row.Owner, row, cameras, folder, channel);
    }

    /// <summary>
    /// Carries a drop out: into the chosen folder, or into no folder for the "all" choice, else to
    /// the chosen channel.
    /// </summary>
    public static void Drop(WorkspaceViewModel owner, CameraRowViewModel row, IReadOnlyList<CameraRowViewModel> cameras, FolderChoice? folder, int? channel)
    {
        if (folder is not null)
        {
            // The "all" choice, or a folder without an id, goes to the choice whose id is null.
            // This is null when no such choice exists.
            var destination = folder is { All: false, Id: not null }
                ? folder
                : owner.FolderChoices.FirstOrDefault(f => f.Id is null);
            owner.MoveCamerasToFolderAsync(cameras, destination);
            return;
        }
        if (channel is { } position)
            owner.PreviewCameraOrder(row, position);
    }

    public void Cancel()
    {
        if (_start is not null || _dragging)
            Reset();
    }

    private bool Begin(IPointer pointer)
    {
        var row = Row;
        if (row is null || TopLevel.GetTopLevel(_card) is not { } top)
            return false;
        _top = top;
        _dragging = true;
        // Cancelling the previous drag must come before this one is recorded as active; in the
        // other order, Cancel would reset this drag.
        Active?.Cancel();
        Active = this;
        // The pressed card carries the other selected cards with it when it is one of several selected.
        Cameras = row.Selected && row.Owner.Cameras.Where(c => c.Selected).ToArray() is var selected && selected.Length > 1 ? selected : [row];
        Title = Cameras.Count == 1 ? Loc.Literal(row.Name) : PersianDisplay.Digits($"{Cameras.Count} دوربین");
        pointer.Capture(_card);
        _card.Opacity = 0.6;
        // The folder list is found once; a timer scrolls it at its edges while the pointer rests there.
        _folderScroll = top.GetVisualDescendants().OfType<ListBox>()
            .FirstOrDefault(l => l.Classes.Contains("folders-list") && l.IsEffectivelyVisible)
            ?.GetVisualDescendants().OfType<ScrollViewer>().FirstOrDefault();
        // Tunnel with handledEventsToo lets Escape reach the drag even when the focused control
        // handles it.
        top.AddHandler(InputElement.KeyDownEvent, OnKey, RoutingStrategies.Tunnel, handledEventsToo: true);
        // A step every 40 ms is 25 steps a second, about 350 per second at EdgeStep 14.
        _edgeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(40), DispatcherPriority.Input, (_, _) => ScrollAtEdge());
        _edgeTimer.Start();
        ShowLabel(top);
        return true;
    }

    private void OnKey(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape || !_dragging)
            return;
        e.Handled = true;
        Reset();
    }

    private void Update(Point at)
    {
        _last = at;
        TargetFolder = null;
        TargetChannel = null;
        // The folder item under the pointer, else the card or empty position under it.
        ListBoxItem? item = null;
        if (_folderScroll is { IsEffectivelyVisible: true } scroll && HitsPointer(scroll, at) &&
            scroll.GetVisualDescendants().OfType<ListBoxItem>().FirstOrDefault(i => i.IsEffectivelyVisible && i.DataContext is FolderChoice && HitsPointer(i, at)) is { } folderItem)
        {
            item = folderItem;
        }
        if (item?.DataContext is FolderChoice folder)
            TargetFolder = folder;
        else if (_fromHandle && Cameras.Count == 1 && _top?.GetVisualDescendants().OfType<Control>().FirstOrDefault(c =>
                     c.IsEffectivelyVisible && (c is CameraRowView { DataContext: CameraRowViewModel shown } && !ReferenceEquals(shown, Row) ||
                                                c is { Name: "EmptyCameraPosition" } && c.DataContext is EmptyCameraPosition) && HitsPointer(c, at)) is { } over)
        {
            TargetChannel = over.DataContext switch
            {
                CameraRowViewModel other => other.Channel,
                EmptyCameraPosition position => position.Channel,
                _ => null,
            };
        }
        Highlight(item);
        var hint = TargetFolder is { } f
            ? "انتقال به «" + Loc.Literal(f.All || f.Id is null ? Loc.T("بدون پوشه") : f.Name) + "»"
            : TargetChannel is { } channel
                ? PersianDisplay.Digits($"تغییر به کانال {channel}")
                : "اینجا رها نمی\u200Cشود";
        Hint = hint;
        _card.Cursor = new Cursor(Allowed ? StandardCursorType.DragMove : StandardCursorType.No);
        if (_label is null || _hint is null)
            return;
        _hint.Text = hint;
        _label.Opacity = Allowed ? 1 : 0.8;
        _label.BorderBrush = Brush(Allowed ? "GalleniaTealBrush" : "DangerEdge");
        if (_label.Parent is Visual parent &&
            _top!.TranslatePoint(at, parent) is { } page)
        {
            // In right-to-left layout the label sits to the left of the pointer, clear of it by
            // its width plus 14. Otherwise it sits 18 to the right; in both cases it is 16 below.
            Canvas.SetLeft(_label, Loc.IsRtl ? page.X - _label.Bounds.Width - EdgeStep : page.X + 18);
            Canvas.SetTop(_label, page.Y + 16);
        }
    }

    /// <summary>
    /// The pointer is converted into the visual's own coordinates, so scroll offsets and transforms
    /// are taken into account.
    /// </summary>
    private bool HitsPointer(Visual visual, Point at) =>
        _top!.TranslatePoint(at, visual) is { } point && new Rect(visual.Bounds.Size).Contains(point);

    /// <summary>
    /// Scrolls the folder list, or else the scrollable list around the card, while the pointer
    /// rests near its top or bottom edge.
    /// </summary>
    private void ScrollAtEdge()
    {
        if (!_dragging)
            return;
        if (ScrollAtEdge(_folderScroll, withinWidth: true))
            return;
        // Only a viewer whose content is more than 1 taller than its viewport counts, so rounding
        // alone does not select a list.
        ScrollAtEdge(_card.GetVisualAncestors().OfType<ScrollViewer>().FirstOrDefault(s => s.Extent.Height > s.Viewport.Height + 1), withinWidth: false);
    }

    private bool ScrollAtEdge(ScrollViewer? scroll, bool withinWidth)
    {
        // The folder list only counts when the pointer is over its width. The edge strips reach
        // EdgeZone beyond the list, so for a list 300 high, Y from -28 up to 28 scrolls up and
        // from 272 to 328 scrolls down.
        if (scroll is null || _top?.TranslatePoint(_last, scroll) is not { } p ||
            withinWidth && (p.X < 0 || p.X > scroll.Bounds.Width) ||
            p.Y < -EdgeZone || p.Y > scroll.Bounds.Height + EdgeZone)
        {
            return false;
        }
        var wanted = p.Y < EdgeZone
            ? -EdgeStep
            : p.Y > scroll.Bounds.Height - EdgeZone ? EdgeStep : 0;
        if (wanted == 0)
            return false;
        // The offset stays between 0 and extent minus viewport. The Max keeps the upper limit at 0
        // when the content is shorter than the viewport.
        var target = Math.Clamp(scroll.Offset.Y + wanted, 0, Math.Max(0, scroll.Extent.Height - scroll.Viewport.Height));
        // At either limit this reports no scroll, so the list around the card gets its turn.
        if (target == scroll.Offset.Y)
            return false;
        scroll.Offset = scroll.Offset.WithY(target);
        // The content moved under a pointer that stayed still, so the target is found again.
        Update(_last);
        return true;
    }

    private void ShowLabel(TopLevel top)
    {
        if (OverlayLayer.GetOverlayLayer(top) is not { } layer)
            return;
        _hint = new TextBlock { FontSize = 12, Foreground = Brush("TextSecondary") };
        _label = new Border
        {
            IsHitTestVisible = false,
            ZIndex = int.MaxValue - 1,
            Padding = new Thickness(10, 6),
            CornerRadius = new CornerRadius(8),
            BorderThickness = new Thickness(1),
            Background = Brush("Surface"),
            FlowDirection = Loc.Flow,
            BoxShadow = BoxShadows.Parse("0 4 12 0 #60000000"),
            Child = new StackPanel
            {
                Spacing = 2,
                Children =
                {
                    new TextBlock { Text = Title, FontWeight = FontWeight.SemiBold, FontSize = 13, MaxWidth = 280, TextTrimming = TextTrimming.CharacterEllipsis },
                    _hint,
                },
            },
        };
        // Uses the application's Persian face where it is defined.
        if (top.TryFindResource("FontPersian", top.ActualThemeVariant, out var face) &&
            face is FontFamily persian)
        {
            // The font is set on the border so that both text blocks inherit it.
            _label.SetValue(TextElement.FontFamilyProperty, persian);
        }
        layer.Children.Add(_label);
    }

    private void Highlight(ListBoxItem? item)
    {
        // Avoids clearing and setting the same item on every move.
        if (ReferenceEquals(item, _highlight))
            return;
        if (_highlight is { } was)
        {
            // Cleared back to the style's own values.
            was.ClearValue(TemplatedControl.BackgroundProperty);
            was.ClearValue(TemplatedControl.BorderBrushProperty);
            was.ClearValue(TemplatedControl.BorderThicknessProperty);
        }
        _highlight = item;
        if (item is null)
            return;
        item.Background = Brush("TintTeal");
        item.BorderBrush = Brush("GalleniaTealBrush");
        item.BorderThickness = new Thickness(1);
    }

    private IBrush? Brush(string key) =>
        _card.TryFindResource(key, _card.ActualThemeVariant, out var value) ? value as IBrush : null;

    private void Reset()
    {
        var pointer = _pointer;
        // Capture exists only for handle presses or after Begin. It is released only while the
        // card still holds it, so a capture taken elsewhere stays.
        var wasCaptured = _start is not null && (_dragging || _fromHandle);
        _start = null;
        _dragging = false;
        _pointer = null;
        if (ReferenceEquals(Active, this))
            Active = null;
        _edgeTimer?.Stop();
        _edgeTimer = null;
        // Without this, a later Escape would still reach this drag.
        _top?.RemoveHandler(InputElement.KeyDownEvent, OnKey);
        if (_label?.Parent is Panel layer)
            layer.Children.Remove(_label);
        _label = null;
        _hint = null;
        Highlight(null);
        _card.Opacity = 1;
        _handle.Opacity = 1;
        _card.ClearValue(InputElement.CursorProperty);
        _top = null;
        _folderScroll = null;
        TargetFolder = null;
        TargetChannel = null;
        if (wasCaptured && pointer?.Captured == _card)
            pointer.Capture(null);
    }
}
