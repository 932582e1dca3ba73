namespace Gallenia.Device.Contracts;

// PUT body when Save Live View is on; Save off DELETE the policy outright - its
// absence IS the policy (operator-live-view.json).
public record SavedLiveView(
    int Camera,
    string Rotation);
