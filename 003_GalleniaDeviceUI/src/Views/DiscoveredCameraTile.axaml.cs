namespace Gallenia.Device.UI.Views;

public class DiscoveredCameraTile : Avalonia.Controls.UserControl
{
    public DiscoveredCameraTile()
    {
        InitializeComponent();
    }

    /// <summary>Initializes all of the XAML-defined elements of this item (generated code).</summary>
    [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.23.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
