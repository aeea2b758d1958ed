/*
 * Drives the loading step that opens the next screen. Start stops a fixed list of named clips,
 * loads the full clip list only when the game manager's m_soundLoaded flag is still false, and
 * unpauses the game. Update then waits until audio is loaded and the game manager's m_SlotsLoaded
 * flag is set, or m_maxWaitTime seconds pass. It then starts LoadScene, and m_startLoadLvl keeps
 * that to a single start. LoadScene removes the LoadingScreen logic, sets up the HUD and adds the
 * next screen's logic, chosen from m_goToMap, m_goToTitle and m_currentWorldMapPoint. IsMenu lets
 * title music keep playing while that point is a menu.
 */
using UnityEngine;
using System.Collections;
using DRALAVIA;
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using MoreMountains.InventoryEngine;

public class CDralaviaLevelLogic : MonoBehaviour
{
    /// <summary>
    /// Copied from the game manager's m_soundLoaded in Start and set true by LoadSfx; Update uses
    /// it, together with the slots flag, to decide when to load.
    /// </summary>
    bool m_audioLoaded;
    /// <summary>
    /// Guard that lets LoadScene start at most once per instance; while it is true, Update neither
    /// starts loading nor counts waiting time.
    /// </summary>
    bool m_startLoadLvl;
    /// <summary>
    /// Seconds spent waiting, summed from Time.deltaTime only while loading has not begun.
    /// </summary>
    float m_waiting;
    /// <summary>
    /// Timeout in seconds after which Update starts loading even if audio or slots are not ready.
    /// </summary>
    float m_maxWaitTime = 7f;

    static System.Collections.Generic.Dictionary< string, int> hl;

    /// <summary>
    /// Runs before Start. Autosave is turned off only when a GUI manager instance exists; without
    /// one, this step is skipped.
    /// </summary>
    void Awake() {
        if (CDralaviaGUIManager.GetInstance()) {
            CDralaviaGUIManager.GetInstance().DisableAutoSave();
        }
    }

    void Start()
    {
        // Reset per instance so each loading screen counts its own timeout from zero.
        m_waiting = 0;
        m_startLoadLvl = false;

        // When an earlier loading screen already loaded audio, this reads true and LoadSfx is
        // skipped; on the first pass it stays false until LoadSfx runs.
        m_audioLoaded = CDralaviaGameManager.GetInstance().m_soundLoaded;
        // StartCoroutine runs a body up to its first yield before returning, and StopSfx and
        // LoadSfx yield only at their end. So every stop happens before any load, and
        // m_audioLoaded is already true by the time Start reaches UnPause.
        StartCoroutine(StopSfx());

        if (!m_audioLoaded)
        {
            StartCoroutine(LoadSfx());
        }
        // Clears any pause carried over from the previous screen; Update repeats this every frame.
        CDralaviaGameManager.GetInstance().UnPause();

        // For menu points the mixer's level sound is left running, matching the lvl_main_theme
        // exception in StopSfx.
        if ( !IsMenu()) {
        	// Stop all musics and jingles at end of Title
        	CDralaviaAudioMixer.Instance.StopLvlSound();
        }
    }

    /// <summary>
    /// Polls once per frame until LoadScene starts; after that both branches are skipped and only
    /// the unpause runs.
    /// </summary>
    void Update()
    {
        // Reapplied each frame, so a pause set by other code while this screen is up is cleared on
        // the next frame.
        if (CDralaviaGameManager.GetInstance().Paused)
            CDralaviaGameManager.GetInstance().UnPause();

        // Start loading only once audio and save slots are ready and loading has not already
        // begun; the timeout path also starts it, so the next screen still opens if slots never
        // load.
        if ( !m_startLoadLvl && ( (m_audioLoaded && CDralaviaGameManager.GetInstance().m_SlotsLoaded ) || m_waiting > m_maxWaitTime))
        {
            // Both paths check m_startLoadLvl, so LoadScene is started only once.
            StartCoroutine( LoadScene() );
        }
        else if (!m_startLoadLvl)
        {
            // Example at 60 fps: each frame adds about 0.0167, so m_waiting passes 7 after about
            // 420 frames. That frame logs the error once, and on the next frame the first branch
            // starts LoadScene.
            m_waiting += Time.deltaTime;
            if (m_waiting > m_maxWaitTime)
                CDralaviaDebug.LogError(string.Format("LOADING takes too long, START LEVEL"));
        }
    }

