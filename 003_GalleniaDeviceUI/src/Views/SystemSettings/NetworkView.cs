/*
 * Builds one row of a route list in code: a bordered five-column grid that shows text bound to the
 * row's item, plus edit and delete buttons. Build_9 lays out the row, CreateCell makes each text
 * cell, and SetupActionButton wires each button to a command. ViewModelBinding lets those buttons
 * and the action panel read properties from the nearest enclosing UserControl's data context
 * instead of from the row's own item.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings {
    public sealed partial class NetworkView : global::Avalonia.Controls.UserControl {
        private partial class XamlClosure_44 {
            public static object Build_9(global::System.IServiceProvider serviceProvider) {
                Border rowBorder = new Border();
                // The brush comes from the "RowEdge" resource and stays bound to it. The
                // bottom-only thickness draws a separator line under each row.
                rowBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("RowEdge"));
                rowBorder.BorderThickness = new Thickness(0.0, 0.0, 0.0, 1.0);
                rowBorder.Padding = new Thickness(14.0, 6.0, 14.0, 6.0);

                Grid rowGrid = new Grid();
                rowBorder.Child = rowGrid;
                ColumnDefinitions columns = new ColumnDefinitions();
                // The star columns share the width left after the Auto column and the spacing in
                // the ratio 2:2:1:1.5. For example, 650 px leaves 100 per star, giving 200, 200,
                // 100 and 150.
                columns.Add(new ColumnDefinition(new GridLength(2.0, GridUnitType.Star)));
                columns.Add(new ColumnDefinition(new GridLength(2.0, GridUnitType.Star)));
                columns.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
                columns.Add(new ColumnDefinition(new GridLength(1.5, GridUnitType.Star)));
                // The Auto column takes its width from its content, the 72-wide action panel.
                columns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
                rowGrid.ColumnDefinitions = columns;
                rowGrid.ColumnSpacing = 12.0;

                rowGrid.Children.Add(CreateCell(0, "Destination", true));
                rowGrid.Children.Add(CreateCell(1, "Gateway", true));
                rowGrid.Children.Add(CreateCell(2, "Metric", false));
                rowGrid.Children.Add(CreateCell(3, "Interface", true));

                StackPanel actions = new StackPanel();
                rowGrid.Children.Add(actions);
                Grid.SetColumn(actions, 4);
                actions.Orientation = Orientation.Horizontal;
                actions.Spacing = 4.0;
                actions.Width = 72.0;
                // The row's DataContext is the route item, so CanEditRoutes has to be read from
                // the host view's data context.
                actions.Bind(Visual.IsVisibleProperty, ViewModelBinding("CanEditRoutes"));

                Button editButton = new Button();
                actions.Children.Add(editButton);
                SetupActionButton(editButton, "StartEditCommand", "ویرایش مسیر");
                Symbol editIcon = new Symbol();
                editButton.Content = editIcon;
                editIcon.Bind(Symbol.DataProperty, new DynamicResourceExtension("IconEdit"));
                editIcon.Classes.Add("small");

                Button deleteButton = new Button();
                actions.Children.Add(deleteButton);
                SetupActionButton(deleteButton, "DeleteCommand", "حذف مسیر");
                TextBlock deleteText = new TextBlock();
                deleteButton.Content = deleteText;
                deleteText.Text = "✕";

                return rowBorder;
            }

            /// <summary>
            /// Cells marked latin get the "latin" class and take their alignment from the
            /// "LocTextAlign" resource. Other cells, such as Metric, keep the default alignment.
            /// </summary>
            private static TextBlock CreateCell(int column, string path, bool latin) {
                TextBlock cell = new TextBlock();
                Grid.SetColumn(cell, column);
                cell.Bind(TextBlock.TextProperty, new Binding(path));
                if (latin) {
                    cell.Classes.Add("latin");
                    cell.Bind(TextBlock.TextAlignmentProperty, new DynamicResourceExtension("LocTextAlign"));
                }
                cell.VerticalAlignment = VerticalAlignment.Center;
                return cell;
            }

            private static void SetupActionButton(Button button, string commandPath, string label) {
                button.Classes.Add("icon");
                button.Classes.Add("subtle");
                button.Bind(Button.CommandProperty, ViewModelBinding(commandPath));
                // An empty Binding passes the row's own item as the command parameter, so one
                // view-model command can serve every row.
                button.Bind(Button.CommandParameterProperty, new Binding());
                // Both buttons are disabled whenever CanLoadRoutes is false.
                button.Bind(InputElement.IsEnabledProperty, ViewModelBinding("CanLoadRoutes"));
                // The same label is used as the tooltip and the automation name, since these
                // buttons show only an icon or a glyph.
                ToolTip.SetTip(button, label);
                AutomationProperties.SetName(button, label);
            }

            private static Binding ViewModelBinding(string property) {
                // Walks up to the first UserControl ancestor and reads a path under its
                // DataContext.
                return new Binding("DataContext." + property) {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) {
                        AncestorType = typeof(UserControl)
                    }
                };
            }
        }
    }
}
