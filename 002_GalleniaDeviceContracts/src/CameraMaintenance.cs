/*
 * Coordinates a pause of selected cameras through a JSON request file in a runtime directory,
 * taken from GALLENIA_RUN_DIR or else /run/gallenia. The expected order is Begin, then WaitAsync,
 * then Release. Begin writes the request. ThrowIfPaused rejects listed cameras. Acknowledge writes
 * a per-worker ack copy of the request. WaitAsync polls those acks until every named worker
 * matches. All writes go to a temporary file that is then moved into place.
 */
using System.Text.Json;

namespace Gallenia.Device.Contracts;

public sealed class CameraMaintenance(string runtime)
{
    public sealed record Request(Guid OperationId, Guid[] CameraIds);

    string RequestPath => Path.Combine(runtime, "camera-maintenance.json");

    public static CameraMaintenance Runtime()
        => new(Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") ?? "/run/gallenia");

    public Request? Read()
    {
        if (!File.Exists(RequestPath)) return null;
        var request = JsonSerializer.Deserialize<Request>(File.ReadAllText(RequestPath));
        // A present but malformed request throws instead of returning null, so ThrowIfPaused and
        // Begin also fail; the request needs a non-empty operation id and one or more distinct,
        // non-empty camera ids.
        if (request is null
            || request.OperationId == Guid.Empty
            || request.CameraIds is not { Length: > 0 } identities
            || identities.Any(id => id == Guid.Empty)
            || identities.Distinct().Count() != identities.Length)
            throw new InvalidDataException("Invalid camera maintenance request; admissions stopped.");
        return request;
    }

    public void ThrowIfPaused(Guid cameraId)
    {
        if (Read()?.CameraIds.Contains(cameraId) == true)
            throw new IOException("Camera maintenance in progress; retry.");
    }

    public Request Begin(IEnumerable<Guid> cameraIds)
    {
        if (Read() is not null)
            throw new IOException("Camera maintenance already active.");
        // Duplicates are removed first, so [A, A, B] is stored as [A, B].
        var request = new Request(Guid.NewGuid(), cameraIds.Distinct().ToArray());
        if (request.CameraIds.Length == 0 || request.CameraIds.Contains(Guid.Empty))
            throw new ArgumentException("Camera identities required.");
        Write(RequestPath, request);
        return request;
    }

    public void Acknowledge(string worker, Request request)
    {
        // Acks for a request that is no longer current are silently skipped.
        if (Read()?.OperationId != request.OperationId) return;
        Write(AckPath(worker), request);
    }

    public bool IsAcknowledged(string worker, Request request)
    {
        try
        {
            var ack = JsonSerializer.Deserialize<Request>(File.ReadAllText(AckPath(worker)));
            // Camera ids must match in the same order as the request.
            return ack?.OperationId == request.OperationId
                && ack.CameraIds is not null
                && ack.CameraIds.AsSpan().SequenceEqual(request.CameraIds);
        }
        catch (Exception ex) when (ex is IOException or JsonException) { return false; }
    }

    public async Task WaitAsync(Request request, IEnumerable<string> workers,
        TimeSpan timeout, CancellationToken ct)
    {
        // Either the timeout or caller cancellation ends the loop through the cancellation
        // exception thrown by Task.Delay.
        using var budget = CancellationTokenSource.CreateLinkedTokenSource(ct);
        budget.CancelAfter(timeout);
        var required = workers.ToArray();
        while (!required.All(worker => IsAcknowledged(worker, request)))
            await Task.Delay(50, budget.Token);
        // Confirms that the request file still holds this operation once all acks arrive.
        if (Read()?.OperationId != request.OperationId)
            throw new IOException("Maintenance request changed.");
    }

    public void Release(Request request)
    {
        if (Read()?.OperationId == request.OperationId) File.Delete(RequestPath);
    }

    string AckPath(string worker)
    {
        // The motion ack lives in its own motion subdirectory.
        if (worker is not ("recorder" or "analytics" or "motion" or "relay"))
            throw new ArgumentException("Unknown worker.");
        return worker == "motion"
            ? Path.Combine(runtime, "motion", "camera-maintenance.ack")
            : Path.Combine(runtime, $"camera-maintenance-{worker}.ack");
    }

    static void Write<T>(string path, T value)
    {
        // Needed for the motion subdirectory, which may not exist yet.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var temp = $"{path}.{Guid.NewGuid():N}";
        try
        {
            using (var stream = new FileStream(temp,
                FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                if (!OperatingSystem.IsWindows())
                    File.SetUnixFileMode(temp,
                        UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead | UnixFileMode.OtherRead);
                JsonSerializer.Serialize(stream, value);
                // Flushes to disk before the move, so the renamed file holds complete JSON.
                stream.Flush(true);
            }
            File.Move(temp, path, overwrite: true);
        }
        finally { if (File.Exists(temp)) File.Delete(temp); }
    }
}
