using System.ComponentModel.DataAnnotations;

namespace Gallenia.Device.Contracts;

/// <summary>Request to discover an NVR at the given host, with optional
/// credentials.</summary>
public sealed record NvrDiscoverRequest(string Host, string? Username, string? Password);

/// <summary>One selectable input channel on a discovered NVR.</summary>
public sealed record NvrInput(int Number, string Name);

/// <summary>Discovery result for an NVR: its manufacturer/model, the
/// selectable input channels, and an optional <see
/// cref="PreviewTicket"/>.</summary>
public sealed record NvrDiscoverResponse(string Manufacturer, string Model, NvrInput[] Inputs,
    string? PreviewTicket = null);

/// <summary>Import request for selected NVR inputs: the NVR to import from,
/// the channel numbers, the enable and audio intent, the target group, the
/// storage assignment and the recording policy.</summary>
public sealed record NvrImportRequest(NvrDiscoverRequest Device, int[] Inputs, bool RequestedEnabled = true,
    bool AudioEnabled = true, Guid? GroupId = null, CameraStorageAssignment? Storage = null)
{
    /// <summary>
    /// Unlike the constructor parameters, this is set only through an object initializer and is
    /// left out of Deconstruct. It stays null unless given, and still counts in record equality and
    /// ToString.
    /// </summary>
    public CameraRecordingPolicy? Recording { get; init; }
}
