namespace Gallenia.Device.UI.ViewModels;

/// <summary>The System section's tabs, in the order the view lists them; SelectedSystemTab holds the index.</summary>
public enum SystemSettingsTab
{
    Login,
    Network,
    Phones,
    Clock,
    Update,
    LiveStreaming,
    Monitoring,
    Reports,
    Displays,
    Startup,
    License,
}
