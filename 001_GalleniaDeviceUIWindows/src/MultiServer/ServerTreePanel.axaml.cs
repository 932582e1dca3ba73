using System;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>
/// The server tree's own face: it draws the tree's rows and hands the user's presses to the tree.
/// </summary>
public partial class ServerTreePanel : UserControl
{
    /// <summary>
    /// The custom data format a dragged row travels in.
    /// </summary>
    public const string DragFormat = "gallenia/cameras";

    private ServerTree? _tree;
    private TreeRow? _pressed;
    private Point _pressedAt;
    private bool _dragging;

    /// <summary>The rows' list, registered by name when the layout is built.</summary>
    private ItemsControl? RowsList => this.FindControl<ItemsControl>("RowsList");

    public ServerTreePanel()
    {
        InitializeLayout();
    }

    /// <summary>The tree arrives with the data: its rows, its buttons, and the way to tell it a press.</summary>
    internal ServerTreePanel(ServerTree tree) : this()
    {
        _tree = tree;
        DataContext = tree.Model;
        // The buttons ask the tree what to do and nothing more, so the window that is its host
        // need not know which buttons there are at all.
        this.FindControl<Button>("AddButton")!.Click += (_, _) => tree.AddServer();
        this.FindControl<Button>("RailAddButton")!.Click += (_, _) => tree.AddServer();
        this.FindControl<Button>("CollapseButton")!.Click += (_, _) => tree.Model.Collapsed = true;
        this.FindControl<Button>("ExpandButton")!.Click += (_, _) => tree.Model.Collapsed = false;
        var limitButton = this.FindControl<Button>("StreamLimitButton")!;
        limitButton.Click += (_, _) => ShowStreamLimits(limitButton);

        // One handler on the rows' panel serves every row and its buttons, so a row created a
        // moment ago is dragged and tapped too without subscribing to it. Presses, moves, releases
        // and keys tunnel, so they reach the panel before the row's own controls.
        var list = this.FindControl<ItemsControl>("RowsList")!;
        // Tunnel handlers on the list run before any row's controls see the event.
        list.AddHandler(PointerPressedEvent, OnPressed, RoutingStrategies.Tunnel);
        list.AddHandler(PointerMovedEvent, OnMoved, RoutingStrategies.Tunnel);
        list.AddHandler(PointerReleasedEvent, OnReleased, RoutingStrategies.Tunnel);
        // A double tap bubbles and is marked handled here only when it hits a row rather than a
        // button.
        list.AddHandler(DoubleTappedEvent, OnDoubleTapped, RoutingStrategies.Bubble);
        // An arrow-key way around the tree.
        list.AddHandler(KeyDownEvent, OnKey, RoutingStrategies.Tunnel);
    }

    /// <summary>The row the pointer is over.</summary>
    private static TreeRow? RowOf(object? source) =>
        source is Visual v
            ? v.GetSelfAndVisualAncestors().OfType<Control>().Select(c => c.DataContext).OfType<TreeRow>().FirstOrDefault()
            : null;

    /// <summary>Whether the pointer is on one of the row's buttons rather than on the row itself.</summary>
    private static bool OnButton(object? source) =>
        source is Visual v && v.GetSelfAndVisualAncestors().OfType<Button>().Any();

    private void OnPressed(object? sender, PointerPressedEventArgs e)
    {
        if (OnButton(e.Source) || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            // Clearing the press means a later move or release cannot act on a row pressed
            // earlier.
            _pressed = null;
            return;
        }

        // This is null when the press lands between rows, and then moves and releases do nothing.
        _pressed = RowOf(e.Source);
        _pressedAt = e.GetPosition(this);
        // A button supplies its own keyboard press; a row does not. The tree lives in a scroller,
        // which will not take the focus, so it is given to the tree to let the arrows reach it.
        RowsList?.Focus();
    }

