using Avalonia.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public partial class StartupOverlay : UserControl
    {
        /// <summary>
        /// Expects a ShellViewModel DataContext; the XAML bindings are compiled against that
        /// type.
        /// </summary>
        public StartupOverlay()
        {
            InitializeComponent();
        }
    }
}
