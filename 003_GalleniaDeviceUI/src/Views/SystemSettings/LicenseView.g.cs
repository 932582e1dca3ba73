using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;

namespace Gallenia.Device.UI.Views.SystemSettings {
    public partial class LicenseView : UserControl {
        private partial class XamlClosure_42 {
			static CompiledBindingExtension CreateBinding(IPropertyInfo property)
			{
				return new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
					.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
					.Build());
			}

			public static object Build_6(System.IServiceProvider param)
			{
				var root = new Border();
				root.Classes.Add("lic-usb");
				root.BindClass("invalid", CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.ust()), null);
				root.Margin = new Thickness(0d, 0d, 0d, 8d);

				var content = new StackPanel();
				root.Child = content;
				content.Spacing = 8;

				var header = new Grid();
				content.Children.Add(header);
				header.ColumnDefinitions = new ColumnDefinitions
				{
					new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
					new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
				};
				header.ColumnSpacing = 10;

				var icon = new Gallenia.Device.UI.Controls.Symbol();
				header.Children.Add(icon);
				icon.SetValue(Gallenia.Device.UI.Controls.Symbol.DataProperty, new StaticResourceExtension("IconUsb").ProvideValue(param));
				icon.Width = 26;
				icon.Height = 26;

				var titlePanel = new StackPanel();
				header.Children.Add(titlePanel);
				Grid.SetColumn(titlePanel, 1);
				titlePanel.Spacing = 2;
				titlePanel.VerticalAlignment = VerticalAlignment.Center;

				var title = new TextBlock();
				titlePanel.Children.Add(title);
				title.Bind(TextBlock.TextProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.usv()));
				title.FontWeight = FontWeight.SemiBold;
				title.TextTrimming = TextTrimming.CharacterEllipsis;

				var serialPanel = new StackPanel();
				titlePanel.Children.Add(serialPanel);
				serialPanel.Orientation = Orientation.Horizontal;
				serialPanel.Spacing = 6;

				var serialLabel = new TextBlock();
				serialPanel.Children.Add(serialLabel);
				serialLabel.Text = "سریال";
				serialLabel.Classes.Add("muted");
				serialLabel.FontSize = 11;
				serialLabel.VerticalAlignment = VerticalAlignment.Center;

				var serial = new SelectableTextBlock();
				serialPanel.Children.Add(serial);
				serial.Bind(TextBlock.TextProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.usx()));
				serial.Classes.Add("latin");
				serial.FontSize = 12;
				serial.FontWeight = FontWeight.SemiBold;
				serial.VerticalAlignment = VerticalAlignment.Center;

				var chip = new Border();
				header.Children.Add(chip);
				Grid.SetColumn(chip, 2);
				chip.Classes.Add("chip");
				chip.BindClass("success", CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.usz()), null);
				chip.BindClass("danger", CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.ust()), null);
				chip.Padding = new Thickness(8d, 2d, 8d, 2d);

				var status = new TextBlock();
				chip.Child = status;
				status.Bind(TextBlock.TextProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.utb()));
				status.FontSize = 11;

				var error = new TextBlock();
				content.Children.Add(error);
				error.Bind(TextBlock.TextProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.utd()));
				error.Bind(Visual.IsVisibleProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.utf()));
				error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("Danger"));
				error.FontSize = 12;
				error.TextWrapping = TextWrapping.Wrap;

				var details = new Grid();
				content.Children.Add(details);
				details.ColumnDefinitions = new ColumnDefinitions
				{
					new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
				};

				var detailLeft = new TextBlock();
				details.Children.Add(detailLeft);
				detailLeft.Bind(TextBlock.TextProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.uth()));
				detailLeft.Classes.Add("muted");
				detailLeft.FontSize = 11;

				var detailRight = new TextBlock();
				details.Children.Add(detailRight);
				Grid.SetColumn(detailRight, 1);
				detailRight.Bind(TextBlock.TextProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.utj()));
				detailRight.Classes.Add("muted");
				detailRight.FontSize = 11;
				detailRight.Bind(Visual.IsVisibleProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.utl()));

				var entries = new ItemsControl();
				content.Children.Add(entries);
				entries.Bind(ItemsControl.ItemsSourceProperty, CreateBinding(CompiledAvaloniaXaml.XamlIlHelpers.utn()));
				entries.ItemTemplate = new StaticResourceExtension("LicenseEntry").ProvideValue(param) as IDataTemplate;

				return root;
			}
        }
    }
}
