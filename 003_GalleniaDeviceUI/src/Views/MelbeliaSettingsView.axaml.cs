using Avalonia.Controls;



namespace Gallenia.Device.UI.Views;



public partial class MelbeliaSettingsView : UserControl

{

    /// <summary>
    /// Compiled bindings expect the WorkspaceViewModel, which holds the Melbelia settings, as DataContext; the view holds no logic.
    /// </summary>
    public MelbeliaSettingsView()

    {

        InitializeComponent();

    }

}
