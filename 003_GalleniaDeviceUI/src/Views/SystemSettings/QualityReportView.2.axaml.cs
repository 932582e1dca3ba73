/*
 * Builds one clickable row of a quality report list: a Button whose content is a Panel holding a
 * compact grid and a wide grid, each bound to the row's data context. The two grids bind
 * visibility to the same property of Responsive.State, one directly and one negated, so exactly
 * one layout shows at a time. Both layouts bind the same values, so either stays current when the
 * layout switches. Local helpers build the repeated pieces: BindingTo makes compiled bindings, and
 * CreatePill, CreateMetric and CreateCell build the status pill, labelled metrics and table cells.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using CompiledAvaloniaXaml;
using Gallenia.Device.Contracts.Api;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Localization;
using Gallenia.Device.UI.ViewModels.SystemSettings;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class QualityReportView : UserControl
{
    private partial class XamlClosure_45
    {
        /// <summary>
        /// Returns the finished button. Bindings with no explicit Source resolve against the
        /// button's DataContext, which is the row item.
        /// </summary>
        public static object Build_1(IServiceProvider serviceProvider)
        {
            // Chains the properties in order into one path, so a two-argument call reads the
            // second property from the object the first one returns.
            static CompiledBindingExtension BindingTo(params IPropertyInfo[] properties)
            {
                var builder = new CompiledBindingPathBuilder(1);
                foreach (var property in properties)
                {
                    builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                }
                return new CompiledBindingExtension(builder.Build());
            }

            // Makes a fresh pill on each call, because an Avalonia control can have only one
            // parent and each layout needs its own pill in column 1.
            static Border CreatePill()
            {
                var pill = new Border();
                Grid.SetColumn(pill, 1);
                pill.Classes.Add("q-pill");
                // The pill's background, text and text colour come from three separate item
                // properties.
                pill.Bind(Border.BackgroundProperty, BindingTo(XamlIlHelpers.wct()));
                var pillText = new TextBlock();
                pill.Child = pillText;
                pillText.Bind(TextBlock.TextProperty, BindingTo(XamlIlHelpers.wcw()));
                pillText.Bind(TextBlock.ForegroundProperty, BindingTo(XamlIlHelpers.wcz()));
                return pill;
            }

            // Produces a single TextBlock of two runs: the fixed label in the muted theme colour,
            // then the bound value in bold. Only the value run takes valueBrush when one is given.
            static TextBlock CreateMetric(string label, IPropertyInfo value, IPropertyInfo? valueBrush = null)
            {
                var text = new TextBlock { FontSize = 12 };
                var caption = new Run { Text = label };
                // A dynamic resource, so the label colour follows theme resource changes after the
                // row is built.
                caption.Bind(TextElement.ForegroundProperty, new DynamicResourceExtension("TextMuted"));
                text.Inlines!.Add(caption);
                var amount = new Run();
                amount.Bind(Run.TextProperty, BindingTo(value));
                amount.FontWeight = FontWeight.Bold;
                if (valueBrush != null)
                {
                    amount.Bind(TextElement.ForegroundProperty, BindingTo(valueBrush));
                }
                text.Inlines.Add(amount);
                return text;
            }

            // Places a bold, vertically centred bound value in the given grid column. A null
            // valueBrush keeps the inherited foreground.
            static TextBlock CreateCell(int column, IPropertyInfo value, IPropertyInfo? valueBrush = null)
            {
                var cell = new TextBlock();
                Grid.SetColumn(cell, column);
                cell.Bind(TextBlock.TextProperty, BindingTo(value));
                cell.FontWeight = FontWeight.Bold;
                if (valueBrush != null)
                {
                    cell.Bind(TextBlock.ForegroundProperty, BindingTo(valueBrush));
                }
                cell.VerticalAlignment = VerticalAlignment.Center;
                return cell;
            }

            var button = new Button();
            button.Classes.Add("q-row");
            button.BindClass("selected", BindingTo(XamlIlHelpers.wcj()), null);
            button.Bind(Button.CommandProperty, BindingTo(XamlIlHelpers.wcl(), XamlIlHelpers.wcn()));
            // An empty compiled binding binds to the DataContext itself, so the command receives
            // the row's item as its parameter.
            button.Bind(Button.CommandParameterProperty, new CompiledBindingExtension());
            button.Bind(AutomationProperties.NameProperty, BindingTo(XamlIlHelpers.wcq()));

            var root = new Panel();
            button.Content = root;

            var compact = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                RowDefinitions = new RowDefinitions("Auto,Auto"),
                ColumnSpacing = 8,
                RowSpacing = 4
            };
            // Setting Source makes this binding read the shared responsive state instead of the
            // row item.
            var compactVisible = BindingTo(XamlIlHelpers.wce());
            compactVisible.Source = Responsive.State;
            compact.Bind(Visual.IsVisibleProperty, compactVisible);
            root.Children.Add(compact);

            var compactName = new TextBlock();
            compactName.Bind(TextBlock.TextProperty, BindingTo(XamlIlHelpers.wcq()));
            compactName.FontWeight = FontWeight.SemiBold;
            compactName.TextTrimming = TextTrimming.CharacterEllipsis;
            compactName.VerticalAlignment = VerticalAlignment.Center;
            compact.Children.Add(compactName);

            compact.Children.Add(CreatePill());

            var metrics = new WrapPanel { Orientation = Orientation.Horizontal, ItemSpacing = 12 };
            Grid.SetRow(metrics, 1);
            Grid.SetColumnSpan(metrics, 2);
            compact.Children.Add(metrics);
            // Each label keeps a trailing space so it stays apart from the bold value run that
            // follows it.
            metrics.Children.Add(CreateMetric("تأخیر ", XamlIlHelpers.wdc()));
            metrics.Children.Add(CreateMetric("نوسان ", XamlIlHelpers.wdf()));
            metrics.Children.Add(CreateMetric("گم\u200Cشده ", XamlIlHelpers.wdi(), XamlIlHelpers.wdl()));
            var outage = CreateMetric("قطعی ", XamlIlHelpers.wdr());
            // This metric gets its own visibility binding, so it can be hidden while the other
            // metrics stay shown.
            outage.Bind(Visual.IsVisibleProperty, BindingTo(XamlIlHelpers.wdo()));
            metrics.Children.Add(outage);

            // Seven columns match the indices used below: name at 0, pill at 1, three value cells
            // at 2–4, sparkline at 5 and the last cell at 6.
            var wide = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,70,62,62,62,92,48"),
                ColumnSpacing = 8
            };
            // Not() negates the same property the compact grid uses, so the wide grid is visible
            // exactly when the compact grid is hidden.
            var wideVisible = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                .Not()
                .Property(XamlIlHelpers.wce(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            wideVisible.Source = Responsive.State;
            wide.Bind(Visual.IsVisibleProperty, wideVisible);
            root.Children.Add(wide);

            var names = new StackPanel { Spacing = 0, VerticalAlignment = VerticalAlignment.Center };
            wide.Children.Add(names);

            var wideName = new TextBlock();
            wideName.Bind(TextBlock.TextProperty, BindingTo(XamlIlHelpers.wcq()));
            wideName.FontWeight = FontWeight.SemiBold;
            wideName.TextTrimming = TextTrimming.CharacterEllipsis;
            names.Children.Add(wideName);

            var address = new TextBlock();
            address.Bind(TextBlock.TextProperty, BindingTo(XamlIlHelpers.wdu()));
            // The 11-point size and trimming keep a long address on one line under the name.
            address.Classes.Add("latin");
            address.Classes.Add("q-label");
            address.FontSize = 11;
            address.TextTrimming = TextTrimming.CharacterEllipsis;
            names.Children.Add(address);

            wide.Children.Add(CreatePill());
            wide.Children.Add(CreateCell(2, XamlIlHelpers.wdc()));
            wide.Children.Add(CreateCell(3, XamlIlHelpers.wdf()));
            // Same property and brush as the compact metric, so the value is coloured the same in
            // both layouts.
            wide.Children.Add(CreateCell(4, XamlIlHelpers.wdi(), XamlIlHelpers.wdl()));

            var sparkline = new QualitySparkline();
            Grid.SetColumn(sparkline, 5);
            sparkline.Height = 26;
            sparkline.VerticalAlignment = VerticalAlignment.Center;
            sparkline.Bind(QualitySparkline.ValuesProperty, BindingTo(XamlIlHelpers.wdx()));
            // Bound to the same property as the pill's text colour, so the line and the pill text
            // share one colour.
            sparkline.Bind(QualitySparkline.LineBrushProperty, BindingTo(XamlIlHelpers.wcz()));
            wide.Children.Add(sparkline);

            // Shows the same value as the compact outage metric, but with no visibility binding it
            // stays shown in the wide layout.
            wide.Children.Add(CreateCell(6, XamlIlHelpers.wdr()));

            return button;
        }
    }
}
