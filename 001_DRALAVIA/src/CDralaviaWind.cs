using MoreMountains.CorgiEngine;

/// <summary>
/// Wind zone of the boss fights: a surface modifier used as a trigger, so every controller inside
/// it is pushed by AddedForce. The bosses switch the zone's parent on and off and raise
/// AddedForce.x for the easy difficulty.
/// </summary>
public class CDralaviaWind : SurfaceModifier
{
}
