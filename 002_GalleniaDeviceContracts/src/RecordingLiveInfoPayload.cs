namespace Gallenia.Device.Contracts;

public sealed class RecordingLiveInfoPayload
{
    public string Scope { get; set; } = "";
    public string Local { get; set; } = "";
    public string Note { get; set; } = "";
    public bool NoteExpiresAt { get; set; }
    public string LocalOverwriteExpiresAt { get; set; } = "";
}
