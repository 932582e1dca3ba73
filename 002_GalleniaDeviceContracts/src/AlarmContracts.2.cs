namespace Gallenia.Device.Contracts;

/// <summary>Live alarm state and manual arming request.</summary>
public sealed record AlarmArmState(bool Armed, bool Available);
/// <summary>
/// The request carries only the wanted arming state; Available exists solely on AlarmArmState.
/// </summary>
public sealed record AlarmArmRequest(bool Armed);

/// <summary>Per-camera plan the alarm uses: motion detection, detected subjects and optional polygon regions.</summary>
public sealed record AlarmDetectionCamera(Guid CameraId, bool Motion, string[] Subjects, MotionMask[] Regions);
public sealed record AlarmDetectionPlan(AlarmDetectionCamera[] Cameras);
