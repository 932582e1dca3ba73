using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.LogicalTree;
namespace Gallenia.Device.UI.Controls;

// A page area that shows only the selected child. While the user is idle it realizes pending LazyPages and warms each page once behind the selected one, so later switches are quick.
// Children may be added or removed mid-session; every collection change reapplies the selection.
public sealed class PageHost : Panel
{

public static readonly StyledProperty<int> SelectedIndexProperty = AvaloniaProperty.Register<PageHost, int>(nameof(SelectedIndex));
public static readonly StyledProperty<bool> PreloadProperty = AvaloniaProperty.Register<PageHost, bool>(nameof(Preload), true);

public int SelectedIndex
{
 get => GetValue(SelectedIndexProperty);
 set => SetValue(SelectedIndexProperty, value);
}

public bool Preload
{
 get => GetValue(PreloadProperty);
 set => SetValue(PreloadProperty, value);
}

static PageHost()
{
 SelectedIndexProperty.Changed.AddClassHandler<PageHost>((host, _) => host.Select());
 // Showing or hiding the host starts or stops the preload timer.
 IsVisibleProperty.Changed.AddClassHandler<PageHost>((host, _) => host.UpdatePreload());
}

private readonly DispatcherTimer _preload = new() { Interval = TimeSpan.FromMilliseconds(700) };
private DateTime _lastInput = DateTime.UtcNow;
private TopLevel? _top;

// Children already shown or warmed at least once.
private readonly HashSet<Control> _warm = [];
private Control? _warming;
/// <summary>
/// Warming waits for 900 ms without pointer or key input; the timer checks every 700 ms.
/// </summary>
private static readonly TimeSpan QuietBefore = TimeSpan.FromMilliseconds(900);

public PageHost()
{
 Children.CollectionChanged += (_, _) => Select();
 _preload.Tick += (_, _) => PreloadNext();
}

// Only the selected child is visible, plus the one being warmed. Selecting the warming child ends its warm at once.
private void Select()
{
 for (var index = 0; index < Children.Count; index++)
 {
  var child = Children[index];
  var selected = index == SelectedIndex;
  if (selected)
  {
   // A child once selected counts as warm, so Cold never picks it.
   _warm.Add(child);
   if (child == _warming)
   {
    EndWarm(child);
   }
  }
  child.IsVisible = selected || child == _warming;
 }
}

protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
{
 base.OnAttachedToVisualTree(e);
 _top = TopLevel.GetTopLevel(this);
 // handledEventsToo and tunnelling make input that controls consume still count as activity.
 _top?.AddHandler(PointerMovedEvent, OnInput, RoutingStrategies.Tunnel, true);
 _top?.AddHandler(KeyDownEvent, OnInput, RoutingStrategies.Tunnel, true);
 UpdatePreload();
}

protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
{
 _top?.RemoveHandler(PointerMovedEvent, OnInput);
 _top?.RemoveHandler(KeyDownEvent, OnInput);
 _top = null;
 _preload.Stop();
 base.OnDetachedFromVisualTree(e);
}

private void OnInput(object? sender, RoutedEventArgs e) => _lastInput = DateTime.UtcNow;

// The timer runs only while attached, with Preload on and something left to realize or warm.
private void UpdatePreload()
{
 if (Preload && _top != null && (Pending().Any() || Cold() != null))
 {
  _preload.Start();
 }
 else
 {
  _preload.Stop();
 }
}

// The first child not yet warmed, other than the selected one.
private Control? Cold()
 => Children.FirstOrDefault(c => !_warm.Contains(c) && Children.IndexOf(c) != SelectedIndex);

// Shown transparent and without hit testing so it lays out at the real size; the warm ends after one Background dispatcher pass.
private void Warm(Control child)
{
 _warm.Add(child);
 _warming = child;
 // Opacity 0 with IsVisible true lets the page lay out at full size without showing.
 child.Opacity = 0;
 child.IsHitTestVisible = false;
 child.IsVisible = true;
 // Background priority runs after the layout pass, so the page has been laid out by the time the
 // warm ends.
 Dispatcher.UIThread.Post(() =>
 {
  // Selecting the child may already have ended this warm.
  if (_warming == child)
  {
   EndWarm(child);
  }
 }, DispatcherPriority.Background);
}

private void EndWarm(Control child)
{
 _warming = null;
 child.Opacity = 1;
 child.IsHitTestVisible = true;
 // Visibility returns to whatever the current selection says.
 child.IsVisible = Children.IndexOf(child) == SelectedIndex;
}

// LazyPages not yet realized: a child that is one, or else the first one among its logical descendants.
private IEnumerable<LazyPage> Pending()
 => Children.SelectMany(child => child is LazyPage ownPage
  ? [ownPage]
  : child.GetLogicalDescendants().OfType<LazyPage>().Take(1)).Where(p => !p.IsRealized);

private void PreloadNext()
{
 // Ticks are skipped while the host is hidden, input is recent or a warm is running.
 if (!IsEffectivelyVisible || DateTime.UtcNow - _lastInput < QuietBefore || _warming != null)
 {
  return;
 }
 // Each tick does one step: pending LazyPages are realized first, then cold children are warmed.
 var lazy = Pending().FirstOrDefault();
 if (lazy != null)
 {
  lazy.Realize();
 }
 else if (Cold() is { } cold)
 {
  Warm(cold);
 }
 else
 {
  // Once stopped, the timer restarts only through UpdatePreload, on attach or a visibility change.
  _preload.Stop();
 }
}
}
