namespace Gallenia.Device.Contracts;

public static class DeviceServices
{
    public const string Realtime = "device_agent_realtime";
    public const string Discovery = "device_discovery";
    public const string Onvif = "device_onvif";
    public const string Upnp = "device_upnp";
    public const string Melbelia = "device_melbelia_client";
    public const string Ftp = "device_ftp";
    public const string Http = "device_http";
    public const string Rtsp = "device_rtsp";
    public const string Metrics = "device_agent_metrics";
    public const string Update = "update_agent";
}
