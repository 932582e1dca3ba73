namespace Gallenia.Device.UI.Services;

/// <summary>Decides when the touch keyboard may open by itself after plugging in a physical keyboard.</summary>
public sealed class KeyboardAutoOpenPolicy
{
    public static readonly TimeSpan QuietPeriod = TimeSpan.FromMinutes(2);

    private DateTimeOffset? _lastPhysicalInput;

    /// <summary>Records physical key input from any source, including the newly attached keyboard itself.</summary>
    public void PhysicalInput(DateTimeOffset now)
        => _lastPhysicalInput = now;

    /// <summary>
    /// Opens freely until any physical input is seen. After that it opens only with no keyboard
    /// attached and 2 minutes of quiet: input at time t allows it from t + 2 min.
    /// </summary>
    public bool CanAutoOpen(DateTimeOffset now, bool keyboardPresent)
        => _lastPhysicalInput is not { } last || (!keyboardPresent && now - last >= QuietPeriod);
}