    private async void OnMoved(object? sender, PointerEventArgs e)
    {
        var row = _pressed;
        if (row is null || _dragging || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            return;
        }

        var at = e.GetPosition(this);
        // Manhattan distance in device-independent pixels. Moving 5 across and 4 down adds up to 9
        // and starts a drag, while 3 and 4 adds up to 7 and leaves it a possible click.
        if (Math.Abs(at.X - _pressedAt.X) + Math.Abs(at.Y - _pressedAt.Y) < 8)
        {
            return;
        }

        // A row without cameras, a server that is not connected, or a camera that is neither
        // available nor offline has nothing to show in a tile; nothing dragged then.
        if (row.Cameras.Count == 0
            || row is ServerRow { IsOnline: false }
            || row is CameraRow { IsAvailable: false, IsOffline: false })
        {
            // Clearing the press also means the coming release is not a click, so an undraggable
            // row pulled past the threshold is neither dragged nor selected.
            _pressed = null;
            return;
        }

        // These are set before the await so that further moves during the drag return early, and
        // the release that ends the drag is not taken as a click.
        _dragging = true;
        row.Dragging = true;
        try
        {
            var data = new DataObject();
            data.Set(DragFormat, ServerTree.Payload(row));
            await DragDrop.DoDragDrop(e, data, DragDropEffects.Copy);
        }
        catch (Exception)
        {
        }
        finally
        {
            // This runs however the drag ends, so the row never stays marked as dragging and the
            // next press starts clean.
            row.Dragging = false;
            _dragging = false;
            _pressed = null;
        }
    }

