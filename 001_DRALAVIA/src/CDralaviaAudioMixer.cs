/*
 * Holds the game's mixer snapshots and maps level keys to the music and ambience loops that
 * CAudioManager plays and stops. PlayLvlSound stops the world map theme and a whistle, mutes all
 * categories, moves to the "ingame" snapshot, starts the loops for the key and records the key in
 * m_CurrentPlaySound. The parameterless StopLvlSound reads that key back, so the two are meant to
 * be called in pairs. Snapshots are found by asset name in m_audioSnapshots, either at once or
 * spread over frames by a coroutine. BackToSeasonSound and BackToInGameSound pick a snapshot from
 * the season state and do nothing during a boss fight. Other code reaches the component through
 * the static Instance, which the first Start sets.
 */
using DRALAVIA;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class CDralaviaAudioMixer : MonoBehaviour
{
    /// <summary>
    /// Stays null until the first instance's Start runs, so code that reads it in Awake, or in a
    /// Start that runs earlier, sees null.
    /// </summary>
    public static CDralaviaAudioMixer Instance = null;

    /// <summary>
    /// Searched by index or by asset name. In a name lookup the first element whose name matches
    /// wins, so a duplicate name hides the later entries.
    /// </summary>
    public AudioMixerSnapshot[] m_audioSnapshots;
    /// <summary>
    /// PlayLvlSound and StopLvlSound both reset this to false, and nothing in this class sets it to
    /// true.
    /// </summary>
    public bool m_isPattyLounch;
    /// <summary>
    /// Key of the last level started by PlayLvlSound, such as "1-1". The parameterless StopLvlSound
    /// passes it back so the matching loops are stopped. A key that falls to the default case
    /// leaves it unchanged, and "PattyLounch" does not set it.
    /// </summary>
    public string m_CurrentPlaySound;
    

    /// <summary>
    /// The first Start keeps the instance. A later one destroys only this component, not its
    /// GameObject, and leaves Instance as it is.
    /// </summary>
    private void Start()
    {
        if(Instance != null)
        {
            //Singleton instance exists! Destroy us...
            DestroyImmediate(this);
            return;
        }
        //Mark instance as us...
        Instance = this;
    }

    /// <summary>
    /// Returns the snapshot at _id, or null when the array is missing or _id is not below its
    /// length. With three snapshots, _id 2 returns the last one and _id 3 returns null.
    /// </summary>
    public AudioMixerSnapshot GetSnapshotByID(int _id)
    {
        if(m_audioSnapshots != null && m_audioSnapshots.Length > _id)
        {
            return m_audioSnapshots[_id];
        }

        return null;
    }

    /// <summary>
    /// Compares _Name with each snapshot's asset name in order and returns the first match. Returns
    /// null for a missing or empty array or when nothing matches.
    /// </summary>
    public AudioMixerSnapshot GetSnapshotByName(string _Name)
    {
        if (m_audioSnapshots != null && 0 < m_audioSnapshots.Length)
        {
            for (int i = 0; i < m_audioSnapshots.Length; i++)
            {
                if(_Name == m_audioSnapshots[i].name)
                {
                    return m_audioSnapshots[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The coroutine is owned by this component, even though the iterator comes from Instance, so
    /// it stops if this object is disabled or destroyed. Nothing happens while Instance is null.
    /// </summary>
    public void SwitchSnapshot(string _snapName, float _transitionTime = 0f)
    {
        if (Instance)
        {
            StartCoroutine(Instance.SwitchSnapshotByName(_snapName, _transitionTime));
        }
    }

    /// <summary>
    /// Tests one element per frame, and each non-matching entry yields once before the next is
    /// tested. With the target at index 2, two frames pass before TransitionTo is called. A name
    /// with no match ends after one frame per element and changes nothing.
    /// </summary>
    System.Collections.IEnumerator SwitchSnapshotByName(string _snapName, float _transitionTime)
    {
        if (m_audioSnapshots != null && 0 < m_audioSnapshots.Length)
        {
            int i = 0;
            AudioMixerSnapshot snapShot = null;
            while (i < m_audioSnapshots.Length)
            {
                if (_snapName == m_audioSnapshots[i].name)
                {
                    snapShot = m_audioSnapshots[i];
                    break;
                }
                i++;
                yield return null;
            }

            if (snapShot != null)
            {
                snapShot.TransitionTo(_transitionTime);
            }
        }

        // Every path yields one final frame, including the case of no snapshots at all.
        yield return null;
    }

    //****** AUDIO LVL SOUND ********

    public void PlayLvlSound()
    {
        // The music is keyed off the game manager's current world map point, so that point must be
        // set before this call.
        PlayLvlSound(CDralaviaGameManager.GetInstance().m_currentWorldMapPoint);
    }

    /// <summary>
    /// Switches level audio to _sceneName. It first stops the world map theme and the whistle if
    /// they are playing, then snaps to the "ingame" snapshot with no fade, then starts the loops
    /// for the key.
    /// </summary>
    public void PlayLvlSound(string _sceneName)
    {
        //Level Music

        if (CAudioManager.Instance.IsPlaying("lvl_WorldMap_theme"))
        {
            CAudioManager.Instance.Stop("lvl_WorldMap_theme");
        }
        if (CAudioManager.Instance.IsPlaying("sfx_char_patty_whistle_00"))
        {
            CAudioManager.Instance.Stop("sfx_char_patty_whistle_00");
        }

        // The categories stay muted while the new loops start, and the unmute at the end runs for
        // every key, including unknown ones.
        CAudioManager.Instance.SetMuteAllCategories(true);

        CDralaviaAudioMixer.Instance.m_isPattyLounch = false;
        // The flag and the snapshot lookup go through Instance, while m_CurrentPlaySound below is
        // set on this component.
        AudioMixerSnapshot snapShot = CDralaviaAudioMixer.Instance.GetSnapshotByName("ingame");
        if (snapShot)
        {
            snapShot.TransitionTo(0.0f);
        }

        switch (_sceneName)
        {
            case "Title":
                CAudioManager.Instance.PlayAndFadeIn("lvl_main_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "Title";

                break;
            case "Story_Intro":
                CAudioManager.Instance.PlayAndFadeIn("lvl_Intro_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "Story_Intro";

                break;
            case "Story_Outro":
                CAudioManager.Instance.PlayAndFadeIn("lvl_Outro_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "Story_Outro";

                break;
            case "HUB_Area":
                // HUB_Area picks its theme from story progress: values 10 and 11 play
                // lvl_witch_appear and any other value plays lvl_HA_theme. StopLvlSound stops both
                // loops for this key.
                int i = CDralaviaGameDataManager.Instance.StoryProgress;
                if(i == 10 || i == 11)
                {
                    CAudioManager.Instance.PlayAndFadeIn("lvl_witch_appear", PlayType.Looped, 0.0f);
                }
                else
                {
                    CAudioManager.Instance.PlayAndFadeIn("lvl_HA_theme", PlayType.Looped, 0.0f);
                }
                m_CurrentPlaySound = "HUB_Area";

                break;
            case "0-2":
                CAudioManager.Instance.PlayAndFadeIn("lvl_tree_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "0-2";

                break;
            // Keys 0-3, 1-3, 2-3, 3-3 and 4-3 only record the key here. StopLvlSound stops a boss
            // theme and the boss ambience for them.
            case "0-3":
                m_CurrentPlaySound = "0-3";

                break;
            case "1-1":
                CAudioManager.Instance.PlayAndFadeIn("lvl_RR_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_RR_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "1-1";

                break;
            case "1-2":
                CAudioManager.Instance.PlayAndFadeIn("lvl_GG_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_GG_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "1-2";

                break;
            case "1-3":
                m_CurrentPlaySound = "1-3";

                break;
            // All four x-4 keys start lvl_Bonus_theme, so stopping any one of them stops that
            // single loop.
            case "1-4":
                CAudioManager.Instance.PlayAndFadeIn("lvl_Bonus_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "1-4";

                break;

            case "2-1":
                CAudioManager.Instance.PlayAndFadeIn("lvl_FuF_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_FuF_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "2-1";

                break;
            case "2-2":
                CAudioManager.Instance.PlayAndFadeIn("lvl_TT_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_TT_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "2-2";

                break;
            case "2-3":
                m_CurrentPlaySound = "2-3";

                break;
            case "2-4":
                CAudioManager.Instance.PlayAndFadeIn("lvl_Bonus_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "2-4";

                break;

            case "3-1":
                CAudioManager.Instance.PlayAndFadeIn("lvl_WW_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_WW_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "3-1";

                break;
            case "3-2":
                CAudioManager.Instance.PlayAndFadeIn("lvl_FF_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_FF_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "3-2";

                break;
            case "3-3":
                m_CurrentPlaySound = "3-3";

                break;
            case "3-4":
                CAudioManager.Instance.PlayAndFadeIn("lvl_Bonus_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "3-4";

                break;

            case "4-1":
                CAudioManager.Instance.PlayAndFadeIn("lvl_CC_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_CC_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "4-1";

                break;
            case "4-2":
                CAudioManager.Instance.PlayAndFadeIn("lvl_LL_theme", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_LL_ambience", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "4-2";

                break;
            case "4-3":
                m_CurrentPlaySound = "4-3";

                break;
            case "4-4":
                CAudioManager.Instance.PlayAndFadeIn("lvl_Bonus_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "4-4";

                break;

            case "Map":
                CAudioManager.Instance.PlayAndFadeIn("lvl_WorldMap_theme", PlayType.Looped, 0.0f);
                m_CurrentPlaySound = "Map";

                break;
            // PattyLounch does not set m_CurrentPlaySound: the world map theme it plays is stopped
            // by every StopLvlSound.
            case "PattyLounch":
                CAudioManager.Instance.PlayAndFadeIn("lvl_WorldMap_theme", PlayType.Looped, 0.0f);

                break;
            // The whistle is played once, and StopLvlSound for "Wedding" stops only BonusMarryMe.
            case "Wedding":
                CAudioManager.Instance.PlayAndFadeIn("BonusMarryMe", PlayType.Looped, 0.0f);
                CAudioManager.Instance.PlayAndFadeIn("sfx_char_patty_whistle_01", PlayType.Once, 0.0f);
                m_CurrentPlaySound = "Wedding";

                break;
            // An unknown key starts nothing and keeps the previous m_CurrentPlaySound.
            default:
                break;
        }

        CAudioManager.Instance.SetMuteAllCategories(false);
    }

    public void StopLvlSound()
    {
        StopLvlSound(m_CurrentPlaySound);
    }

    /// <summary>
    /// Stops the loops that PlayLvlSound starts for _sceneName. The world map theme is stopped for
    /// every key, before the switch runs. When CAudioManager has no instance, the method returns
    /// right after clearing the flag, so nothing below runs without an audio manager.
    /// </summary>
    public void StopLvlSound(string _sceneName)
    {
        CDralaviaAudioMixer.Instance.m_isPattyLounch = false;

        if (CAudioManager.Instance != null)
        {
            if (CAudioManager.Instance.IsPlaying("lvl_WorldMap_theme"))
            {
                CAudioManager.Instance.Stop("lvl_WorldMap_theme");
            }
        }
        else
        {
            return;
        }

        switch (_sceneName)
        {
            case "Title":
                CAudioManager.Instance.Stop("lvl_main_theme");

                break;
            case "Story_Intro":
                CAudioManager.Instance.Stop("lvl_Intro_theme");

                break;
            case "Story_Outro":
                CAudioManager.Instance.Stop("lvl_Outro_theme");

                break;
            case "HUB_Area":
                CAudioManager.Instance.Stop("lvl_HA_theme");
                CAudioManager.Instance.Stop("lvl_witch_appear");

                break;
            case "0-2":
                CAudioManager.Instance.Stop("lvl_tree_theme");
                CAudioManager.Instance.Stop("lvl_witch_appear");

                break;
            case "0-3":
                // 0-3 stops lvl_Boss_Final_theme, while the other x-3 keys stop lvl_Boss_theme.
                // Every x-3 key also stops lvl_Boss_ambience.
                CAudioManager.Instance.Stop("lvl_Boss_Final_theme");
                CAudioManager.Instance.Stop("lvl_Boss_ambience");

                break;
            case "1-1":
                CAudioManager.Instance.Stop("lvl_RR_theme");
                CAudioManager.Instance.Stop("lvl_RR_ambience");

                break;
            case "1-2":
                CAudioManager.Instance.Stop("lvl_GG_theme");
                CAudioManager.Instance.Stop("lvl_GG_ambience");

                break;
            case "1-3":
                CAudioManager.Instance.Stop("lvl_Boss_theme");
                CAudioManager.Instance.Stop("lvl_Boss_ambience");

                break;
            case "1-4":
                CAudioManager.Instance.Stop("lvl_Bonus_theme");

                break;
            case "2-1":
                CAudioManager.Instance.Stop("lvl_FuF_theme");
                CAudioManager.Instance.Stop("lvl_FuF_ambience");

                break;
            case "2-2":
                CAudioManager.Instance.Stop("lvl_TT_theme");
                CAudioManager.Instance.Stop("lvl_TT_ambience");

                break;
            case "2-3":
                CAudioManager.Instance.Stop("lvl_Boss_theme");
                CAudioManager.Instance.Stop("lvl_Boss_ambience");

                break;
            case "2-4":
                CAudioManager.Instance.Stop("lvl_Bonus_theme");

                break;
            case "3-1":
                CAudioManager.Instance.Stop("lvl_WW_theme");
                CAudioManager.Instance.Stop("lvl_WW_ambience");

                break;
            case "3-2":
                CAudioManager.Instance.Stop("lvl_FF_theme");
                CAudioManager.Instance.Stop("lvl_FF_ambience");

                break;
            case "3-3":
                CAudioManager.Instance.Stop("lvl_Boss_theme");
                CAudioManager.Instance.Stop("lvl_Boss_ambience");

                break;
            case "3-4":
                CAudioManager.Instance.Stop("lvl_Bonus_theme");

                break;
            case "4-1":
                CAudioManager.Instance.Stop("lvl_CC_theme");
                CAudioManager.Instance.Stop("lvl_CC_ambience");

                break;
            case "4-2":
                CAudioManager.Instance.Stop("lvl_LL_theme");
                CAudioManager.Instance.Stop("lvl_LL_ambience");

                break;
            case "4-3":
                CAudioManager.Instance.Stop("lvl_Boss_theme");
                CAudioManager.Instance.Stop("lvl_Boss_ambience");

                break;
            case "4-4":
                CAudioManager.Instance.Stop("lvl_Bonus_theme");

                break;

            case "Map":
                CAudioManager.Instance.Stop("lvl_WorldMap_theme");

                break;
            case "Wedding":
                CAudioManager.Instance.Stop("BonusMarryMe");

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Moves the mixer over _transitionTime seconds to "season_active" when the season manager
    /// reports SeasonB as current, and to "ingame" otherwise. It does nothing during a boss fight
    /// or when no season manager exists, and it skips a snapshot name that is not found.
    /// </summary>
    public void BackToSeasonSound(float _transitionTime)
    {
        if (CDralaviaGameManager.GetInstance().Player.BehaviorState.InBossFight)
            return;

        if (CDralaviaSeasonManager.Instance)
        {
            if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
            {
                AudioMixerSnapshot snapShot = CDralaviaAudioMixer.Instance.GetSnapshotByName("season_active");
                if (snapShot)
                {
                    snapShot.TransitionTo(_transitionTime);
                }
            }
            else
            {
                AudioMixerSnapshot snapShot = CDralaviaAudioMixer.Instance.GetSnapshotByName("ingame");
                if (snapShot)
                {
                    snapShot.TransitionTo(_transitionTime);
                }
            }
        }
    }

    /// <summary>
    /// Like BackToSeasonSound but always returns to "ingame". It still needs a CDralaviaSeasonManager to
    /// exist before it changes anything.
    /// </summary>
    public void BackToInGameSound(float _transitionTime)
    {
        // During a boss fight the active snapshot is left as it is.
        if (CDralaviaGameManager.GetInstance().Player.BehaviorState.InBossFight)
            return;

        if (CDralaviaSeasonManager.Instance)
        {
            AudioMixerSnapshot snapShot = CDralaviaAudioMixer.Instance.GetSnapshotByName("ingame");
            if (snapShot)
            {
                snapShot.TransitionTo(_transitionTime);
            }
        }
    }
}
