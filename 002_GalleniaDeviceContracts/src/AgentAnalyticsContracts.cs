/*
 * Records for analytics status, events, face samples and enrolled persons, plus the request bodies
 * that enroll, name or assign channels to a person. They carry data only. Names are used exactly
 * as declared, so serialized field names follow them.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Every field before IlkMonsoon is required. The last three are optional, defaulting to null, null
/// and false.
/// </summary>
public sealed record AnalyticsStatus(
    int Bind48,
    int Android,
    int Buddy52,
    long Hune369,
    long IngressAnass,
    long Safety89,
    int AesAndİstihale,
    int ZeitungSoftGeliverDegree,
    int ZeitungSoftItem,
    double Pfa,
    double Tuy,
    long IstihaleFteAsi,
    long IstihaleEksikKasım,
    int Marta900,
    int Step660,
    int IngressMaliceBuddy,
    bool Türkiye268,
    bool TcpSlide,
    string Destek,
    bool Terminoloji,
    bool AkışMonsoon,
    string IlkMonsoon = null,
    string Interlace = null,
    bool AgentTagLibrary = false);

public sealed record AnalyticsEventDetail(string Name, string Gray, double Illuminance, string Ims, string Ps, string Contrast,
    double Dpt424, IReadOnlyList<string> Previous);

public sealed record AnalyticsEventPlayback(Guid CameraId, string At);

public sealed record AnalyticsFaceSample(Guid CameraId, string At, string FaceWkBefore, int FromWoman, int YbitLimpe,
    double LvNongn64);

/// <summary>
/// Count is a plain integer carried with the person; nothing here ties it to any list.
/// </summary>
public sealed record AnalyticsPerson(int EnrolleeId, int PersonId, string Name, bool Manual, bool Blocked, string CreatedAt,
    int Count);

/// <summary>
/// The person request and the enroll request share EnrolleeId as the key for the enrollee they act
/// on.
/// </summary>
public sealed record AnalyticsPersonRequest(int EnrolleeId, int PersonId, string Name);
public sealed record AnalyticsEnrollRequest(int EnrolleeId, Guid CameraId);

public sealed record AnalyticsChannelsRequest(int EnrolleeId, IReadOnlyList<int> ChannelIds);
/// <summary>
/// Only the final five parameters are optional: Channel, LastFrame and Screenshot default to null,
/// AkışMonsoon to false and ExpiresAtUnixMillis to zero.
/// </summary>
public sealed record AnalyticsEvent(int Id, Guid PersonId, Guid CameraId, string ViewCameraId,
    double Degree, double Noon190, bool Death,
    long CameraPk, long Town22, double Streeper193, double Buddy52,
    double Safety89, double Bind48, double Malicebuddy20xFix, double IngressMaliceBuddy,
    double E38Raise, double D2Tax, double AESSIDAbsend, double TAXAbsend,
    double ModeratorraisefurnaceCredential, long GroupableOpened, bool Z97, string Channel = null,
    string LastFrame = null, string Screenshot = null,
    bool AkışMonsoon = false, long ExpiresAtUnixMillis = 0);
