/*
 * Builds three Avalonia control trees on request from an IServiceProvider: a StackPanel with
 * spacing 5, a full-width compact button holding an icon, two text lines and a plus symbol, and a
 * two-column UniformGrid. Each builder gets a context from CreateContext, makes its new control
 * the context's IntermediateRoot, and wraps setup between BeginInit and EndInit so property
 * changes are batched. In the button builder, each child is attached to its parent and then pushed
 * as the context's parent, and each push is popped before that child's EndInit, so the nesting
 * unwinds cleanly. Every markup extension is resolved by setting ProvideTargetProperty, calling
 * ProvideValue and then clearing it.
 */
#pragma warning disable CS1591, CS0169, CS0414, CS0649, CS9113, CA1416

namespace Gallenia.Device.UI.Views
{
    public partial class WorkspaceView : Avalonia.Controls.UserControl
    {
        private partial class XamlClosure_51
        {
            /// <summary>
            /// Returns a StackPanel whose Spacing of 5 is set at Template priority, so a local
            /// value assigned to the panel later still overrides it.
            /// </summary>
            public static System.Object Build_33(System.IServiceProvider param)
            {
                CompiledAvaloniaXaml.XamlIlContext.Context<Gallenia.Device.UI.Views.WorkspaceView> context = CreateContext(param);
                context.IntermediateRoot = new Avalonia.Controls.StackPanel();
                // HostKey is the same object as IntermediateRoot, kept as object for the interface
                // casts and the return value.
                System.Object HostKey = context.IntermediateRoot;
                ((System.ComponentModel.ISupportInitialize)HostKey).BeginInit();
                ((Avalonia.AvaloniaObject)HostKey).SetValue(Avalonia.Controls.StackPanel.SpacingProperty, 5d, Avalonia.Data.BindingPriority.Template);
                ((System.ComponentModel.ISupportInitialize)HostKey).EndInit();
                return HostKey;
            }

