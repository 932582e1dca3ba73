/*
 * Avalonia user control whose content and layout come entirely from its markup.
 */
using global::Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings {
    public partial class ReportsView : UserControl {
        public ReportsView() {
            // Builds the control tree from markup; child controls don't exist before this.
            InitializeComponent();
        }
    }
}
