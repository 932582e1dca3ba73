namespace Gallenia.Device.Contracts;

/// <summary>
/// This type is not listed in AgentJson itself; its metadata comes in through
/// NetworkPlan.AlternateNetworks.
/// </summary>
public sealed record AlternateNetworkPlan(
    string Network,
    string Gateway,
    string ClientAddress,
    bool UsedForClients);