    /// <summary>A press that was not a drag is a click: open, or close, or choose.</summary>
    private void OnReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_dragging || _pressed is not { } row || _tree is null)
        {
            return;
        }

        // The press ends on any release, wherever it lands.
        _pressed = null;
        // Released over another row, it is no click.
        if (RowOf(e.Source) != row)
        {
            return;
        }

        _tree.Select(row);
        if (row is ServerRow or FolderRow { HasChildren: true })
        {
            _tree.Toggle(row);
        }
    }

    /// <summary>A double tap on the row itself opens or closes it and places it.</summary>
    private void OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (OnButton(e.Source) || RowOf(e.Source) is not { } row || _tree is null)
        {
            return;
        }

        if (row is ServerRow or FolderRow { HasChildren: true })
        {
            _tree.Toggle(row);
        }

        _tree.Place(row);
        e.Handled = true;
    }

    /// <summary>
    /// The rows as a person driving a list from the keyboard expects them to move.
    /// Arrows walk the rows on screen, and on a row that expands, Right and Left are taken as well.
    /// </summary>
    private void OnKey(object? sender, KeyEventArgs e)
    {
        if (_tree is null)
        {
            return;
        }

        var rows = _tree.Model.Rows;
        var current = rows.FirstOrDefault(r => r.Selected);
        if (current is null)
        {
            // With nothing selected, Down and Home pick the first row and Up and End the last.
            // Other keys pass on, as do these when the list is empty.
            if (e.Key is Key.Home or Key.Down && rows.Count > 0)
            {
                SelectAndShow(rows[0]);
                e.Handled = true;
            }
            else if (e.Key is Key.End or Key.Up && rows.Count > 0)
            {
                SelectAndShow(rows[^1]);
                e.Handled = true;
            }
            return;
        }

        if (e.Key == Key.Enter)
        {
            _tree.Place(current);
            e.Handled = true;
            return;
        }

        if (e.Key is Key.Down or Key.Up)
        {
            // At either end the index falls outside the list and the selection stays put, but the
            // key is still consumed.
            var index = rows.IndexOf(current) + (e.Key == Key.Down ? 1 : -1);
            if (index >= 0 && index < rows.Count)
            {
                SelectAndShow(rows[index]);
            }
            e.Handled = true;
            return;
        }

        if (e.Key is Key.Home or Key.End && rows.Count > 0)
        {
            SelectAndShow(e.Key == Key.Home ? rows[0] : rows[^1]);
            e.Handled = true;
            return;
        }

        // Delete opens the server's menu at removing it, F2 at its name.
        if (e.Key is Key.Delete or Key.F2 && current is ServerRow row && MenuButtonOf(row) is { } menuButton)
        {
            ShowServerMenu(menuButton, row, e.Key == Key.F2 ? "name" : "remove");
            e.Handled = true;
            return;
        }

        if ((e.Key is Key.Right or Key.Left)
            && current is ServerRow or FolderRow { HasChildren: true })
        {
            // In a right-to-left layout the arrows swap. With Right pressed the test is true ==
            // false, so wantOpen is false and Right closes.
            var wantOpen = (e.Key == Key.Right) == (FlowDirection == FlowDirection.LeftToRight);
            // The cast holds because the condition above admits only server rows and folder rows.
            var isOpen = current is ServerRow isServer ? isServer.Expanded : ((FolderRow)current).Expanded;
            if (wantOpen != isOpen)
            {
                _tree.Toggle(current);
            }
            // On an expandable row the arrow is consumed even when it is already in the wanted
            // state. On other rows Right and Left pass on.
            e.Handled = true;
        }
    }

    /// <summary>
    /// The one stream cap for this computer, asked from a flyout beside the button.
    /// </summary>
    private void ShowStreamLimits(Button anchor)
    {
        // The parameterless constructor leaves the tree unset; then the menus, keys and clicks do
        // nothing.
        if (_tree is not { } tree)
        {
            return;
        }

        var flyout = new Flyout { Placement = PlacementMode.TopEdgeAlignedRight };
        var panel = new StackPanel { Spacing = 4, MaxWidth = 260 };
        panel.Children.Add(new TextBlock { Text = Loc.T("حد جریان‌های این رایانه"), FontWeight = FontWeight.SemiBold });
        var caption = new TextBlock
        {
            Text = Loc.T("جریان‌های بیشتر پردازنده و شبکهٔ بیشتری می‌خواهد؛ کاشی‌های بیش از حد چیزی باز نمی‌کنند و می‌گویند چرا."),
        };
        caption.Classes.Add("tree-caption");
        caption.TextWrapping = TextWrapping.Wrap;
        panel.Children.Add(caption);

        var row = new StackPanel { Orientation = Avalonia.Layout.Orientation.Horizontal, Spacing = 4 };
        foreach (var value in StreamLimits.Choices)
        {
            var choice = new Button { Content = ServerTreeText.Digits(value.ToString(CultureInfo.InvariantCulture)) };
            // The limit in force is the one drawn as primary.
            choice.Classes.Add(value == ServerTree.StreamLimit ? "primary" : "ghost");
            choice.Classes.Add("compact");
            choice.MinWidth = 40;
            // Screen readers get the invariant number, whatever Digits does to the displayed text.
            AutomationProperties.SetName(choice, value.ToString(CultureInfo.InvariantCulture));
            // Each button captures its own value, because the foreach variable is fresh on every
            // pass.
            choice.Click += delegate
            {
                tree.SetStreamLimit(value);
                flyout.Hide();
            };
            row.Children.Add(choice);
        }
        panel.Children.Add(row);
        flyout.Content = panel;
        flyout.ShowAt(anchor);
    }

    private void SelectAndShow(TreeRow row)
    {
        _tree?.Select(row);
        // The row is brought into view on a later pass, once the layout has caught up with the
        // selection.
        Dispatcher.UIThread.Post(() =>
        {
            if (RowsList is null)
            {
                return;
            }
            // Rows are matched by their DataContext reference. If no visual carries the row,
            // nothing scrolls.
            var visual = RowsList.GetVisualDescendants().OfType<Border>()
                .FirstOrDefault(b => b.Classes.Contains("tree-row") && ReferenceEquals(b.DataContext, row));
            visual?.BringIntoView();
        }, DispatcherPriority.Background);
    }

    private Button? MenuButtonOf(ServerRow row)
    {
        if (RowsList is null)
        {
            return null;
        }
        return RowsList.GetVisualDescendants().OfType<Button>()
            .FirstOrDefault(b => b.Tag as string == "menu" && ReferenceEquals(b.DataContext, row));
    }

    private void OnRowButton(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (_tree is not { } tree)
        {
            return;
        }

        // Only buttons on server rows whose Tag is a string are handled here. "menu" opens the
        // menu, "reconnect" reconnects, and any other role goes to ServerAction.
        if (sender is not Button { DataContext: ServerRow server } button || button.Tag is not string role)
        {
            return;
        }

        if (role == "menu")
        {
            ShowServerMenu(button, server);
            e.Handled = true;
            return;
        }

        if (role == "reconnect")
        {
            tree.Reconnect(server);
        }
        else
        {
            tree.ServerAction(server);
        }
        e.Handled = true;
    }

    /// <summary>
    /// A server's own menu: its name on this computer, reconnecting, signing in as another user
    /// and removing it. Focus names the part a keyboard asked for.
    /// </summary>
    private void ShowServerMenu(Button anchor, ServerRow row, string? focus = null)
    {
        if (_tree is not { } tree)
        {
            return;
        }

        var flyout = new Flyout { Placement = PlacementMode.BottomEdgeAlignedRight };
        var panel = new StackPanel { Spacing = 4, MinWidth = 230, Margin = new Thickness(2) };

        var nameCaption = new TextBlock { Text = Loc.T("نام در این رایانه") };
        nameCaption.Classes.Add("tree-caption");
        panel.Children.Add(nameCaption);
        var nameBox = new TextBox
        {
            Text = tree.NameOf(row) ?? "",
            Watermark = tree.DeviceNameOf(row) ?? "",
            MaxLength = 40,
        };
        AutomationProperties.SetName(nameBox, "نام سرور");
        nameBox.KeyDown += delegate(object? _, KeyEventArgs key)
        {
            if (key.Key == Key.Enter)
            {
                // Enter and the save button both pass the box's text unchanged to NameServer.
                tree.Rename(row, nameBox.Text);
                flyout.Hide();
                key.Handled = true;
            }
        };
        var save = new Button { Content = Loc.T("ذخیرهٔ نام") };
        save.Classes.Add("ghost");
        save.Classes.Add("compact");
        save.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
        save.HorizontalContentAlignment = Avalonia.Layout.HorizontalAlignment.Center;
        save.Click += delegate
        {
            tree.Rename(row, nameBox.Text);
            flyout.Hide();
        };
        panel.Children.Add(nameBox);
        panel.Children.Add(save);

        var edge = new Border { Height = 1, Margin = new Thickness(0, 4) };
        edge.Background = this.TryFindResource("RowEdge", out var edgeBrush) ? edgeBrush as IBrush : null;
        panel.Children.Add(edge);

        panel.MenuItem("اتصال دوباره", this.MenuIcon("IconRefresh"), delegate
        {
            tree.Reconnect(row);
            flyout.Hide();
        });
        panel.MenuItem("ورود با کاربر دیگر", this.MenuIcon("IconUser"), delegate
        {
            tree.ServerAction(row);
            flyout.Hide();
        });

        // This is local to each opening, so the two-step confirmation starts over every time the
        // menu is shown.
        var confirm = false;
        // The real handler is attached below, once remove exists for it to refer to.
        var remove = panel.MenuItem("حذف از این رایانه", this.MenuIcon("IconTrash"), delegate { });
        remove.IsEnabled = tree.CanRemove;
        ToolTip.SetTip(remove, Loc.T(tree.CanRemove
            ? "فقط از فهرست این رایانه برداشته می‌شود؛ رمز ذخیره‌شده و کاشی‌هایش هم می‌روند. روی دستگاه چیزی عوض نمی‌شود."
            : "آخرین سرور را با «خروج» بردارید."));
        // The first click only relabels the item, and the second one removes the server.
        remove.Click += delegate
        {
            if (confirm)
            {
                tree.Remove(row);
                flyout.Hide();
                return;
            }
            confirm = true;
            remove.Content = Loc.T("حذف بشود؟ رمز ذخیره‌شده و کاشی‌هایش هم می‌روند");
        };

        flyout.Content = panel;
        // Opened by the pointer, the menu hangs on the panel at the pointer: while a server counts down to its next
        // try the rows, this button among them, are rebuilt every second, and a menu on a rebuilt button closes.
        flyout.ShowAt(focus is null ? this : anchor, focus is null);
        if (focus == "name")
        {
            // Asked for from the keyboard: put the caret where a pointer's click leaves it anyway.
            Dispatcher.UIThread.Post(() => nameBox.Focus(), DispatcherPriority.Input);
        }
        else if (focus == "remove" && remove.IsEnabled)
        {
            // A disabled item cannot take the focus, so focus is moved only when removal is
            // allowed.
            Dispatcher.UIThread.Post(() => remove.Focus(), DispatcherPriority.Input);
        }
    }
}
