/*
 * Automation rule contracts: the stored rule, plus create and update payloads that leave out the
 * id and the last execution time and result.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Persistent event automation rule (v1).</summary>
public sealed record AutomationRule(
    Guid Id,
    bool Enabled,
    string Name,
    string TriggerType,
    Guid? CameraId,
    Guid? PersonId,
    int MinObjectSize,
    string PlateUnknown,
    string Action,
    string Target,
    int DurationSec,
    string Severity,
    DateTimeOffset? LastExecutedAt,
    string? LastResult);

/// <summary>
/// PlateUnknown, Target and Severity are nullable here but non-nullable on AutomationRule, so
/// turning a request into a rule needs a value for each when they arrive null.
/// </summary>
public sealed record AutomationRuleCreate(
    bool Enabled,
    string Name,
    string TriggerType,
    Guid? CameraId,
    Guid? PersonId,
    int MinObjectSize,
    string? PlateUnknown,
    string Action,
    string? Target,
    int DurationSec,
    string? Severity);

/// <summary>
/// Same fields in the same order as AutomationRuleCreate; as a separate type it can change without
/// touching the create payload.
/// </summary>
public sealed record AutomationRuleUpdate(
    bool Enabled,
    string Name,
    string TriggerType,
    Guid? CameraId,
    Guid? PersonId,
    int MinObjectSize,
    string? PlateUnknown,
    string Action,
    string? Target,
    int DurationSec,
    string? Severity);
