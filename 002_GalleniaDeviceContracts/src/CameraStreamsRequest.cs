/*
 * Carries a camera's optional record and display stream URLs, both defaulting to null and checked
 * by AtLeastOneStreamUrl.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Gallenia.Device.Contracts;

public sealed record CameraStreamsRequest(
    [property: DefaultValue(null),
     AtLeastOneStreamUrl] string? RecordStream = null,
    [property: DefaultValue(null),
     AtLeastOneStreamUrl] string? DisplayStream = null
);
