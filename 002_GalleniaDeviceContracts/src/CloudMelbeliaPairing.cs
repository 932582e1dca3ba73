namespace Gallenia.Device.Contracts;

/// <summary>Durable account recovery material. The relay token is present only in its encrypted local form.</summary>
public sealed record CloudMelbeliaPairing(string ClientId, string RecoveryHash, bool RecoverableBeforeActivation = false, bool AccountOwned = false);
