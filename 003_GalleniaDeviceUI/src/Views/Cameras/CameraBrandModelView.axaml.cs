/*
 * Loads more camera brands or models as either list is scrolled near its bottom, and focuses the
 * matching search box when the view model opens that list.
 */
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using System.ComponentModel;

namespace Gallenia.Device.UI.Views.Cameras;

public partial class CameraBrandModelView : UserControl
{
    private WorkspaceViewModel? _vm;

    public CameraBrandModelView()
    {
        InitializeComponent();
        BrandScroll.ScrollChanged += (_, _) => { if (NearEnd(BrandScroll)) _vm?.LoadMoreCameraBrands(); };
        ModelScroll.ScrollChanged += (_, _) => { if (NearEnd(ModelScroll)) _vm?.LoadMoreCameraModels(); };
        DataContextChanged += (_, _) =>
        {
            // Detach from the previous view model first, so a replaced one no longer moves focus
            // in this view.
            if (_vm is not null) _vm.PropertyChanged -= OnViewModelChanged;
            _vm = DataContext as WorkspaceViewModel;
            if (_vm is not null) _vm.PropertyChanged += OnViewModelChanged;
        };
    }

    /// <summary>
    /// Needs content taller than the viewport; e.g. extent 1000, viewport 400, offset 560 gives 960
    /// &gt;= 952, so true.
    /// </summary>
    private static bool NearEnd(ScrollViewer scroll)
        => scroll.Extent.Height > scroll.Viewport.Height
           && scroll.Offset.Y + scroll.Viewport.Height >= scroll.Extent.Height - 48;

    private void OnViewModelChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Focus is posted at Loaded priority so it runs later, after the opened list is laid out.
        if (e.PropertyName == nameof(WorkspaceViewModel.CameraBrandListOpen) && _vm?.CameraBrandListOpen == true)
            Dispatcher.UIThread.Post(() => BrandSearchBox.Focus(), DispatcherPriority.Loaded);
        if (e.PropertyName == nameof(WorkspaceViewModel.CameraModelListOpen) && _vm?.CameraModelListOpen == true)
            Dispatcher.UIThread.Post(() => ModelSearchBox.Focus(), DispatcherPriority.Loaded);
    }
}
