/// <summary>
/// Modes naming how the camera moves, from None to AlignWithTrack.
/// </summary>
public enum CamMode
{
    None,
    Basic,
    GoTo,
    FollowTarget,
    RotateAround,
    AlignWithTrack
}
