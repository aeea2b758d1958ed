/*
 * Tests CAudioManager through its public calls, checking what they do to the CCategorizedAudio
 * objects it makes and to their AudioSources. Each test gets the manager from Audio() and plays,
 * loads, fades or stops sounds by name. It then moves time on with StandInEngine.Step and asserts
 * on playing state, volume, mute, or whether the object still exists. GiveClip and LoadWithPrio
 * prepare a sound before it plays, because a loaded sound is the same instance that Play later
 * returns. The timings fit steps of a sixtieth of a second: a 0.5 s fade is half done after 15
 * steps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Audio play, fades and stops, and the mix, through CAudioManager.</summary>
public class AudioTests : GameTest
{
    const string Jump = "sfx_ply_jump_00", Zipline = "sfx_ply_zipline_loop_00", Bird = "sfx_animal_bird_sing_0";
    const string Win = "lvl_win", Theme = "lvl_main_theme";

    /// <summary>The manager as CDralaviaGameInit adds it.</summary>
    static CAudioManager Audio()
    {
        return CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
    }

    /// <summary>A clip of that length on the loaded sound's AudioSource, as a real sound prefab holds one.</summary>
    static void GiveClip(CCategorizedAudio sound, float seconds)
    {
        var clip = new AudioClip();
        // The length is written by reflection into the private m_Length field;
        // PlayWithActionCallsBackOnceWhenTheSoundEnds relies on it to end a 0.1 s sound after
        // about six steps.
        typeof(AudioClip).GetField("m_Length", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(clip, seconds);
        sound.AudioSource.clip = clip;
    }

    /// <summary>The sound loaded, with its inspector priority (a higher number gives way first).</summary>
    static CCategorizedAudio LoadWithPrio(CAudioManager audio, string name, int prio)
    {
        CCategorizedAudio sound = audio.LoadAudio(name);
        // The priority is set after loading and before Play, so the instance that Play returns,
        // which is this loaded one, carries it.
        sound.m_Prio = prio;
        return sound;
    }

    // ---- Play ----

    [Theory]
    [InlineData(PlayType.OneShot, false)]
    [InlineData(PlayType.Sfx, false)]
    [InlineData(PlayType.LOOP, true)]
    public void PlayStartsTheNamedSoundPitchedAndOnlyALoopKeepsPlaying(PlayType type, bool loops)
    {
        CAudioManager audio = Audio();
        CCategorizedAudio jump = audio.Play(Jump, type, 0f, false, 1.5f);

        Assert.True(audio.IsPlaying(Jump));
        Assert.Equal(1.5f, jump.AudioSource.pitch);
        // Ten steps are enough to end a OneShot or Sfx jump, so only LOOP still reports playing.
        StandInEngine.Step(10);
        Assert.Equal(loops, audio.IsPlaying(Jump));
    }

    [Fact]
    public void ADelayedSoundStartsWhenTheDelayIsOverWithItsPlayType()
    {
        CAudioManager audio = Audio();
        audio.Play(Zipline, PlayType.LoopPlayType, 0.1f);

        // A 0.1 s delay is six steps: after five the sound has not started, after seven it has,
        // and thirty more steps check that it keeps the loop type.
        StandInEngine.Step(5);
        Assert.False(audio.IsPlaying(Zipline));
        StandInEngine.Step(2);
        Assert.True(audio.IsPlaying(Zipline));
        StandInEngine.Step(30);
        Assert.True(audio.IsPlaying(Zipline));
    }

    [Fact]
    public void AContainerNamePlaysOneOfItsVariantsAtRandom()
    {
        CAudioManager audio = Audio();
        var played = new HashSet<string>();
        // Twelve plays of the container name are expected to reach each of its three variants, and
        // each returned object is named after the variant chosen.
        for (int i = 0; i < 12; i++)
        {
            CCategorizedAudio coin = audio.Play("sfx_ui_pickup_coin");
            Assert.True(coin.IsPlaying());
            played.Add(coin.name);
        }

        Assert.Equal(new[] { "sfx_ui_pickup_coin_00", "sfx_ui_pickup_coin_01", "sfx_ui_pickup_coin_02" }, played.OrderBy(n => n));
        Assert.StartsWith("sfx_ui_pickup_coin_0", audio.PlayAndFadeIn("sfx_ui_pickup_coin").name);
        // IsPlaying matches the registered variant name, so the container name reports nothing
        // playing even though a variant has just started.
        Assert.False(audio.IsPlaying("sfx_ui_pickup_coin"));
    }

    [Fact]
    public void LoadAudioPreparesASilentSoundThatPlayThenUses()
    {
        CAudioManager audio = Audio();
        Assert.False(audio.IsPlaying(Win));
        // No sound object exists before LoadAudio, so the one it returns is created by that call.
        Assert.Empty(Object.FindObjectsOfType<CCategorizedAudio>());

        CCategorizedAudio win = audio.LoadAudio(Win);
        audio.Fade(Win, 0.5f, FadeType.Out);
        // A fade on a loaded sound that never played does not start it or leave it fading, and
        // playOnAwake is off, so it stays silent until Play.
        Assert.False(win.IsPlaying() || win.IsFading() || win.AudioSource.playOnAwake);
        // Play then returns that very instance instead of making a second one.
        Assert.Same(win, audio.Play(Win));
        Assert.True(audio.IsPlaying(Win));
    }

    [Fact]
    public void PlayWithActionCallsBackOnceWhenTheSoundEnds()
    {
        CAudioManager audio = Audio();
        GiveClip(audio.LoadAudio(Jump), 0.1f);
        var calls = new List<object[]>();
        audio.PlayWithAction(Jump, p => calls.Add(p), new object[] { "jumped" });

        // The 0.1 s clip lasts about six steps, so after four nothing has been called, and by
        // fourteen the callback has run exactly once with the array given to PlayWithAction.
        StandInEngine.Step(4);
        Assert.Empty(calls);
        StandInEngine.Step(10);
        Assert.Equal("jumped", Assert.Single(calls)[0]);
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void StoppingASoundCallsBackUnlessTheCallbackIsCancelled(bool cancel, int calls)
    {
        CAudioManager audio = Audio();
        GiveClip(audio.LoadAudio(Jump), 1f);
        int called = 0;
        audio.PlayWithAction(Jump, p => called++, null);
        // A one-second clip is still playing after these steps, so any callback comes from the
        // stop and not from the clip ending.
        StandInEngine.Step();

        if (cancel) audio.StopAndCancelCallback(Jump);
        else audio.Stop(Jump);
        StandInEngine.Step(3);
        Assert.False(audio.IsPlaying(Jump));
        Assert.Equal(calls, called);
    }

    [Fact]
    public void UnknownSoundsAreWarnedAboutAndGiveNull()
    {
        CAudioManager audio = Audio();
        Assert.Null(audio.Play("sfx_nothing"));
        Assert.Null(audio.PlayAndFadeIn("sfx_nothing"));
        Assert.Null(audio.LoadAudio("sfx_nothing"));
        Assert.Null(audio.PlayWithAction("sfx_nothing", p => { }, null));
        // Stop and Fade on an unknown name return nothing; the test only checks that each of them
        // logs its warning.
        audio.Stop("sfx_nothing");
        audio.Fade("sfx_nothing", 1f, FadeType.Out);

        // Each prefix belongs to one call, so every one of the six calls must have logged its own
        // line.
        foreach (string warning in new[] { "] No such sound-prefab: ", "PlayAndFadeIn(...) no such sound: ", "LoadAudio(...) no such sound: ",
                                           "PlayWithAction(): No such sound-prefab: ", "Did not find sound with name: ", "Fade(...) no such sound: " })
            Assert.Contains(warning + "sfx_nothing", Log);
    }

    // ---- Fades and stops ----

    [Theory]
    [InlineData(0.5f, 15, 0.5f)]
    [InlineData(0f, 1, 1f)]
    public void PlayAndFadeInRisesFromSilenceToFullVolume(float duration, int frames, float volume)
    {
        CCategorizedAudio zipline = Audio().PlayAndFadeIn(Zipline, PlayType.LoopPlayType, duration);

        // Half of a 0.5 s fade is 15 steps, which gives volume 0.5; a zero duration reaches 1 in a
        // single step.
        StandInEngine.Step(frames);
        Assert.Equal(volume, zipline.AudioSource.volume, 3);
        StandInEngine.Step(20);
        // After the fade the volume sits exactly at 1, and the loop keeps playing.
        Assert.Equal(1f, zipline.AudioSource.volume);
        Assert.False(zipline.IsFading());
        Assert.True(zipline.IsPlaying());
    }

    [Fact]
    public void AFadeOutLowersTheSoundAndStopsItAtSilence()
    {
        CAudioManager audio = Audio();
        CCategorizedAudio whistle = audio.Play("sfx_char_patty_whistle_00", PlayType.Loop);
        CCategorizedAudio zipline = audio.Play(Zipline, PlayType.Loop);
        // FadeOutStop and Out are run side by side to show that both reach silence and stop.
        audio.Fade(whistle.name, 0.5f, FadeType.FadeOutStop);
        audio.Fade(zipline.name, 0.5f, FadeType.Out);

        StandInEngine.Step(15);
        Assert.Equal(0.5f, whistle.AudioSource.volume, 3);
        Assert.Equal(0.5f, zipline.AudioSource.volume, 3);
        Assert.True(whistle.IsPlaying() && zipline.IsPlaying());
        // Fifteen plus sixteen steps pass the 30-step fade, and both sounds end stopped with
        // volume 0.
        StandInEngine.Step(16);
        Assert.False(whistle.IsPlaying() || zipline.IsPlaying());
        Assert.Equal(0f, whistle.AudioSource.volume + zipline.AudioSource.volume);
    }

    [Fact]
    public void StopVariantStopsEveryNameContainingItStopOneAndStopAllTheRest()
    {
        CAudioManager audio = Audio();
        foreach (string name in new[] { Bird + "0", Bird + "1", Win, Theme }) audio.Play(name, PlayType.Loop);

        // The argument is matched as part of a name, so it stops both bird sounds and leaves Win
        // and Theme playing.
        audio.StopVariant("bird_sing");
        Assert.False(audio.IsPlaying(Bird + "0") || audio.IsPlaying(Bird + "1"));
        audio.Stop(Win);
        Assert.False(audio.IsPlaying(Win));
        Assert.True(audio.IsPlaying(Theme));
        audio.StopAll();
        Assert.False(audio.IsPlaying(Theme));
    }

    [Fact]
    public void StopAndClearCategoryRemovesThatCategorysSoundsAndStopAndClearAllTheRest()
    {
        CAudioManager audio = Audio();
        CCategorizedAudio bird = audio.Play(Bird + "0", PlayType.Loop);
        CCategorizedAudio win = audio.Play(Win, PlayType.Loop);

        audio.StopAndClearCategory(AudioCategory.SFX);
        // The step lets the destroyed object go; the Unity object then converts to false.
        StandInEngine.Step();
        Assert.False(bird);
        Assert.True(win.IsPlaying());
        audio.StopAndClearAll();
        StandInEngine.Step();
        Assert.False(win);
        // After StopAndClearAll, a new Play of the same name loads the sound again.
        Assert.True(audio.Play(Win, PlayType.Loop).IsPlaying());
    }

    [Fact]
    public void AFinishedSoundLeftToCleanUpIsDestroyedAndReplaysAtFullVolume()
    {
        CAudioManager audio = Audio();
        CCategorizedAudio alarm = audio.Play("sfx_season_alarm_00", PlayType.LOOP);
        audio.FadeOutAndDestroyGameObject(alarm.name, 0.1f);

        // The 0.1 s fade is six steps: the object is still there after five and gone after eight.
        StandInEngine.Step(5);
        Assert.True(alarm);
        StandInEngine.Step(3);
        Assert.False(alarm);
        CCategorizedAudio again = audio.Play("sfx_season_alarm_00", PlayType.LOOP);
        Assert.True(again.IsPlaying());
        // The replay is a fresh object at full volume, not the faded one.
        Assert.Equal(1f, again.AudioSource.volume);
    }

    [Fact]
    public void OverThePolyphonyLimitOnlyALessImportantPlayingSoundMakesWay()
    {
        CAudioManager audio = Audio();
        CAudioManagerSettings settings = Resources.Load<CAudioManagerSettings>("Sounds/AudioPrefab");
        settings.UsePolyphonyLimit = true;
        settings.PolyphonyLimit = 1;
        LoadWithPrio(audio, Bird + "0", 9);
        audio.Play(Bird + "0"); // played and over, but still registered
        StandInEngine.Step();
        LoadWithPrio(audio, Bird + "1", 5);
        LoadWithPrio(audio, Bird + "2", 1);
        audio.Play(Bird + "1", PlayType.Loop);
        audio.Play(Bird + "2", PlayType.Loop);

        // With a limit of one, playing zipline must push out a playing sound: bird1 at 5 gives
        // way, bird2 at 1 stays, and the finished bird0 at 9 is not taken, though it has the
        // highest number.
        Assert.True(audio.Play(Zipline, PlayType.Loop).IsPlaying());
        Assert.False(audio.IsPlaying(Bird + "1"));
        Assert.True(audio.IsPlaying(Bird + "2"));
        LoadWithPrio(audio, Win, 7);
        // Win at 7 stays silent, because making room needs a playing sound with a higher number
        // than its own.
        Assert.False(audio.Play(Win, PlayType.Loop).IsPlaying());
    }

    // ---- The mix ----

    [Fact]
    public void CategoryVolumeAndMuteReachEveryLiveSoundOfThatCategoryAndLaterOnes()
    {
        CAudioManager audio = Audio();
        CCategorizedAudio win = audio.Play(Win, PlayType.Loop);
        CCategorizedAudio bird = audio.Play(Bird + "0", PlayType.Loop);

        // Each setting is also checked on a sound of the other category, so neither the music
        // volume nor the Fx mute spreads across categories.
        audio.SetCategoryVolume(AudioCategory.Music, 0.5f);
        audio.SetCategoryMute(AudioCategory.Fx, true);
        Assert.Equal(0.5f, win.AudioSource.volume);
        Assert.Equal(1f, bird.AudioSource.volume);
        Assert.True(bird.AudioSource.mute);
        Assert.False(win.AudioSource.mute);
        // Sounds started or loaded after the change also take the category settings.
        Assert.Equal(0.5f, audio.Play(Theme).AudioSource.volume);
        Assert.True(audio.LoadAudio(Bird + "1").AudioSource.mute);
    }

    [Theory]
    [InlineData(1.5f, 1f)]
    [InlineData(0.005f, 0f)]
    public void ACategoryVolumeIsKeptBetweenZeroAndOne(float set, float kept)
    {
        CAudioManager audio = Audio();
        CCategorizedAudio win = audio.Play(Win, PlayType.Loop);

        // 1.5 is cut to 1, and 0.005 comes out as exactly 0, not just clamped.
        audio.SetCategoryVolume(AudioCategory.MUSIC, set);
        Assert.Equal(kept, win.AudioSource.volume);
    }

    [Fact]
    public void DuckedSoundsLowerTheMusicUntilTheLastOfThemEnds()
    {
        CAudioManager audio = Audio();
        CCategorizedAudio win = audio.Play(Win, PlayType.Loop);
        // The third argument marks zipline, and bird0 below, as sounds that lower the music.
        CCategorizedAudio zipline = audio.Play(Zipline, PlayType.Loop, true);
        audio.Play(Bird + "0", PlayType.Loop, true);

        StandInEngine.Step(13);
        // The music settles at 0.4 while the ducking sound itself stays at full volume.
        Assert.Equal(0.4f, win.AudioSource.volume, 3);
        Assert.Equal(1f, zipline.AudioSource.volume);
        audio.Stop(Zipline);
        StandInEngine.Step(16);
        // One ducking sound is still playing, so the music stays down.
        Assert.Equal(0.4f, win.AudioSource.volume, 3);
        audio.Stop(Bird + "0");
        StandInEngine.Step(16);
        // Only after the last one stops does the music rise: about 0.7 after 16 steps and 1 after
        // 20 more.
        Assert.Equal(0.7f, win.AudioSource.volume, 2);
        StandInEngine.Step(20);
        Assert.Equal(1f, win.AudioSource.volume);
    }

    [Fact]
    public void TheSerializedMixIsPutBackOntoTheLiveSounds()
    {
        CAudioManager audio = Audio();
        CCategorizedAudio win = audio.Play(Win, PlayType.Loop);
        CCategorizedAudio bird = audio.Play(Bird + "0", PlayType.Loop);
        audio.SetCategoryVolume(AudioCategory.MUSIC, 0.3f);
        audio.SetCategoryMute(AudioCategory.SFX, true);
        var stream = new MemoryStream();
        // The mix is saved and then undone, so DeSerialize must restore the values and also apply
        // them to sounds that already exist.
        audio.Serialize(stream);
        audio.SetCategoryVolume(AudioCategory.MUSIC, 1f);
        audio.SetCategoryMute(AudioCategory.SFX, false);

        stream.Position = 0;
        audio.DeSerialize(stream);
        Assert.Equal(0.3f, win.AudioSource.volume);
        Assert.True(bird.AudioSource.mute);
        // Only the saved changes come back: bird's volume and win's mute stay at their defaults.
        Assert.Equal(1f, bird.AudioSource.volume);
        Assert.False(win.AudioSource.mute);
    }

    [Fact]
    public void TheGlobalListenerIsSwitchedOffAndOnAgain()
    {
        // The listener is created before the manager is added.
        AudioListener listener = new GameObject("AudioListenerGameObject").AddComponent<AudioListener>();
        CAudioManager audio = Audio();

        audio.DeactivateGlobalAudioListener();
        Assert.False(listener.enabled);
        audio.ActivateGlobalAudioListener();
        Assert.True(listener.enabled);
    }
}
