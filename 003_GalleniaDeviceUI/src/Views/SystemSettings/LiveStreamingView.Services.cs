/*
 * Builds, in code rather than markup, the controls the live-streaming settings view uses to list
 * streaming services and their options. Each service is a tile button that draws its name,
 * description, brand badge and selected state from its own data item. Clicking a tile runs the
 * command found on the nearest ItemsControl's DataContext, with that item as the parameter. The
 * view is passed in only so that shared resources such as the brand template and check icon can be
 * looked up from it.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    private partial class Templates
    {
        public static WrapPanel BuildServicesPanel()
        {
            var panel = new WrapPanel();
            // These defaults are set at template priority, so a local value set on the panel later
            // still takes precedence over them.
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            panel.SetValue(WrapPanel.ItemSpacingProperty, 10d, BindingPriority.Template);
            panel.SetValue(WrapPanel.LineSpacingProperty, 10d, BindingPriority.Template);
            return panel;
        }

        public static Button BuildServiceTile(LiveStreamingView view)
        {
            var button = new Button();
            button.Classes.Add("ls-pick");
            button.Classes.Add("ls-service");
            // The "selected" class is added or removed as the item's IsSelected changes, which
            // lets styles give the chosen tile a different look.
            button.BindClass("selected", new Binding("IsSelected"), null);
            button.Bind(AutomationProperties.NameProperty, new Binding("Name"));
            // The owning ItemsControl's DataContext is the StreamEditorViewModel.
            button.Bind(Button.CommandProperty, new Binding("DataContext.SelectServiceCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl)
                }
            });
            // An empty binding passes the tile's own data item as the parameter, so the shared
            // command can tell which service was picked.
            button.Bind(Button.CommandParameterProperty, new Binding());

            // The rows are, in order: the header with badge and check, then the title, then the
            // description, which takes any remaining height.
            var layout = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,Auto,*"),
                RowSpacing = 6
            };
            button.Content = layout;

            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*")
            };
            layout.Children.Add(header);

            var badge = new Border
            {
                Width = 42,
                Height = 42,
                CornerRadius = new CornerRadius(12)
            };
            badge.Bind(Border.BackgroundProperty, new Binding("Brand.Background"));
            header.Children.Add(badge);

            var brandIcon = new ContentControl
            {
                Width = 24,
                Height = 24
            };
            brandIcon.Bind(ContentControl.ContentProperty, new Binding("Brand"));
            // If no "BrandMark" resource is found, the cast yields null and the brand content is
            // shown without that template.
            brandIcon.ContentTemplate = view.FindResource("BrandMark") as IDataTemplate;
            badge.Child = brandIcon;

            var check = new Symbol();
            Grid.SetColumn(check, 1);
            check.SetValue(Symbol.DataProperty, view.FindResource("IconCheck"));
            check.Classes.Add("small");
            check.Classes.Add("accent");
            check.HorizontalAlignment = HorizontalAlignment.Right;
            check.VerticalAlignment = VerticalAlignment.Top;
            // This follows the same IsSelected value as the "selected" class, so the check mark
            // and the highlight appear together.
            check.Bind(Visual.IsVisibleProperty, new Binding("IsSelected"));
            header.Children.Add(check);

            var title = new TextBlock();
            Grid.SetRow(title, 1);
            title.Bind(TextBlock.TextProperty, new Binding("Name"));
            title.FontWeight = FontWeight.Bold;
            title.TextWrapping = TextWrapping.Wrap;
            // The name wraps but is cut off after two lines.
            title.MaxLines = 2;
            layout.Children.Add(title);

            var description = new TextBlock();
            Grid.SetRow(description, 2);
            description.Bind(TextBlock.TextProperty, new Binding("Description"));
            description.Classes.Add("muted");
            description.FontSize = 11;
            description.TextWrapping = TextWrapping.Wrap;
            layout.Children.Add(description);

            return button;
        }

        public static TextBlock BuildOptionText()
        {
            var text = new TextBlock();
            text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            return text;
        }

        public static WrapPanel BuildOptionsPanel()
        {
            var panel = new WrapPanel();
            // These are the same orientation and 10-unit spacing as the services panel, set at the
            // same priority.
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            panel.SetValue(WrapPanel.ItemSpacingProperty, 10d, BindingPriority.Template);
            panel.SetValue(WrapPanel.LineSpacingProperty, 10d, BindingPriority.Template);
            return panel;
        }
    }
}
