/*
 * Immutable record of one recorded file's time span, byte size and source.
 */
using System;

namespace Gallenia.Device.Contracts;

public sealed record PlaybackSegment(string File, DateTimeOffset Start, DateTimeOffset End, long Bytes, string Source = "local", bool NetworkDisk = false);
