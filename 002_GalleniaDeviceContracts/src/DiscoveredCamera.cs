using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

/// <summary>
/// One camera the discovery scan turned up. <c>NeedsCredentials</c> flags a device whose credentials weren't
/// accepted. <c>OutsideSubnet</c> flags a camera that is not on this device's subnet. <c>OpenPorts</c> and
/// <c>RtspPorts</c> list the ports found on the camera.
/// kind: dto
/// </summary>
public sealed record DiscoveredCamera(
    string Host,
    string MacAddress,
    string Manufacturer,
    string Model,
    string Firmware,
    bool NeedsCredentials,
    bool IsWitness,
    IReadOnlyList<string> OpenPorts,
    bool OutsideSubnet = false,
    IReadOnlyList<string>? RtspPorts = null);
