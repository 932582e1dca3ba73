using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
namespace Gallenia.Device.UI.Controls;

// A tab page that is built only when it is first measured or explicitly realized, so pages are not all instantiated before the main window shows.
public sealed class LazyPage : Decorator
{

public static readonly StyledProperty<Type?> PageTypeProperty = AvaloniaProperty.Register<LazyPage, Type?>(nameof(PageType));
public static readonly StyledProperty<IDataTemplate?> PageTemplateProperty = AvaloniaProperty.Register<LazyPage, IDataTemplate?>(nameof(PageTemplate));

// The page's Control type, created through its parameterless constructor.
public Type? PageType
{
 get => GetValue(PageTypeProperty);
 set => SetValue(PageTypeProperty, value);
}

// An inline template built against the DataContext; it takes precedence over PageType.
[Content]
public IDataTemplate? PageTemplate
{
 get => GetValue(PageTemplateProperty);
 set => SetValue(PageTemplateProperty, value);
}

public bool IsRealized => Child != null;

// Builds the page once; later calls return the same Child.
public Control Realize()
 => Child ??= PageTemplate?.Build(DataContext) ?? (PageType != null ? Activator.CreateInstance(PageType) as Control : null)!;

protected override Size MeasureOverride(Size availableSize)
{
 // The first layout pass builds the page before Decorator measures Child.
 Realize();
 return base.MeasureOverride(availableSize);
}
}