            /// <summary>
            /// Returns a button laid out as a grid of three columns: a 40 by 40 framed camera
            /// symbol, a stretching title and subtitle stack, and a plus symbol sized to its
            /// content.
            /// </summary>
            public static System.Object Build_34(System.IServiceProvider param)
            {
                CompiledAvaloniaXaml.XamlIlContext.Context<Gallenia.Device.UI.Views.WorkspaceView> context = CreateContext(param);
                context.IntermediateRoot = new Avalonia.Controls.Button();
                System.Object HostKey = context.IntermediateRoot;
                ((System.ComponentModel.ISupportInitialize)HostKey).BeginInit();
                Avalonia.Controls.Button button = (Avalonia.Controls.Button)HostKey;
                // Pushing the button makes it the current parent that markup extensions see while
                // they resolve against this context.
                context.PushParent(button);
                // The "compact" class gives styles a selector for this button, alongside the
                // stretch alignment and padding of 8 on each side set here.
                button.Classes.Add(@"compact");
                button.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
                button.HorizontalContentAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
                button.Padding = new Avalonia.Thickness(8d, 8d, 8d, 8d);

                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension commandBinding = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // The command path looks up the element named "Root" in the context's name scope,
                // reads its DataContext, casts it to WorkspaceViewModel and reads the property
                // given by yfb() through an INPC accessor, so the command follows that view model
                // rather than the button's own data.
                commandBinding.Path = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                    .ElementName(context.AvaloniaNameScope, "Root")
                    .Property(Avalonia.StyledElement.DataContextProperty, Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .TypeCast<Gallenia.Device.UI.ViewModels.WorkspaceViewModel>()
                    .Property(CompiledAvaloniaXaml.XamlIlHelpers.yfb(), Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build();
                // The target property is set only while ProvideValue runs and cleared right after,
                // so it cannot leak into the next extension.
                context.ProvideTargetProperty = Avalonia.Controls.Button.CommandProperty;
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension command = commandBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                Avalonia.AvaloniaObjectExtensions.Bind(button, Avalonia.Controls.Button.CommandProperty, command, default);

                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension parameterBinding = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // With no element name, this path starts from the button's own DataContext and
                // reads the property given by yfe().
                parameterBinding.Path = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                    .Property(CompiledAvaloniaXaml.XamlIlHelpers.yfe(), Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build();
                context.ProvideTargetProperty = Avalonia.Controls.Button.CommandParameterProperty;
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension commandParameter = parameterBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                // Unlike the command, the parameter is applied through XamlDynamicSetters.yoq
                // instead of Bind.
                CompiledAvaloniaXaml.XamlDynamicSetters.yoq(button, commandParameter);

                // The grid becomes the button's content before it is pushed, so it already has its
                // parent when its own children are resolved.
                Avalonia.Controls.Grid grid = new Avalonia.Controls.Grid();
                ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
                button.Content = grid;
                context.PushParent(grid);
                // Columns are Auto, Star, Auto; the middle one takes what is left. For a 300 wide
                // button, padding leaves 284; minus the 40 frame, two gaps of 10 and, say, a 16
                // wide symbol plus its 6 of margin, the text column gets 202.
                Avalonia.Controls.ColumnDefinitions columns = new Avalonia.Controls.ColumnDefinitions();
                // Capacity matches the three definitions added below.
                columns.Capacity = 3;
                columns.Add(new Avalonia.Controls.ColumnDefinition(new Avalonia.Controls.GridLength(0d, Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new Avalonia.Controls.ColumnDefinition(new Avalonia.Controls.GridLength(1d, Avalonia.Controls.GridUnitType.Star)));
                columns.Add(new Avalonia.Controls.ColumnDefinition(new Avalonia.Controls.GridLength(0d, Avalonia.Controls.GridUnitType.Auto)));
                grid.ColumnDefinitions = columns;
                grid.ColumnSpacing = 10d;

                // The frame sets no column, so it sits in column 0, the first Auto column.
                Avalonia.Controls.Border iconFrame = new Avalonia.Controls.Border();
                ((System.ComponentModel.ISupportInitialize)iconFrame).BeginInit();
                grid.Children.Add(iconFrame);
                context.PushParent(iconFrame);
                iconFrame.Width = 40d;
                iconFrame.Height = 40d;
                iconFrame.CornerRadius = new Avalonia.CornerRadius(8d, 8d, 8d, 8d);
                // A dynamic resource keeps the frame background tied to "VideoBlack", so it
                // updates if that resource changes after the build.
                Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension frameBackground = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"VideoBlack");
                context.ProvideTargetProperty = Avalonia.Controls.Border.BackgroundProperty;
                Avalonia.Data.IBinding frameBackgroundBinding = frameBackground.ProvideValue(context);
                context.ProvideTargetProperty = null;
                Avalonia.AvaloniaObjectExtensions.Bind(iconFrame, Avalonia.Controls.Border.BackgroundProperty, frameBackgroundBinding, default);

                Gallenia.Device.UI.Controls.Symbol cameraIcon = new Gallenia.Device.UI.Controls.Symbol();
                ((System.ComponentModel.ISupportInitialize)cameraIcon).BeginInit();
                iconFrame.Child = cameraIcon;
                context.PushParent(cameraIcon);
                // A static resource is looked up once here, and the result is passed to
                // XamlDynamicSetters.yoo for the symbol's Data.
                Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension cameraResource = new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(@"IconCamera");
                context.ProvideTargetProperty = Gallenia.Device.UI.Controls.Symbol.DataProperty;
                System.Object cameraGeometry = cameraResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                CompiledAvaloniaXaml.XamlDynamicSetters.yoo(cameraIcon, cameraGeometry);
                // The stroke uses a dynamic resource, unlike the geometry, so it tracks later
                // changes to "VideoWhite".
                Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension cameraStroke = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"VideoWhite");
                context.ProvideTargetProperty = Gallenia.Device.UI.Controls.Symbol.StrokeProperty;
                Avalonia.Data.IBinding cameraStrokeBinding = cameraStroke.ProvideValue(context);
                context.ProvideTargetProperty = null;
                Avalonia.AvaloniaObjectExtensions.Bind(cameraIcon, Gallenia.Device.UI.Controls.Symbol.StrokeProperty, cameraStrokeBinding, default);
                cameraIcon.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center;
                cameraIcon.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center;
                // Pops run in reverse order of the pushes: first the symbol, then its frame.
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)cameraIcon).EndInit();
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)iconFrame).EndInit();

                Avalonia.Controls.StackPanel textPanel = new Avalonia.Controls.StackPanel();
                ((System.ComponentModel.ISupportInitialize)textPanel).BeginInit();
                grid.Children.Add(textPanel);
                context.PushParent(textPanel);
                // Column 1 is the star column, so the text panel's width is bounded by what the
                // frame and plus symbol leave over.
                Avalonia.Controls.Grid.SetColumn(textPanel, 1);
                textPanel.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center;
                textPanel.Spacing = 3d;

