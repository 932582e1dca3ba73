using System.ComponentModel;
using System.Diagnostics;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views.Live;
using static Gallenia.Device.UI.Controls.Responsive;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// The state the Home page's parts share, and the wiring that joins the page to its view model,
/// its shell and the window: the view model arrives as DataContext, the rest on attach.
/// </summary>
public partial class HomeView
{
    private const string TileDragFormat = "gallenia/live-tile";
    private const string TreeDragFormat = "gallenia/live-cameras";

    private HomeViewModel? _home;
    private ShellViewModel? _shell;
    private TopLevel? _topLevel;
    private LiveTileMenuViewModel? _menu;
    private Control? _menuOwner;
    private LivePtzViewModel? _ptz;
    private Control? _ptzOwner;
    private (int Columns, int Page, int Focused) _ptzContext;
    private double _ptzScale = 1, _ptzX, _ptzY;
    private bool _ptzClosing;
    private CancellationTokenSource? _ptzMotion;
    private CancellationTokenSource? _stageMotion;
    private readonly DispatcherTimer _hintTimer = new() { Interval = TimeSpan.FromSeconds(3) };
    private (Point Start, LiveTileViewModel Tile)? _tileDragStart;
    private Point? _lastPointer;
    private long _lastNativeRightPress;
    private PointerPressedEventArgs? _dismissedPointer;
    private LiveTileViewModel? _dropTile;
    private readonly Dictionary<(Guid CameraId, int Channel), CameraPtzInfo> _tilePtz = [];
    private readonly HashSet<(Guid CameraId, int Channel)> _tilePtzLoading = [];

    /// <summary>The PTZ panel inside its layer.</summary>
    private PtzPanelView PtzPanel => PtzLayer.Panel;

    public bool WideToolbar
    {
        get => GetValue(WideToolbarProperty);
        set => SetValue(WideToolbarProperty, value);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        _hintTimer.Tick += HintTimer;
        TileMenu.Action += action =>
        {
            if (action == "close") CloseMenu();
            else OnMenuAction(action);
        };
        PtzLayer.CloseRequested += MenuClosed;
        PtzPanel.CloseRequested += MenuClosed;
        AddHandler(PointerPressedEvent, OnTunnelPointerPressed, RoutingStrategies.Tunnel);
        VideoStage.AddHandler(PointerPressedEvent, OnTileDragPressed, RoutingStrategies.Tunnel, handledEventsToo: true);
        VideoStage.AddHandler(PointerMovedEvent, OnTileDragMoved, RoutingStrategies.Tunnel, handledEventsToo: true);
        VideoStage.AddHandler(DragDrop.DragOverEvent, OnTreeDragOver);
        VideoStage.AddHandler(DragDrop.DragLeaveEvent, OnTreeDragLeave);
        VideoStage.AddHandler(DragDrop.DropEvent, OnTreeDrop);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        if (_shell is not null) _shell.PropertyChanged -= OnShellChanged;
        if (_home is not null) _home.DisplayChanged -= OnDisplayChanged;
        base.OnDataContextChanged(e);
        _home = DataContext as HomeViewModel;
        _shell = _home?.Shell;
        if (_shell is not null) _shell.PropertyChanged += OnShellChanged;
        if (_home is not null) _home.DisplayChanged += OnDisplayChanged;
    }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        _topLevel = TopLevel.GetTopLevel(this);
        State.PropertyChanged += OnResponsiveChanged;
        EvdevMouseButtons.RightButtonPressed += OnEvdevRightPressed;
        _topLevel?.AddHandler(KeyDownEvent, OnGlobalKeyDown, RoutingStrategies.Tunnel);
        _topLevel?.AddHandler(PointerPressedEvent, OnGlobalPointerPressed, RoutingStrategies.Tunnel);
        if (_shell?.LiveFullscreen != true) LivePage.Margin = PageMargin();
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);
        State.PropertyChanged -= OnResponsiveChanged;
        EvdevMouseButtons.RightButtonPressed -= OnEvdevRightPressed;
        _topLevel?.RemoveHandler(KeyDownEvent, OnGlobalKeyDown);
        _topLevel?.RemoveHandler(PointerPressedEvent, OnGlobalPointerPressed);
        _topLevel = null;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == IsVisibleProperty) VisibilityChanged(change.GetNewValue<bool>());
    }

    // The evdev reader runs on its own thread.
    private void OnEvdevRightPressed() => Dispatcher.UIThread.Post(OnEvdevRightButton);

    /// <summary>The toolbar is wide while it fits on one line.</summary>
    private void FitToolbar()
    {
        var wide = LiveToolbar.Bounds.Height <= 48;
        if (WideToolbar != wide) WideToolbar = wide;
    }

    /// <summary>A held PTZ direction stops when its pointer is lost.</summary>
    private void StopPtzHold() => _ptz?.Release();
}

/// <summary>The live page's small motions.</summary>
internal static class LiveMotion
{
    /// <summary>Fades a control in over the given milliseconds; lite mode shows it at once.</summary>
    public static async Task RevealAsync(Visual target, int milliseconds, CancellationToken ct)
    {
        if (DisplayModeService.Instance.IsLite)
        {
            target.Opacity = 1;
            return;
        }
        var animation = new Animation
        {
            Duration = TimeSpan.FromMilliseconds(milliseconds),
            Children =
            {
                new KeyFrame { Cue = new Cue(0), Setters = { new Setter(Visual.OpacityProperty, 0d) } },
                new KeyFrame { Cue = new Cue(1), Setters = { new Setter(Visual.OpacityProperty, 1d) } },
            },
        };
        try
        {
            await animation.RunAsync(target, ct);
        }
        catch (OperationCanceledException)
        {
        }
        target.Opacity = 1;
    }
}
