/// <summary>
/// Fade state of a CCategorizedAudio. NONE must stay 0: a new audio is not fading. A fade out
/// stops the sound when it reaches silence, so every fade-out spelling shares the value of OUT.
/// </summary>
public enum FadeType
{
    NONE = 0,
    IN = 1,
    OUT = 2,
    Out = OUT,
    FadeOutStop = OUT
}
