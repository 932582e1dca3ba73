namespace Gallenia.Device.Contracts;

public sealed record CameraScanResult(int Index, string Ip, int Port, string Protocol);
