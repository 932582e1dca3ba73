namespace Gallenia.Device.UI.Walls;

public sealed partial class GpuWallLink
{
    private readonly object _sendGate = new();

    /// <summary>
    /// Writes one framed packet to the helper's input; packets never interleave. A link that is
    /// closed sends nothing, except the exit frame <paramref name="closing"/> asks for.
    /// </summary>
    private void Send(byte[] packet, bool closing)
    {
        if (!closing && Volatile.Read(ref _disposed) != 0) return;
        lock (_sendGate)
        {
            try
            {
                _toHelper.Write(packet);
                _toHelper.Flush();
            }
            catch (Exception) when (!closing)
            {
                // A helper that went away is noticed by the reader thread.
            }
        }
    }
}
