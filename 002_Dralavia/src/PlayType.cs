/// <summary>
/// How CCategorizedAudio plays a sound. Only Once (the default value) restarts a sound that is
/// already playing, only Loop loops, and KeepCurrent leaves the previous play type in place.
/// The callers spell the same play type differently, so those names share one value; the
/// remaining names play once without restarting a running sound.
/// </summary>
public enum PlayType
{
    Once = 0,
    OneShot = Once,
    NORMAL = Once,
    Play = Once,
    Loop = 1,
    Looped = Loop,
    LOOP = Loop,
    LoopPlayType = Loop,
    KeepCurrent = 2,
    SFX = 3,
    Sfx = SFX,
    sfx = SFX,
    FX = SFX,
    Sound = SFX,
    worldsfx = SFX,
    SFX_FADE = 4,
    Music = 5,
    music = Music,
    BGM = Music,
    bgm = Music,
    Voice = 6,
    Flow = 7,
    PreInGame = 8,
    Unique = 9,
    NO_STOP = 10,
    sameObject = 11,
    eAll = 12
}
