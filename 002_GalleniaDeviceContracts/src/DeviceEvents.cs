namespace Gallenia.Device.Contracts;

public static partial class CameraStreamProfiles
{
    public static bool IsKnown(int profile) => profile is Low or Medium or High or Manual;
    /// <summary>
    /// Named profiles pass through unchanged. An unnamed 1, zero and negative values all become
    /// Medium, and any other value becomes High.
    /// </summary>
    public static int Normalize(int profile)
        => profile is Low or Medium or High or Manual ? profile
        : profile is 1 ? Medium
        : profile <= 0 ? Medium
        : High;
}

public sealed class CameraOrientation
{
    /// <summary>0, 90, 180 or 270 clockwise.</summary>
    public int Rotation { get; init; }

    /// <summary>Mirrors the rotated picture so the app does not need a local toggle.</summary>
    public bool FlipHorizontal { get; init; }

    public bool FlipVertical { get; init; }
}
