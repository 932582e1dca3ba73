/*
 * Builds, in code rather than markup, the item template and items panel for a list of license
 * entries. CreateLicenseEntryTemplate wraps BuildLicenseEntry in a FuncDataTemplate for
 * LicenseEntryRow items and ignores the item and namescope arguments. Each row's controls
 * therefore take their values only through bindings, which resolve against the row as DataContext.
 * The panel template lays the rows out in a WrapPanel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

partial class LicenseView
{
    private static IDataTemplate CreateLicenseEntryTemplate()
    {
        return new FuncDataTemplate<LicenseEntryRow>((_, _) => BuildLicenseEntry());
    }

    private static ITemplate<Panel?> CreateLicenseEntriesPanelTemplate()
    {
        // The factory runs on each build, so every items host gets its own WrapPanel instance.
        return new FuncTemplate<Panel?>(() => new WrapPanel());
    }

    private static Control BuildLicenseEntry()
    {
        var border = new Border();
        border.Classes.Add("lic-entry");

        // The details column takes the remaining width ("*"), while column 1 ("Auto") shrinks to
        // the status chip's text.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 10,
        };
        border.Child = grid;

        var details = new StackPanel
        {
            Spacing = 2,
        };
        grid.Children.Add(details);

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
        };
        details.Children.Add(header);

        var nameText = new TextBlock();
        nameText.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        nameText.FontWeight = FontWeight.SemiBold;
        nameText.FontSize = 13;
        header.Children.Add(nameText);

        var packageText = new TextBlock();
        packageText.Bind(TextBlock.TextProperty, new Binding("Package"));
        packageText.Classes.Add("muted");
        packageText.FontSize = 11;
        packageText.VerticalAlignment = VerticalAlignment.Center;
        header.Children.Add(packageText);

        var accessDateText = new TextBlock();
        accessDateText.Bind(TextBlock.TextProperty, new Binding("AccessDate"));
        accessDateText.FontSize = 12;
        accessDateText.TextWrapping = TextWrapping.Wrap;
        details.Children.Add(accessDateText);

        var licenseIdText = new TextBlock();
        licenseIdText.Bind(TextBlock.TextProperty, new Binding("LicenseId"));
        licenseIdText.Classes.Add("muted");
        licenseIdText.FontSize = 11;
        details.Children.Add(licenseIdText);

        var chip = new Border();
        grid.Children.Add(chip);
        // Puts the chip in the Auto column, to the right of the details.
        Grid.SetColumn(chip, 1);
        chip.VerticalAlignment = VerticalAlignment.Top;
        chip.Padding = new Thickness(8, 2, 8, 2);
        chip.Classes.Add("chip");
        // Each status flag toggles its own style class independently, so if several flags are
        // true, several classes apply at once.
        chip.BindClass("success", new Binding("IsSuccess"), null);
        chip.BindClass("warning", new Binding("IsWarning"), null);
        chip.BindClass("muted", new Binding("IsMuted"), null);
        chip.BindClass("danger", new Binding("IsDanger"), null);

        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("Status"));
        statusText.FontSize = 11;
        chip.Child = statusText;

        // The outer border is the root control the template returns for each row.
        return border;
    }
}
