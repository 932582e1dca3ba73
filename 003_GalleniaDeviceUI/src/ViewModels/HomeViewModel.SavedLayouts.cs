/*
 * Rebuilds the saved-layout list from local storage or from the agent, always placing AllCameras
 * first and restoring the previous selection by Id, falling back to AllCameras. Server loads are
 * guarded by a flag so only one runs at a time. Results are discarded if the session changed
 * during the await, and the finally block reruns the refresh for the new session while the view is
 * active.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    private async Task RefreshSavedLayoutsAsync()
    {
        // Local mode reads synchronously and never checks the session or the loading flag.
        if (LocalLayouts)
        {
            IReadOnlyList<SavedLiveView> saved = UiPlatform.Current.ReadLocalLayouts() ?? [];
            Guid? keep = SelectedSavedLayout?.Id;
            SavedLayouts = [AllCameras, .. saved];
            SelectedSavedLayout = SavedLayouts.FirstOrDefault(view => view.Id == keep) ?? AllCameras;
            SavedLayoutMessage = null;
            return;
        }
        LoginResponse? session = Shell.Session;
        // A call made while a load is running is dropped, not queued.
        if (session is null || _loadingSavedLayouts)
        {
            return;
        }
        _loadingSavedLayouts = true;
        try
        {
            SavedLiveView[] serverViews = await Shell.Agent.GetSavedLiveViewsAsync();
            // The session changed during the await, so these results belong to the old session and
            // are ignored.
            if (!ReferenceEquals(session, Shell.Session))
            {
                return;
            }
            Guid? selectedId = SelectedSavedLayout?.Id;
            SavedLiveView? current = IsWallTarget ? NamedLayout : null;
            // The wall's current named layout is appended only when no server view shares its Id,
            // so it never appears twice.
            if (current is not null && !serverViews.All(view => view.Id != current.Id))
            {
                current = null;
            }
            if (current is null)
            {
                SavedLayouts = [AllCameras, .. serverViews];
            }
            else
            {
                SavedLayouts = [AllCameras, .. serverViews, current];
            }
            SelectedSavedLayout = SavedLayouts.FirstOrDefault(view => view.Id == selectedId) ?? AllCameras;
            SavedLayoutMessage = null;
        }
        catch (Exception)
        {
            // Failures from an outdated session leave the message untouched.
            if (ReferenceEquals(session, Shell.Session))
            {
                SavedLayoutMessage = "دریافت نماهای ذخیره‌شده انجام نشد.";
            }
        }
        finally
        {
            _loadingSavedLayouts = false;
            // The session changed mid-load and the update was skipped, so the refresh reruns for
            // the new session after the flag is cleared, without being awaited.
            if (!ReferenceEquals(session, Shell.Session) && _isActive)
            {
                _ = RefreshSavedLayoutsAsync();
            }
        }
    }
}