    /// <summary>
    /// Requests every clip in this list from CAudioManager by name, lvl_ music and jingle tracks
    /// included; StopSfx stops clips by these same names on a later loading screen.
    /// </summary>
    IEnumerator LoadSfx()
    {
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_text_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_text_switch_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_cursor_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_buy_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_noCash_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_buy_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_shop_back_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_switch_potion_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_switch_shot_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_score_countup_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_score_count_finish_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_coin_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_coin_01");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_coin_02");
		CAudioManager.Instance.LoadAudio ("sfx_ui_coin_fall_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_coin_fall_01");
		CAudioManager.Instance.LoadAudio ("sfx_ui_coin_fall_02");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_mana_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_heart_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_treasure_open_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_checkpoint_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_coin_big_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_checkpoint_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_seed_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_pickup_grindstone_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_story_panel_back_00");
		CAudioManager.Instance.LoadAudio ("sfx_ui_story_panel_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_jump_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_jump_double_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_climb_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_melee_upward_slash_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_melee_stomp_hit_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_shoot_spread_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_shoot_fire_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_shoot_boomerang_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_shoot_standard_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_zipline_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_zipline_loop_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_damage_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_death_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_death_knees_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_death_ground_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_drown_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_shoot_no_mana_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_shoot_boomerang_loop_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_melee_jump_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_melee_spin_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_melee_duck_00");
		CAudioManager.Instance.LoadAudio ("sfx_ply_melee_stomp_00");
		CAudioManager.Instance.LoadAudio ("sfx_arrow_hit_objects_00");
		CAudioManager.Instance.LoadAudio ("sfx_arrow_standard_hit_enemy_00");
		CAudioManager.Instance.LoadAudio ("sfx_arrow_spread_hit_enemy_00");
		CAudioManager.Instance.LoadAudio ("sfx_arrow_fire_hit_enemy_00");
		CAudioManager.Instance.LoadAudio ("sfx_arrow_boomerang_hit_enemy_00");
		CAudioManager.Instance.LoadAudio ("sfx_animal_wasp_fly_00");
		CAudioManager.Instance.LoadAudio ("sfx_animal_bird_sing_00");
		CAudioManager.Instance.LoadAudio ("sfx_animal_bird_sing_01");
		CAudioManager.Instance.LoadAudio ("sfx_animal_bird_sing_02");
		CAudioManager.Instance.LoadAudio ("lvl_win");
		CAudioManager.Instance.LoadAudio ("lvl_seasonTreeJingle");
		CAudioManager.Instance.LoadAudio ("lvl_witch_appear");
		CAudioManager.Instance.LoadAudio ("lvl_Boss_theme");
		CAudioManager.Instance.LoadAudio ("lvl_Boss_ambience");
		CAudioManager.Instance.LoadAudio ("sfx_obj_fruit_shake_00");
		CAudioManager.Instance.LoadAudio ("sfx_obj_fruit_fall_00");
		CAudioManager.Instance.LoadAudio ("sfx_obj_windmill_blades_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_comet_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_fire_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_ice_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_nightmare_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_spirit_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_tendril_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_thunder_00");
		CAudioManager.Instance.LoadAudio ("sfx_potion_water_00");
		CAudioManager.Instance.LoadAudio ("sfx_season_switch_00");
		CAudioManager.Instance.LoadAudio ("sfx_season_switch_back_00");
		CAudioManager.Instance.LoadAudio ("sfx_season_alarm_00");
		CAudioManager.Instance.LoadAudio ("sfx_bark_loop_00");
		CAudioManager.Instance.LoadAudio ("sfx_bark_pickup_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_hit_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_chest_ghost_appear_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_boar_charge_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_cairn_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_flour_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_flower_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_mushroom_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_shells_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_urn_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_floor_rock_00");
		CAudioManager.Instance.LoadAudio ("sfx_dst_glass_00");
		CAudioManager.Instance.LoadAudio ("sfx_char_patty_wings_00");
		CAudioManager.Instance.LoadAudio ("sfx_char_patty_launch_00");
		CAudioManager.Instance.LoadAudio ("sfx_char_patty_whistle_00");
		CAudioManager.Instance.LoadAudio ("sfx_boss_hyena_icicle_snap_00");
		CAudioManager.Instance.LoadAudio ("sfx_boss_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_boss_witch_thunder_00");
		CAudioManager.Instance.LoadAudio ("sfx_boss_witch_rumble_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_crow_blue_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_crow_bone_crash_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_hit_invul_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_spawn_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_shaman_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_ghost_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_crow_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_spider_jump_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_vineman_attack_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_spawn_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_worm_fire_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_worm_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_crow_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_deerHunter_shoot_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_deerHunter_die_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_eel_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_ghost_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_vineman_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_chest_ghost_shoot_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_ant_attack_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_isopod_roll_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_horn_play_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_lizard_scream_00");
		// The main title theme is loaded here as well, so it is available once the menus ask the
		// mixer for it.
		CAudioManager.Instance.LoadAudio ("lvl_main_theme");
		CAudioManager.Instance.LoadAudio ("sfx_eny_lizard_shield_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_lizard_sword_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_miller_throw_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_miller_start_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_miller_grab_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_frog_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_shaman_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_treestump_appear_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_treestump_shoot_00");
		CAudioManager.Instance.LoadAudio ("sfx_eny_vineman_attack_00");
        // Set only after the last LoadAudio call above has returned, so Update's readiness check
        // cannot pass earlier.
        m_audioLoaded = true;

