/*
 * Holds a cloud notice; DefaultValue metadata advertises empty id and text and a true Dismissible
 * flag, yet every constructor argument is required.
 */
using System.ComponentModel;

namespace Gallenia.Device.Contracts;

public sealed record CloudNotice(
    [property: DefaultValue("")] string Id,
    [property: DefaultValue("")] string Text,
    [property: DefaultValue(true)] bool Dismissible,
    DateTimeOffset CreatedAt
);