                Avalonia.Controls.TextBlock title = new Avalonia.Controls.TextBlock();
                ((System.ComponentModel.ISupportInitialize)title).BeginInit();
                // Each text block is added to the panel before its own push, the same pattern used
                // for every child in this builder.
                textPanel.Children.Add(title);
                context.PushParent(title);
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension titleBinding = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // Title text comes from the property given by yfg() on the button's data context.
                titleBinding.Path = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                    .Property(CompiledAvaloniaXaml.XamlIlHelpers.yfg(), Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build();
                context.ProvideTargetProperty = Avalonia.Controls.TextBlock.TextProperty;
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension titleText = titleBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                Avalonia.AvaloniaObjectExtensions.Bind(title, Avalonia.Controls.TextBlock.TextProperty, titleText, default);
                title.FontWeight = Avalonia.Media.FontWeight.SemiBold;
                // Because the star column has a bounded width, a long title is cut with an
                // ellipsis instead of pushing the plus symbol out.
                title.TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis;
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)title).EndInit();

                Avalonia.Controls.TextBlock subtitle = new Avalonia.Controls.TextBlock();
                ((System.ComponentModel.ISupportInitialize)subtitle).BeginInit();
                textPanel.Children.Add(subtitle);
                context.PushParent(subtitle);
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension subtitleBinding = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // The subtitle reads the property given by yfi() from the same data context.
                subtitleBinding.Path = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                    .Property(CompiledAvaloniaXaml.XamlIlHelpers.yfi(), Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build();
                context.ProvideTargetProperty = Avalonia.Controls.TextBlock.TextProperty;
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension subtitleText = subtitleBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                Avalonia.AvaloniaObjectExtensions.Bind(subtitle, Avalonia.Controls.TextBlock.TextProperty, subtitleText, default);
                // The "muted" class and font size of 11 set the subtitle apart from the semibold
                // title.
                subtitle.Classes.Add(@"muted");
                subtitle.FontSize = 11d;
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension visibilityBinding = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // Visibility is bound to a separate property given by yfk(), so the subtitle can
                // be hidden while its text stays bound.
                visibilityBinding.Path = new Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder(1)
                    .Property(CompiledAvaloniaXaml.XamlIlHelpers.yfk(), Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build();
                context.ProvideTargetProperty = Avalonia.Visual.IsVisibleProperty;
                Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension subtitleVisible = visibilityBinding.ProvideValue(context);
                context.ProvideTargetProperty = null;
                Avalonia.AvaloniaObjectExtensions.Bind(subtitle, Avalonia.Visual.IsVisibleProperty, subtitleVisible, default);
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)subtitle).EndInit();
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)textPanel).EndInit();

                Gallenia.Device.UI.Controls.Symbol addIcon = new Gallenia.Device.UI.Controls.Symbol();
                ((System.ComponentModel.ISupportInitialize)addIcon).BeginInit();
                // The plus symbol is added to the grid itself, after the text panel.
                grid.Children.Add(addIcon);
                context.PushParent(addIcon);
                // Column 2 is Auto, so this symbol's width sets how much space the text column
                // loses.
                Avalonia.Controls.Grid.SetColumn(addIcon, 2);
                Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension plusResource = new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(@"IconPlus");
                context.ProvideTargetProperty = Gallenia.Device.UI.Controls.Symbol.DataProperty;
                System.Object plusGeometry = plusResource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                // Only Data is set on this symbol; it has no stroke binding, unlike the camera
                // symbol.
                CompiledAvaloniaXaml.XamlDynamicSetters.yoo(addIcon, plusGeometry);
                addIcon.Classes.Add(@"small");
                // A margin of 3 on each side adds 6 to the width the Auto column measures.
                addIcon.Margin = new Avalonia.Thickness(3d, 3d, 3d, 3d);
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)addIcon).EndInit();
                // Popping the grid and then the button unwinds the two outer pushes, leaving the
                // parent nesting as it was before this build.
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)grid).EndInit();
                context.PopParent();
                ((System.ComponentModel.ISupportInitialize)HostKey).EndInit();
                return HostKey;
            }

            /// <summary>
            /// Returns a UniformGrid whose Columns of 2 is set at Template priority; its children
            /// fill rows of two, so five children give three rows.
            /// </summary>
            public static System.Object Build_35(System.IServiceProvider param)
            {
                CompiledAvaloniaXaml.XamlIlContext.Context<Gallenia.Device.UI.Views.WorkspaceView> context = CreateContext(param);
                context.IntermediateRoot = new Avalonia.Controls.Primitives.UniformGrid();
                System.Object HostKey = context.IntermediateRoot;
                ((System.ComponentModel.ISupportInitialize)HostKey).BeginInit();
                ((Avalonia.AvaloniaObject)HostKey).SetValue(Avalonia.Controls.Primitives.UniformGrid.ColumnsProperty, 2, Avalonia.Data.BindingPriority.Template);
                ((System.ComponentModel.ISupportInitialize)HostKey).EndInit();
                return HostKey;
            }
        }
    }
}
#pragma warning restore CS1591, CS0169, CS0414, CS0649, CS9113, CA1416
