/// <summary>
/// Category of a CCategorizedAudio, with its own volume and mute in CAudioManager. The first
/// value is the ducked category. Names spelt two ways share one value.
/// </summary>
public enum AudioCategory
{
    MUSIC = 0,
    Music = MUSIC,
    SFX = 1,
    Fx = SFX
}
