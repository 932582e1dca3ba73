using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    // Periodically re-runs the license step's check while the LicenseStep is active,
    // so the Continue button enables on its own once the subscription is complete
    // instead of needing a manual Check click.
    private readonly DispatcherTimer _licensePoll;
    /// <summary>
    /// Set while a check is awaiting; the timer keeps ticking during the await, so this stops a
    /// second check starting before the first ends.
    /// </summary>
    private bool _polling;

    public WizardView()
    {
        InitializeComponent();

        _licensePoll = new DispatcherTimer(TimeSpan.FromSeconds(3), DispatcherPriority.Background, async (_, _) =>
        {
            if (_polling) return;
            if (DataContext is not WizardViewModel wizard || wizard.CurrentStep is not LicenseStepViewModel license)
                return;

            _polling = true;
            try { await license.OnEnterAsync(); }
            finally { _polling = false; }
        });

        AttachedToVisualTree += (_, _) => _licensePoll.Start();
        // Stopping on detach keeps a removed screen from polling.
        DetachedFromVisualTree += (_, _) => _licensePoll.Stop();
    }
}
