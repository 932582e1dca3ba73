using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// The servers a viewer is connected to, one chip each; a tap asks the shell to switch. Hidden
/// while there is only one server, as on the device itself.
/// </summary>
public sealed class ActiveServerPicker : ItemsControl
{
    public static readonly StyledProperty<ShellViewModel?> ShellProperty =
        AvaloniaProperty.Register<ActiveServerPicker, ShellViewModel?>(nameof(Shell));

    public ShellViewModel? Shell { get => GetValue(ShellProperty); set => SetValue(ShellProperty, value); }

    public ActiveServerPicker()
    {
        ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 });
        ItemTemplate = new FuncDataTemplate<ServerChoice>((choice, _) =>
        {
            var chip = new Button { Classes = { "tray-chip" }, Content = choice.Name, CommandParameter = choice.Key };
            chip.Classes.Set("active", choice.Active);
            chip.Bind(Button.CommandProperty, new Binding(nameof(Shell) + "." + nameof(ShellViewModel.ChooseServerCommand)) { Source = this });
            return chip;
        });
    }

    protected override Type StyleKeyOverride => typeof(ItemsControl);

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property != ShellProperty) return;
        ItemsSource = Shell?.ServerChoices;
        IsVisible = Shell?.ServerChoices.Count > 1;
        if (Shell is { } shell)
            shell.ServerChoices.CollectionChanged += (_, _) => IsVisible = shell.ServerChoices.Count > 1;
    }
}
