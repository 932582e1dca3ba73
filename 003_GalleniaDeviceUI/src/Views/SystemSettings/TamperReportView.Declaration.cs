using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class TamperReportView : UserControl
{

}
