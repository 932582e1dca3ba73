namespace Gallenia.Device.Contracts;

public sealed record StorageActionCapabilities(
    bool CanCreate,
    bool CanDelete,
    bool CanDiagnose,
    bool CanLocate,
    bool CanMakePortable,
    bool CanPrepare,
    bool CanRecover);
