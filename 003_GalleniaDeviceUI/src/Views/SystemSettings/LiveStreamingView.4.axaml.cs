/*
 * Builds pieces of the live-streaming settings UI in code. Each static method returns a new
 * control and uses the service provider only to resolve static resources. Build_5 and Build_7
 * return empty horizontal layout panels. Build_6 builds a status row whose indicator and text
 * follow flags and strings on its data context. Build_8 builds a rounded badge that shows its data
 * context through the BrandMark template.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    private partial class XamlClosure_43
    {
        /// <summary>
        /// Values are set at Template priority, so any local value set on the returned panel
        /// overrides the 18 and 8 spacings.
        /// </summary>
        public static object Build_5(IServiceProvider serviceProvider)
        {
            var panel = new WrapPanel();
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            panel.SetValue(WrapPanel.ItemSpacingProperty, 18.0, BindingPriority.Template);
            panel.SetValue(WrapPanel.LineSpacingProperty, 8.0, BindingPriority.Template);
            return panel;
        }

        /// <summary>
        /// Every binding here resolves against the row's data context; Detail supplies the hover
        /// tooltip for the whole row.
        /// </summary>
        public static object Build_6(IServiceProvider serviceProvider)
        {
            var row = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 7.0
            };
            row.Bind(ToolTip.TipProperty, new Binding("Detail"));

            // All five indicators share this fixed 18x18 cell, so the IsOk, IsError, IsWarning,
            // IsChecking and IsIdle flags choose which one shows. If several flags are true at
            // once, their indicators draw on top of each other.
            var statusPanel = new Panel
            {
                Width = 18.0,
                Height = 18.0,
                VerticalAlignment = VerticalAlignment.Center
            };
            row.Children.Add(statusPanel);

            var checkSymbol = new Symbol();
            statusPanel.Children.Add(checkSymbol);
            // The icon geometry is looked up once when the row is built, so later changes to the
            // IconCheck resource do not reach this symbol.
            checkSymbol.SetValue((AvaloniaProperty)Symbol.DataProperty,
                new StaticResourceExtension("IconCheck").ProvideValue(serviceProvider));
            checkSymbol.Classes.Add("small");
            checkSymbol.Classes.Add("accent");
            checkSymbol.Bind(Visual.IsVisibleProperty, new Binding("IsOk"));

            var closeSymbol = new Symbol();
            statusPanel.Children.Add(closeSymbol);
            closeSymbol.SetValue((AvaloniaProperty)Symbol.DataProperty,
                new StaticResourceExtension("IconClose").ProvideValue(serviceProvider));
            closeSymbol.Classes.Add("small");
            closeSymbol.Classes.Add("danger");
            closeSymbol.Bind(Visual.IsVisibleProperty, new Binding("IsError"));

            var warningSymbol = new Symbol();
            statusPanel.Children.Add(warningSymbol);
            warningSymbol.SetValue((AvaloniaProperty)Symbol.DataProperty,
                new StaticResourceExtension("IconWarning").ProvideValue(serviceProvider));
            warningSymbol.Classes.Add("small");
            // Unlike the check and close symbols, the warning symbol gets no colour class, only
            // "small".
            warningSymbol.Bind(Visual.IsVisibleProperty, new Binding("IsWarning"));

            // The indeterminate bar animates without a value and is kept at 16x4 so it fits inside
            // the 18-wide cell.
            var progressBar = new ProgressBar
            {
                IsIndeterminate = true,
                Width = 16.0,
                Height = 4.0,
                MinWidth = 16.0
            };
            statusPanel.Children.Add(progressBar);
            progressBar.Bind(Visual.IsVisibleProperty, new Binding("IsChecking"));
            progressBar.VerticalAlignment = VerticalAlignment.Center;

            var idleDot = new Ellipse
            {
                Width = 7.0,
                Height = 7.0
            };
            statusPanel.Children.Add(idleDot);
            // The fill follows the TextMuted resource through an observable, so it updates if that
            // resource changes later, unlike the statically resolved icons.
            idleDot.Bind(Shape.FillProperty, idleDot.GetResourceObservable("TextMuted"));
            idleDot.Bind(Visual.IsVisibleProperty, new Binding("IsIdle"));
            idleDot.HorizontalAlignment = HorizontalAlignment.Center;
            idleDot.VerticalAlignment = VerticalAlignment.Center;

            var messageText = new TextBlock();
            row.Children.Add(messageText);
            messageText.Bind(TextBlock.TextProperty, new Binding("Message"));
            // The "muted" class is on the message only while IsIdle is true, matching the idle dot
            // shown in the cell.
            messageText.BindClass("muted", new Binding("IsIdle"), null);
            messageText.VerticalAlignment = VerticalAlignment.Center;
            messageText.FontSize = 13.0;

            return row;
        }

        /// <summary>
        /// Same Template-priority pattern as Build_5, with 6 spacing between items.
        /// </summary>
        public static object Build_7(IServiceProvider serviceProvider)
        {
            var panel = new StackPanel();
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            panel.SetValue(StackPanel.SpacingProperty, 6.0, BindingPriority.Template);
            return panel;
        }

        public static object Build_8(IServiceProvider serviceProvider)
        {
            // A 30x30 square with 9 radius on every corner, so it draws as a rounded tile.
            var badge = new Border
            {
                Width = 30.0,
                Height = 30.0,
                CornerRadius = new CornerRadius(9.0, 9.0, 9.0, 9.0)
            };
            // The tile colour comes from the data context's Foreground property.
            badge.Bind(Border.BackgroundProperty, new Binding("Foreground"));

            var mark = new ContentControl();
            badge.Child = mark;
            mark.Width = 17.0;
            mark.Height = 17.0;
            // An empty Binding passes the data context itself as content, which the BrandMark
            // template then renders in the 17x17 area.
            mark.Bind(ContentControl.ContentProperty, new Binding());
            mark.SetValue((AvaloniaProperty)ContentControl.ContentTemplateProperty,
                new StaticResourceExtension("BrandMark").ProvideValue(serviceProvider));

            return badge;
        }
    }
}
