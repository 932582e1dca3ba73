/*
 * Code-behind for a network settings page: it copies two stream addresses to a clipboard, opens a
 * new web address, scrolls and focuses parts of the page, and maps Escape to closing. Each time
 * the data context changes, it moves its PropertyChanged subscription to the new view model. When
 * three view model properties change, it posts work to the UI dispatcher so that the work runs
 * after layout, then checks the state again before acting.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using System;
using System.ComponentModel;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed partial class NetworkView : UserControl
{
    /// <summary>
    /// The view model this view is subscribed to, kept so the handler can be removed from it when
    /// the data context changes.
    /// </summary>
    private NetworkViewModel? _model;
    /// <summary>
    /// The last PendingActive value this view acted on, so the banner is scrolled into view only
    /// when the value goes from false to true.
    /// </summary>
    private bool _pendingShown;

    private async void CopyRtsp(object? sender, RoutedEventArgs e)
    {
        if (DataContext is NetworkViewModel vm)
        {
            await CopyAddress(vm, vm.RtspAddress);
        }
    }

    private async void CopyOnvif(object? sender, RoutedEventArgs e)
    {
        if (DataContext is NetworkViewModel vm)
        {
            await CopyAddress(vm, vm.OnvifAddress);
        }
    }

    /// <summary>
    /// Uses the platform clipboard if there is one. Otherwise it falls back to ConsoleClipboard
    /// outside the browser. In the browser it sets Error and returns early, so Error is not
    /// cleared. Any exception, for example from SetTextAsync, ends in a hint to copy by hand.
    /// </summary>
    private async System.Threading.Tasks.Task CopyAddress(NetworkViewModel vm, string address)
    {
        try
        {
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            if (clipboard is not null)
            {
                await clipboard.SetTextAsync(address);
                vm.Notice = "نشانی کپی شد.";
            }
            else if (!UiPlatform.IsBrowser)
            {
                ConsoleClipboard.Text = address;
                vm.Notice = "نشانی در حافظهٔ کپی دستگاه قرار گرفت.";
            }
            else
            {
                vm.Error = "مرورگر اجازهٔ کپی نداد.";
                return;
            }
            vm.Error = null;
        }
        catch (Exception)
        {
            vm.Error = "کپی انجام نشد؛ نشانی را انتخاب و کپی کنید.";
        }
    }

    private async void OpenPortsAddress(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not NetworkViewModel vm)
        {
            return;
        }
        try
        {
            var launcher = TopLevel.GetTopLevel(this)?.Launcher;
            // The Uri constructor throws on a malformed NewWebAddress. The catch below then sets
            // the same hint as a missing launcher or a refused launch. Success leaves Error
            // untouched.
            if (launcher is null || !await launcher.LaunchUriAsync(new Uri(vm.NewWebAddress)))
            {
                vm.Error = "نشانی جدید را در مرورگر باز کنید.";
            }
        }
        catch (Exception)
        {
            vm.Error = "نشانی جدید را در مرورگر باز کنید.";
        }
    }

    private void OnModelChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(NetworkViewModel.PortsRequested))
        {
            BringRequestedPortsIntoView();
        }
        if (e.PropertyName == nameof(NetworkViewModel.PendingActive))
        {
            var vm = _model;
            if (vm is not null && vm.PendingActive != _pendingShown)
            {
                _pendingShown = vm.PendingActive;
                if (_pendingShown)
                {
                    // Bring the rollback banner into view once its height has
                    // been measured; otherwise the countdown can be sitting
                    // above the visible area along with "تأیید تغییر".
                    Dispatcher.UIThread.Post(() =>
                    {
                        if (_model?.PendingActive == true && VisualRoot is not null)
                        {
                            this.FindControl<Border>("NetworkRollbackBanner")?.BringIntoView();
                        }
                    }, DispatcherPriority.Loaded);
                }
            }
        }
        if (e.PropertyName == nameof(NetworkViewModel.ReviewOpen)
            && _model?.ReviewOpen == true)
        {
            // Posting lets the review controls exist before focus is moved. ReviewOpen is checked
            // again because the review may close before the callback runs.
            Dispatcher.UIThread.Post(() =>
            {
                if (_model?.ReviewOpen == true)
                {
                    this.FindControl<Button>("NetworkApplyButton")?.Focus();
                }
            });
        }
    }

    /// <summary>
    /// This is called on data context change, on attach and on PortsRequested change, because the
    /// request may arrive while the view is detached. The posted callback scrolls and clears the
    /// flag only if the model is unchanged, the request is still set and the view is attached.
    /// </summary>
    private void BringRequestedPortsIntoView()
    {
        var model = _model;
        if (model is null || !model.PortsRequested)
        {
            return;
        }
        Dispatcher.UIThread.Post(() =>
        {
            if (!ReferenceEquals(_model, model)
                || !model.PortsRequested
                || VisualRoot is null)
            {
                return;
            }
            var card = this.FindControl<Border>("NetworkPortsCard");
            card?.BringIntoView();
            model.PortsRequested = false;
        }, DispatcherPriority.Loaded);
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (_model is not null)
        {
            _model.PropertyChanged -= OnModelChanged;
        }
        // A data context that is not a NetworkViewModel leaves _model null, and no handler is
        // attached.
        _model = DataContext as NetworkViewModel;
        if (_model is not null)
        {
            _model.PropertyChanged += OnModelChanged;
        }
        BringRequestedPortsIntoView();
    }

    private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        => BringRequestedPortsIntoView();

    private void OnPageKeyDown(object? sender, KeyEventArgs e)
    {
        // Escape is ignored while Busy. It cancels an open review first and closes the page only
        // when no review is open.
        if (e.Key != Key.Escape
            || DataContext is not NetworkViewModel vm
            || vm.Busy)
        {
            return;
        }
        if (vm.ReviewOpen)
        {
            vm.CancelReviewCommand.Execute(null);
        }
        else
        {
            vm.CloseCommand.Execute(null);
        }
        // Marks the key handled so no other handler acts on the same Escape.
        e.Handled = true;
    }
}