        // Recorded on the game manager so the Start of a later loading screen reads true and skips
        // this whole list.
        CDralaviaGameManager.GetInstance().m_soundLoaded = true;
        // The only yield comes after all the work, so the whole body completes inside the
        // StartCoroutine call in Start.
        yield return null;
    }

    /// <summary>
    /// Stops clips by the same names LoadSfx uses, so effects and music still playing from the
    /// previous screen do not carry into the next one; lvl_main_theme is handled separately below.
    /// </summary>
    IEnumerator StopSfx()
    {
		CAudioManager.Instance.Stop("sfx_ui_shop_text_00");
		CAudioManager.Instance.Stop("sfx_ui_shop_text_switch_00");
		CAudioManager.Instance.Stop("sfx_ui_shop_cursor_00");
		CAudioManager.Instance.Stop("sfx_ui_shop_buy_00");
		CAudioManager.Instance.Stop("sfx_ui_shop_noCash_00");
		CAudioManager.Instance.Stop("sfx_ui_shop_buy_00");
		CAudioManager.Instance.Stop("sfx_ui_shop_back_00");
		CAudioManager.Instance.Stop("sfx_ui_switch_potion_00");
		CAudioManager.Instance.Stop("sfx_ui_switch_shot_00");
		CAudioManager.Instance.Stop("sfx_ui_score_countup_00");
		CAudioManager.Instance.Stop("sfx_ui_score_count_finish_00");
		CAudioManager.Instance.Stop("sfx_ui_pickup_coin_00");
		CAudioManager.Instance.Stop("sfx_ui_pickup_coin_01");
		CAudioManager.Instance.Stop("sfx_ui_pickup_coin_02");
		CAudioManager.Instance.Stop("sfx_ui_coin_fall_00");
		CAudioManager.Instance.Stop("sfx_ui_coin_fall_01");
		CAudioManager.Instance.Stop("sfx_ui_coin_fall_02");
		CAudioManager.Instance.Stop("sfx_ui_pickup_mana_00");
		CAudioManager.Instance.Stop("sfx_ui_pickup_heart_00");
		CAudioManager.Instance.Stop("sfx_ui_treasure_open_00");
		CAudioManager.Instance.Stop("sfx_ui_checkpoint_00");
		CAudioManager.Instance.Stop("sfx_ui_pickup_coin_big_00");
		CAudioManager.Instance.Stop("sfx_ui_checkpoint_00");
		CAudioManager.Instance.Stop("sfx_ui_pickup_seed_00");
		CAudioManager.Instance.Stop("sfx_ui_pickup_grindstone_00");
		CAudioManager.Instance.Stop("sfx_ui_story_panel_back_00");
		CAudioManager.Instance.Stop("sfx_ui_story_panel_00");
		CAudioManager.Instance.Stop("sfx_ply_jump_00");
		CAudioManager.Instance.Stop("sfx_ply_jump_double_00");
		CAudioManager.Instance.Stop("sfx_ply_climb_00");
		CAudioManager.Instance.Stop("sfx_ply_melee_upward_slash_00");
		CAudioManager.Instance.Stop("sfx_ply_melee_stomp_hit_00");
		CAudioManager.Instance.Stop("sfx_ply_shoot_spread_00");
		CAudioManager.Instance.Stop("sfx_ply_shoot_fire_00");
		CAudioManager.Instance.Stop("sfx_ply_shoot_boomerang_00");
		CAudioManager.Instance.Stop("sfx_ply_shoot_standard_00");
		CAudioManager.Instance.Stop("sfx_ply_zipline_00");
		CAudioManager.Instance.Stop("sfx_ply_zipline_loop_00");
		CAudioManager.Instance.Stop("sfx_ply_damage_00");
		CAudioManager.Instance.Stop("sfx_ply_death_00");
		CAudioManager.Instance.Stop("sfx_ply_death_knees_00");
		CAudioManager.Instance.Stop("sfx_ply_death_ground_00");
		CAudioManager.Instance.Stop("sfx_ply_drown_00");
		CAudioManager.Instance.Stop("sfx_ply_shoot_no_mana_00");
		CAudioManager.Instance.Stop("sfx_ply_shoot_boomerang_loop_00");
		CAudioManager.Instance.Stop("sfx_ply_melee_jump_00");
		CAudioManager.Instance.Stop("sfx_ply_melee_spin_00");
		CAudioManager.Instance.Stop("sfx_ply_melee_duck_00");
		CAudioManager.Instance.Stop("sfx_ply_melee_stomp_00");
		CAudioManager.Instance.Stop("sfx_arrow_hit_objects_00");
		CAudioManager.Instance.Stop("sfx_arrow_standard_hit_enemy_00");
		CAudioManager.Instance.Stop("sfx_arrow_spread_hit_enemy_00");
		CAudioManager.Instance.Stop("sfx_arrow_fire_hit_enemy_00");
		CAudioManager.Instance.Stop("sfx_arrow_boomerang_hit_enemy_00");
		CAudioManager.Instance.Stop("sfx_animal_wasp_fly_00");
		CAudioManager.Instance.Stop("sfx_animal_bird_sing_00");
		CAudioManager.Instance.Stop("sfx_animal_bird_sing_01");
		CAudioManager.Instance.Stop("sfx_animal_bird_sing_02");
		
		// Leaving lvl_main_theme running while the point is a menu lets the title music carry
		// across Title, MainMenu, PlayMenu and SettingsMenu; CDralaviaMainMenu starts the title
		// loop only when that theme is not already playing.
		if ( !IsMenu()) {
			// Stop all musics and jingles at end of Title
			CAudioManager.Instance.Stop("lvl_main_theme");
		}
		
		// The other music and jingle tracks are stopped whatever the map point.
		CAudioManager.Instance.Stop("lvl_win");
		CAudioManager.Instance.Stop("lvl_seasonTreeJingle");
		CAudioManager.Instance.Stop("lvl_witch_appear");
		CAudioManager.Instance.Stop("lvl_Boss_theme");
		CAudioManager.Instance.Stop("lvl_Boss_ambience");
		CAudioManager.Instance.Stop("sfx_obj_fruit_shake_00");
		CAudioManager.Instance.Stop("sfx_obj_fruit_fall_00");
		CAudioManager.Instance.Stop("sfx_obj_windmill_blades_00");
		CAudioManager.Instance.Stop("sfx_potion_comet_00");
		CAudioManager.Instance.Stop("sfx_potion_fire_00");
		CAudioManager.Instance.Stop("sfx_potion_ice_00");
		CAudioManager.Instance.Stop("sfx_potion_nightmare_00");
		CAudioManager.Instance.Stop("sfx_potion_spirit_00");
		CAudioManager.Instance.Stop("sfx_potion_tendril_00");
		CAudioManager.Instance.Stop("sfx_potion_thunder_00");
		CAudioManager.Instance.Stop("sfx_potion_water_00");
		CAudioManager.Instance.Stop("sfx_season_switch_00");
		CAudioManager.Instance.Stop("sfx_season_switch_back_00");
		CAudioManager.Instance.Stop("sfx_season_alarm_00");
		CAudioManager.Instance.Stop("sfx_bark_loop_00");
		CAudioManager.Instance.Stop("sfx_bark_pickup_00");
		CAudioManager.Instance.Stop("sfx_eny_hit_00");
		CAudioManager.Instance.Stop("sfx_eny_chest_ghost_appear_00");
		CAudioManager.Instance.Stop("sfx_eny_boar_charge_00");
		CAudioManager.Instance.Stop("sfx_dst_cairn_00");
		CAudioManager.Instance.Stop("sfx_dst_flour_00");
		CAudioManager.Instance.Stop("sfx_dst_flower_00");
		CAudioManager.Instance.Stop("sfx_dst_mushroom_00");
		CAudioManager.Instance.Stop("sfx_dst_shells_00");
		CAudioManager.Instance.Stop("sfx_dst_urn_00");
		CAudioManager.Instance.Stop("sfx_dst_floor_rock_00");
		CAudioManager.Instance.Stop("sfx_dst_glass_00");
		CAudioManager.Instance.Stop("sfx_char_patty_wings_00");
		CAudioManager.Instance.Stop("sfx_char_patty_launch_00");
		CAudioManager.Instance.Stop("sfx_char_patty_whistle_00");
		CAudioManager.Instance.Stop("sfx_boss_hyena_icicle_snap_00");
		CAudioManager.Instance.Stop("sfx_boss_die_00");
		CAudioManager.Instance.Stop("sfx_boss_witch_thunder_00");
		CAudioManager.Instance.Stop("sfx_boss_witch_rumble_00");
		CAudioManager.Instance.Stop("sfx_eny_crow_blue_00");
		CAudioManager.Instance.Stop("sfx_eny_crow_bone_crash_00");
		CAudioManager.Instance.Stop("sfx_eny_hit_invul_00");
		CAudioManager.Instance.Stop("sfx_eny_spawn_00");
		CAudioManager.Instance.Stop("sfx_eny_shaman_die_00");
		CAudioManager.Instance.Stop("sfx_eny_ghost_die_00");
		CAudioManager.Instance.Stop("sfx_eny_crow_die_00");
		CAudioManager.Instance.Stop("sfx_eny_die_00");
		CAudioManager.Instance.Stop("sfx_eny_spider_jump_00");
		CAudioManager.Instance.Stop("sfx_eny_vineman_attack_00");
		CAudioManager.Instance.Stop("sfx_eny_spawn_00");
		CAudioManager.Instance.Stop("sfx_eny_worm_fire_00");
		CAudioManager.Instance.Stop("sfx_eny_worm_die_00");
		CAudioManager.Instance.Stop("sfx_eny_crow_00");
		CAudioManager.Instance.Stop("sfx_eny_deerHunter_shoot_00");
		CAudioManager.Instance.Stop("sfx_eny_deerHunter_die_00");
		CAudioManager.Instance.Stop("sfx_eny_eel_00");
		CAudioManager.Instance.Stop("sfx_eny_ghost_00");
		CAudioManager.Instance.Stop("sfx_eny_vineman_00");
		CAudioManager.Instance.Stop("sfx_eny_chest_ghost_shoot_00");
		CAudioManager.Instance.Stop("sfx_eny_ant_attack_00");
		CAudioManager.Instance.Stop("sfx_eny_isopod_roll_00");
		CAudioManager.Instance.Stop("sfx_eny_horn_play_00");
		CAudioManager.Instance.Stop("sfx_eny_lizard_scream_00");
		CAudioManager.Instance.Stop("sfx_eny_lizard_shield_00");
		CAudioManager.Instance.Stop("sfx_eny_lizard_sword_00");
		CAudioManager.Instance.Stop("sfx_eny_miller_throw_00");
		CAudioManager.Instance.Stop("sfx_eny_miller_start_00");
		CAudioManager.Instance.Stop("sfx_eny_miller_grab_00");
		CAudioManager.Instance.Stop("sfx_eny_frog_00");
		CAudioManager.Instance.Stop("sfx_eny_shaman_00");
		CAudioManager.Instance.Stop("sfx_eny_treestump_appear_00");
		CAudioManager.Instance.Stop("sfx_eny_treestump_shoot_00");
		CAudioManager.Instance.Stop("sfx_eny_vineman_attack_00");
        yield return null;
    }

    /// <summary>
    /// Started once by Update. Order: mark loading as started, wait, remove the loading screen
    /// logic, prepare the HUD, then pick the next screen's logic from the game manager's flags and
    /// map point.
    /// </summary>
    IEnumerator LoadScene()
    {
        // Set before the wait, so Update, which keeps running during it, sees the guard on the
        // very next frame.
        m_startLoadLvl = true;
        // Holds the loading screen for at least one second of scaled game time, as WaitForSeconds
        // measures it.
        yield return new WaitForSeconds(1.0f);
		// Finds the logic by the scene name "LoadingScreen", which CDralaviaLoadingScene sets, and
		// removes it before the next screen's logic is added.
		CLogicManager.Instance.RemoveLogic( CLogicManager.Instance.GetLogicBySceneName("LoadingScreen") );

        // Fetched up front so the "2-2" case can use it; it keeps whatever this lookup returned
        // unless the else-if below creates a new loader.
        CDralaviaHUDLoader _HUD = CLogicManager.Instance.GetLogic<CDralaviaHUDLoader>();
        if (CDralaviaGUIManager.GetInstance() != null)
        {
            // The HUD is shown and refreshed only when the next screen is neither the world map
            // nor the title.
            if (CDralaviaGUIManager.GetInstance().HUD != null && !CDralaviaGameManager.GetInstance().m_goToMap && !CDralaviaGameManager.GetInstance().m_goToTitle)
            {
                CDralaviaGUIManager.GetInstance().HUD.SetActive(true);
                CDralaviaGUIManager.GetInstance().RefreshHUD();
            }
        }
        else if (CLogicManager.Instance.GetLogic(typeof(CDralaviaHUDLoader).ToString()) == null)
        {
            // Reached only when no GUI manager exists and no CDralaviaHUDLoader logic is
            // registered, so a second loader is not added while one is present.
            HUDLogicParams _params = new HUDLogicParams();
            // Example: m_goToMap false, m_goToTitle false and point "2-2" give true; any other
            // point, or either flag set, gives false.
            _params.ShowLoadingScreen = !CDralaviaGameManager.GetInstance().m_goToMap && !CDralaviaGameManager.GetInstance().m_goToTitle && CDralaviaGameManager.GetInstance().m_currentWorldMapPoint == "2-2";
            // The new loader replaces _HUD so the "2-2" case below can call it.
            _HUD = CLogicManager.Instance.AddLogic<CDralaviaHUDLoader>(_params);
        }
        
        // Map and title requests take priority over the map point; the switch runs only when
        // neither flag is set.
        if (CDralaviaGameManager.GetInstance().m_goToMap)
		{
			// Cleared before the map logic is added, so the next loading screen does not route to
			// the map again.
			CDralaviaGameManager.GetInstance().m_goToMap = false;
            // "0-2" is the point the switch maps to CDralaviaSeasonTree. Leaving it opens the HUB
            // screen instead of the world map, and the point becomes "HUB_Area", which the switch
            // maps to the same screen on later loads.
            if (CDralaviaGameManager.GetInstance().m_currentWorldMapPoint == "0-2")
            {
                CLogicManager.Instance.AddLogic<CDralaviaHUBScreen>();
                CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "HUB_Area";  
            }
            else
                CLogicManager.Instance.AddLogic<CDralaviaWorldMap>();
		}
        else if (CDralaviaGameManager.GetInstance().m_goToTitle)
        {
            // Not yet Initialize in Game flow
            if (CLogicManager.Instance.GetLogicBySceneName("TitleScene") == null)
            {
                // Added only when no logic for "TitleScene" is registered, so a title screen
                // already running is not duplicated.
                CLogicManager.Instance.AddLogic<CDralaviaMenuTitleScreen>();
            }
        }
        else
            switch (CDralaviaGameManager.GetInstance().m_currentWorldMapPoint)
            {
                // The point is cleared before the title opens, so a later load that reaches this
                // switch with the cleared point falls to the default case.
                case "Title":
                    CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = string.Empty;
                    CLogicManager.Instance.AddLogic<CDralaviaMenuTitleScreen>();
                    break;

                case "Intro":
                    CLogicManager.Instance.AddLogic<CDralaviaStoryIntro>();
                    break;

                case "Outro":
                    CLogicManager.Instance.AddLogic<CDralaviaStoryOutro>();
                    break;

                case "Credits":
                // Both credit points open the same credits logic.
                case "CreditsOutro":
                    CLogicManager.Instance.AddLogic<CDralaviaCredits>();
                    break;

                case "MainMenu":
                    CLogicManager.Instance.AddLogic<CDralaviaMainMenu>();
                    break;

                case "PlayMenu":
                    CLogicManager.Instance.AddLogic<CDralaviaPlayMenu>();
                    break;

                case "SettingsMenu":
                    // Renames the point to "Settings" and adds no logic in this branch.
                    CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "Settings";
                    break;
             
				// The same HUB screen that the map branch opens when leaving "0-2".
				case "HUB_Area":
							CLogicManager.Instance.AddLogic<CDralaviaHUBScreen>();
							break;
							
                // The points "1-1" to "4-4", "0-2" and "0-3" each map to exactly one level logic
                // class.
                case "1-1":
                    CLogicManager.Instance.AddLogic<CDralaviaRevolvingRiver>();
                    break;

                case "1-2":
                    CLogicManager.Instance.AddLogic<CDralaviaGorgeousGorge>();
                    break;

                case "1-3":
                    CLogicManager.Instance.AddLogic<CDralaviaFuriousFrog>();
                    break;

                case "1-4":
                    CLogicManager.Instance.AddLogic<CDralaviaBonusLevelSpring>();
                    break;

                case "2-1":
                    CLogicManager.Instance.AddLogic<CDralaviaFungusForest>();
                    break;

                case "2-2":
                    // Only "2-2" asks the HUD loader to show its loading screen before the level
                    // logic is added. _HUD is null when a GUI manager exists and no loader is
                    // registered, hence the check.
                    if (_HUD != null)
                        _HUD.ShowLoadingScreen();
                    CLogicManager.Instance.AddLogic<CDralaviaTrickyTreetops>();
                    break;

                case "2-3":
                    CLogicManager.Instance.AddLogic<CDralaviaWildWasp>();
                    break;

                case "2-4":
                    CLogicManager.Instance.AddLogic<CDralaviaBonusLevelSummer>();
                    break;

                case "3-1":
                    CLogicManager.Instance.AddLogic<CDralaviaWindyWindmills>();
                    break;

                case "3-2":
                    CLogicManager.Instance.AddLogic<CDralaviaFoggyFable>();
                    break;

                case "3-3":
                    CLogicManager.Instance.AddLogic<CDralaviaSpitefulSpider>();
                    break;

                case "3-4":
                    CLogicManager.Instance.AddLogic<CDralaviaBonusLevelFall>();
                    break;

                case "4-1":
                    CLogicManager.Instance.AddLogic<CDralaviaCrystalCaves>();
                    break;

                case "4-2":
                    CLogicManager.Instance.AddLogic<CDralaviaLeakyLake>();
                    break;

                case "4-3":
                    CLogicManager.Instance.AddLogic<CDralaviaHystericalHyena>();
                    break;

                case "4-4":
                    CLogicManager.Instance.AddLogic<CDralaviaBonusLevelWinter>();
                    break;

                case "0-2":
                    CLogicManager.Instance.AddLogic<CDralaviaSeasonTree>();
                    break;

                case "0-3":
                    CLogicManager.Instance.AddLogic<CDralaviaWitheringWitch>();
                    break;

                case "Wedding":
                    CLogicManager.Instance.AddLogic<CDralaviaMarryMe>();
                    break;

                // Any point with no case above opens the world map.
                default:
                    CLogicManager.Instance.AddLogic<CDralaviaWorldMap>();
                    break;
            }
        yield break;
    }

    /// <summary>
    /// True only for the four menu points: "MainMenu" gives true, while "1-1" or "HUB_Area" gives
    /// false. Start uses it to skip StopLvlSound and StopSfx uses it to spare lvl_main_theme.
    /// </summary>
    bool IsMenu() {
        bool bIsMainMenu = CDralaviaGameManager.GetInstance().m_currentWorldMapPoint == "Title";
        bIsMainMenu = bIsMainMenu || CDralaviaGameManager.GetInstance().m_currentWorldMapPoint == "MainMenu";
        bIsMainMenu = bIsMainMenu || CDralaviaGameManager.GetInstance().m_currentWorldMapPoint == "SettingsMenu";
        bIsMainMenu = bIsMainMenu || CDralaviaGameManager.GetInstance().m_currentWorldMapPoint == "PlayMenu";
        return bIsMainMenu;
    }

}
