namespace Gallenia.Device.Contracts;

/// <summary>
/// The camel-case policy only lowers the first character, so gallenia_melbelia_version goes on the wire
/// unchanged while DragonboardSer becomes dragonboardSer. Renaming any parameter here renames its
/// JSON property for every reader.
/// </summary>
public record DeviceProfile(string DragonboardSer, string BaseJammyTag, string gallenia_melbelia_version);
