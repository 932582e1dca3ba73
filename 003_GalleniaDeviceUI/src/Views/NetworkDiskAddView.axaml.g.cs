using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace Gallenia.Device.UI.Views;

public partial class NetworkDiskAddView : UserControl
{
    private static readonly IDataTemplate ItemTextTemplate =
        new FuncDataTemplate<object>((_, _) => CreateBoundText());

    private static readonly IDataTemplate SelectedItemTextTemplate =
        new FuncDataTemplate<object>((_, _) => CreateBoundText());

    private static TextBlock CreateBoundText()
    {
        return new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("DisplayName")
        };
    }
}
