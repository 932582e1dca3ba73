/*
 * Builds the sync grid's cell visuals in code instead of markup. The empty-cell template wraps
 * BuildEmptySyncCell, so each cell it realizes gets a new logo, title and pick-camera button, and
 * that button's command binds to the WorkspaceViewModel it is shown for. BuildCameraRow builds a
 * thumbnail, badge and name row whose bindings read Thumbnail, HasThumbnail, IndexLabel and Name
 * from whatever DataContext the row inherits. Colours and icons come from dynamic resource keys,
 * so theme changes restyle cells that already exist.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    /// <summary>
    /// Used as both the tooltip and the automation name, so hover text and screen readers announce
    /// the same label.
    /// </summary>
    private const string PickCameraText = "انتخاب دوربین برای این کاشی";

    // Template for an empty cell of the sync grid.
    private static IDataTemplate CreateEmptySyncCellTemplate()
    {
        // FuncDataTemplate<WorkspaceViewModel> matches only WorkspaceViewModel data, and it
        // ignores the item and name scope. Each build returns a new tree, because an Avalonia
        // control can have only one parent.
        return new FuncDataTemplate<WorkspaceViewModel>((_, _) => BuildEmptySyncCell());
    }

    // An empty cell: the logo and title centered on the video background, with a button
    // that picks a camera for this tile.
    private static Control BuildEmptySyncCell()
    {
        var cell = new Border
        {
            Margin = new Thickness(1),
            ClipToBounds = true
        };
        cell.Classes.Add("sync-cell");
        cell.Classes.Add("empty");
        // A dynamic resource is looked up through the tree once the cell is attached, and it
        // updates when the resource changes.
        cell.Bind(Border.BackgroundProperty, new DynamicResourceExtension("VideoBlack"));

        // DownOnly lets small tiles shrink the content but never enlarges it, so in a large cell
        // the 64-pixel logo stays 64 pixels.
        var viewbox = new Viewbox
        {
            Stretch = Stretch.Uniform,
            StretchDirection = StretchDirection.DownOnly,
            Margin = new Thickness(8),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        cell.Child = viewbox;

        var content = new StackPanel
        {
            Spacing = 6,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        viewbox.Child = content;

        // Every cell opens and decodes the asset again, and AssetLoader.Open throws if that URI
        // does not resolve.
        var logo = new Image
        {
            Source = new Bitmap(AssetLoader.Open(new Uri("avares://gallenia-ui/Assets/logo-icon.png"))),
            Width = 64,
            Height = 64,
            HorizontalAlignment = HorizontalAlignment.Center,
            Opacity = 0.9
        };
        content.Children.Add(logo);

        var title = new TextBlock
        {
            Text = "نوراک",
            FontSize = 28,
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            Opacity = 0.9
        };
        title.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("VideoWhite"));
        content.Children.Add(title);

        var pickButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 4, 0, 0)
        };
        pickButton.Classes.Add("icon");
        pickButton.Classes.Add("subtle");
        pickButton.Classes.Add("video-tool");
        // The path resolves against the inherited DataContext, which under this template is the
        // WorkspaceViewModel.
        pickButton.Bind(Button.CommandProperty, new Binding("PickCameraCommand"));
        pickButton.Bind(Button.ForegroundProperty, new DynamicResourceExtension("VideoWhite"));
        ToolTip.SetTip(pickButton, PickCameraText);
        AutomationProperties.SetName(pickButton, PickCameraText);

        var plusIcon = new Symbol();
        plusIcon.Bind(Symbol.DataProperty, new DynamicResourceExtension("IconPlus"));
        pickButton.Content = plusIcon;
        content.Children.Add(pickButton);

        return cell;
    }

    // A camera row: a small thumbnail (or a camera-off icon when there is none), a badge
    // and the camera's name.
    private static Control BuildCameraRow()
    {
        // No template is applied here, so the caller must give this row a DataContext with the
        // four bound properties.
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };

        var thumbnailFrame = new Border
        {
            Width = 64,
            Height = 36,
            CornerRadius = new CornerRadius(6),
            ClipToBounds = true
        };
        thumbnailFrame.Bind(Border.BackgroundProperty, new DynamicResourceExtension("AnalyticsInset"));
        row.Children.Add(thumbnailFrame);

        var thumbnailPanel = new Panel();
        thumbnailFrame.Child = thumbnailPanel;

        var cameraOffIcon = new Symbol
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        cameraOffIcon.Bind(Symbol.DataProperty, new DynamicResourceExtension("IconCameraOff"));
        cameraOffIcon.Classes.Add("small");
        // The leading "!" negates the value, so this icon and the image below show in turn and
        // never both at once.
        cameraOffIcon.Bind(Visual.IsVisibleProperty, new Binding("!HasThumbnail"));
        thumbnailPanel.Children.Add(cameraOffIcon);

        // LeftToRight keeps the video frame from being mirrored when the interface runs
        // right-to-left.
        var thumbnail = new Image
        {
            Stretch = Stretch.UniformToFill,
            FlowDirection = FlowDirection.LeftToRight
        };
        // UniformToFill crops the image to cover the 64 by 36 frame, and the frame's ClipToBounds
        // cuts the overflow to its rounded corners.
        thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail"));
        thumbnail.Bind(Visual.IsVisibleProperty, new Binding("HasThumbnail"));
        thumbnailPanel.Children.Add(thumbnail);

        // A radius of 11 on a height of 22 makes the ends fully round, and MinWidth 30 keeps a
        // one-digit label from becoming a narrow oval.
        var badge = new Border
        {
            MinWidth = 30,
            Height = 22,
            CornerRadius = new CornerRadius(11),
            Padding = new Thickness(7, 0, 7, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        badge.Bind(Border.BackgroundProperty, new DynamicResourceExtension("TintTeal"));
        row.Children.Add(badge);

        var badgeText = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        badgeText.Bind(TextBlock.TextProperty, new Binding("IndexLabel"));
        badge.Child = badgeText;

        // Names longer than 200 pixels end in an ellipsis, so one long name cannot widen the row.
        var name = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            MaxWidth = 200,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        row.Children.Add(name);

        return row;
    }
}
