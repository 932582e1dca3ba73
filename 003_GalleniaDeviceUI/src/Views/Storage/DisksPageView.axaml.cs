using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Storage;

public partial class DisksPageView : UserControl
{
    public DisksPageView()
    {
        InitializeComponent();
    }

    protected override void OnDetachedFromVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
    {
        if (DataContext is WorkspaceViewModel workspaceViewModel)
        {
            workspaceViewModel.SetStorageActive(false);
        }

        base.OnDetachedFromVisualTree(e);
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.23.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        var nameScope = this.FindNameScope();
        NetworkDiskAddButton = nameScope?.Find<Button>("NetworkDiskAddButton");
        DiskTilesList = nameScope?.Find<ItemsControl>("DiskTilesList");
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.23.0")]
    internal Button? NetworkDiskAddButton;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.23.0")]
    internal ItemsControl? DiskTilesList;
}
