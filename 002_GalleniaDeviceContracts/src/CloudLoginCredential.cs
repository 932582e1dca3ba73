namespace Gallenia.Device.Contracts;

/// <summary>The account password's seat in the cloud LOGIN pair. The email is the
/// identifier the cloud DISPLAYS — a probe seat's is synthetic (it only needs to be
/// stable), the real accounts each have their own. Not sent anywhere today: the front
/// composes the same `base64url(client_id):base64url(client_password)` credential from
/// the canonical ClientAuthentication derivation, and the returned pair is checked
/// against `client_id` — so both values here are agent-internal, never rendered.</summary>
public sealed record CloudLoginCredential(string Email, string Password);
