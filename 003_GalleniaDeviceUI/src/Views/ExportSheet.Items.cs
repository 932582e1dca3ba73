using Avalonia.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class ExportSheet : UserControl
{
    private static Panel? CreateCameraListPanel() => CameraChipsPanelTemplate.Build();

    private static Control CreateCameraItem(PlaybackStreamViewModel stream, INameScope scope) => BuildCameraChip();

    private static Control? CreateUsbChoiceItem(UsbChoice choice, INameScope scope) => ExportItemTemplate.Build(choice);

    private static Control CreateMelbeliaRecipientItem(ExportMelbeliaRecipientRow recipient, INameScope scope) => BuildExportItem();
}
