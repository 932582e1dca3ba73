/*
 * Builds small Avalonia control trees in code, one static factory per template, each taking an
 * IServiceProvider and returning the root control as object. Every factory creates a context from
 * the provider, records the new root as IntermediateRoot, and brackets the root's setup between
 * BeginInit and EndInit. Bindings come from handing a CompiledBindingExtension the context while
 * ProvideTargetProperty names the property being bound. PushParent and PopParent are kept balanced
 * so each extension sees the element it belongs to. Build_18 and Build_19 wire data bindings, and
 * the other factories only create a single control with default settings.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    private partial class XamlClosure_51
    {
        /// <summary>
        /// Returns a horizontal row of three children: a colour marker, a caption and a value, each
        /// bound through a one-step property path on the current data context.
        /// </summary>
        public static object Build_18(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new StackPanel();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var panel = (StackPanel)root;
            // The panel stays on the parent stack until the final PopParent, so every child is
            // resolved with the panel beneath it.
            context.PushParent(panel);
            panel.Orientation = Orientation.Horizontal;
            panel.Spacing = 6d;

            var marker = new Border();
            ((ISupportInitialize)marker).BeginInit();
            // Each child is added to the panel before its bindings are resolved, so it already
            // sits in the tree when its extension reads the context.
            panel.Children.Add(marker);
            context.PushParent(marker);
            marker.Width = 22d;
            marker.Height = 8d;
            marker.CornerRadius = new CornerRadius(3d, 3d, 3d, 3d);
            // The path has one property step read through an INPC accessor, so the brush follows
            // that property whenever it raises PropertyChanged.
            var markerBackground = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                .Property(CompiledAvaloniaXaml.XamlIlHelpers.slz(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            // The target property is set only for the ProvideValue call and cleared right after,
            // so a later extension never sees a stale target.
            context.ProvideTargetProperty = Border.BackgroundProperty;
            IBinding markerBackgroundBinding = markerBackground.ProvideValue(context);
            context.ProvideTargetProperty = null;
            marker.Bind(Border.BackgroundProperty, markerBackgroundBinding, null);
            marker.VerticalAlignment = VerticalAlignment.Center;
            context.PopParent();
            ((ISupportInitialize)marker).EndInit();

            var caption = new TextBlock();
            ((ISupportInitialize)caption).BeginInit();
            panel.Children.Add(caption);
            context.PushParent(caption);
            var captionText = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                .Property(CompiledAvaloniaXaml.XamlIlHelpers.slx(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            context.ProvideTargetProperty = TextBlock.TextProperty;
            IBinding captionTextBinding = captionText.ProvideValue(context);
            context.ProvideTargetProperty = null;
            caption.Bind(TextBlock.TextProperty, captionTextBinding, null);
            // The muted class lets styles match the caption, while the FontSize set here is a
            // local value and outranks any style setter for that property.
            caption.Classes.Add("muted");
            caption.FontSize = 11d;
            context.PopParent();
            ((ISupportInitialize)caption).EndInit();

            var value = new TextBlock();
            ((ISupportInitialize)value).BeginInit();
            panel.Children.Add(value);
            context.PushParent(value);
            var valueText = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                .Property(CompiledAvaloniaXaml.XamlIlHelpers.xob(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            context.ProvideTargetProperty = TextBlock.TextProperty;
            IBinding valueTextBinding = valueText.ProvideValue(context);
            context.ProvideTargetProperty = null;
            value.Bind(TextBlock.TextProperty, valueTextBinding, null);
            value.FontSize = 11d;
            value.FontWeight = FontWeight.SemiBold;
            // Forcing LeftToRight keeps the value's characters in left-to-right order even when
            // the surrounding flow direction is right-to-left.
            value.FlowDirection = FlowDirection.LeftToRight;
            // A second binding on the same path as the text drives visibility: IsNotNull turns a
            // null value into false, hiding the text, and any other value, including an empty
            // string, into true.
            var valueVisible = new CompiledBindingExtension(new CompiledBindingPathBuilder(1)
                .Property(CompiledAvaloniaXaml.XamlIlHelpers.xob(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
            valueVisible.Converter = ObjectConverters.IsNotNull;
            context.ProvideTargetProperty = Visual.IsVisibleProperty;
            IBinding valueVisibleBinding = valueVisible.ProvideValue(context);
            context.ProvideTargetProperty = null;
            value.Bind(Visual.IsVisibleProperty, valueVisibleBinding, null);
            context.PopParent();
            ((ISupportInitialize)value).EndInit();

            // Closes the panel's PushParent, leaving the parent stack as it was when the method
            // began.
            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns a TextBlock whose text is the data context itself, since the binding has no
        /// path, passed through the converter stored under the Presentation resource.
        /// </summary>
        public static object Build_19(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new TextBlock();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            var textBlock = (TextBlock)root;
            context.PushParent(textBlock);
            var text = new CompiledBindingExtension();
            // The extension is on the parent stack only while its converter is resolved, and is
            // popped before its own ProvideValue, which then sees the TextBlock as parent.
            context.PushParent(text);
            var presentation = new StaticResourceExtension("Presentation");
            context.ProvideTargetProperty = CompiledAvaloniaXaml.XamlIlHelpers.pil();
            object converter = presentation.ProvideValue(context);
            context.ProvideTargetProperty = null;
            // The direct cast throws InvalidCastException if the Presentation resource is not an
            // IValueConverter.
            text.Converter = (IValueConverter)converter;
            // The converter receives the string digits as its parameter on every conversion.
            text.ConverterParameter = "digits";
            context.PopParent();
            context.ProvideTargetProperty = TextBlock.TextProperty;
            IBinding textBinding = text.ProvideValue(context);
            context.ProvideTargetProperty = null;
            textBlock.Bind(TextBlock.TextProperty, textBinding, null);
            context.PopParent();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns a bare CameraGrid; the context only holds it as IntermediateRoot, and nothing is
        /// bound or set.
        /// </summary>
        public static object Build_20(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new CameraGrid();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns a bare DiscoveredCameraTile with default settings.
        /// </summary>
        public static object Build_21(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new DiscoveredCameraTile();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Builds the same thing as Build_20, a fresh CameraGrid, so each caller gets its own
        /// instance.
        /// </summary>
        public static object Build_22(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new CameraGrid();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns a bare CameraRowView with default settings.
        /// </summary>
        public static object Build_23(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new CameraRowView();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            ((ISupportInitialize)root).EndInit();
            return root;
        }

        /// <summary>
        /// Returns an empty VirtualizingStackPanel with default settings.
        /// </summary>
        public static object Build_24(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            context.IntermediateRoot = new VirtualizingStackPanel();
            object root = context.IntermediateRoot;
            ((ISupportInitialize)root).BeginInit();
            ((ISupportInitialize)root).EndInit();
            return root;
        }
    }
}
