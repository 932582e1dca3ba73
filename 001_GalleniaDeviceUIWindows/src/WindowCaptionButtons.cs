using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Layout;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Windows;

/// <summary>The viewer window's own minimise, maximise/restore and close buttons, for a window drawn without chrome.</summary>
internal sealed class WindowCaptionButtons : StackPanel
{
    public WindowCaptionButtons()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 2;
        FlowDirection = Avalonia.Media.FlowDirection.LeftToRight;
        Add("IconMinus", "Minimize", w => w.WindowState = WindowState.Minimized);
        Add("IconFullscreen", "Maximize", ViewerChrome.ToggleMaximized);
        Add("IconClose", "Close", w => w.Close());
    }

    private void Add(string icon, string name, Action<Window> act)
    {
        var button = new Button { Content = new Symbol { Data = Avalonia.Application.Current!.TryFindResource(icon, out var data) ? data as Avalonia.Media.Geometry : null } };
        button.Classes.Add("icon");
        button.Classes.Add("small");
        button.Classes.Add("subtle");
        AutomationProperties.SetName(button, name);
        button.Click += (_, _) => { if (TopLevel.GetTopLevel(this) is Window window) act(window); };
        Children.Add(button);
    }
}
