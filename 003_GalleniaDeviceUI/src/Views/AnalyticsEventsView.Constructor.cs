/*
 * Sets up the analytics events view by registering a converter resource, loading the markup, and
 * then giving the camera and timeline lists row templates built in code.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;

using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsEventsView : UserControl
{
    public AnalyticsEventsView()
    {
        // Gives true only for a non-null item whose IsPlate is true, so null gives false. It is
        // added before InitializeComponent so the markup loaded there can find it.
        Resources.Add("IsTechnicalText", new FuncValueConverter<AnalyticsEventViewModel?, bool>(item => item is { IsPlate: true }));

        InitializeComponent();
        // This must follow InitializeComponent, which sets the named CameraList and TimelineList
        // controls. Each template ignores its item and scope arguments and builds a fresh row.
        CameraList.ItemTemplate = new FuncDataTemplate<AnalyticsCameraViewModel>((_, _) => BuildCameraRow());
        TimelineList.ItemTemplate = new FuncDataTemplate<AnalyticsEventViewModel>((_, _) => BuildEventRow());
    }
}
