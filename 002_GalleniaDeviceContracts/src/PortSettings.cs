namespace Gallenia.Device.Contracts;

// Empty port string = unset (default kept); {"PortNumber":0} in a PUT clears one.
public record PortSettings(string? Web, string? Camera, string? Onvif);

// Web/Camera/Onvif/UpnpInternal are ALWAYS present so the web UI can display the effective
// port: each falls back to its documented default (api.host/80, media_server.default_control_port/7001,
// media_server.onvif.port/8557, upnp.internal_port/50001 - the same code defaults the
// services use) when no port file exists. UI default checks compare against these defaults.
public record DevicePorts(
	PortSettings Device,
	ushort? Nvr,
	ushort? OtherUi,
	ushort Web,
	ushort Camera,
	ushort Onvif,
	ushort UpnpInternal);

// DevicePorts before RestartRequired: {"Device":{...}} {"Nvr":7001} {"OtherUi":443} {"RestartRequired":true}. In a PUT body NVR/OtherUi
// accept only a PortNumber WITHOUT RawData (NVR stays 7001/8557).
public record PortChange(
	PortSettings? Device,
	ushort? Nvr,
	ushort? OtherUi,
	bool RestartRequired);

/// <summary>
/// Ports in DevicePorts and PortChange are ushort, so a JSON value below 0 or above 65535 fails
/// deserialization instead of wrapping. Next is nullable.
/// </summary>
public record PortsResponse(DevicePorts Current, PortChange? Next);
