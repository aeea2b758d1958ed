/*
 * Runs the season-tree NPC dialogue chosen by story progress and the reward or transition that
 * follows. Start picks the dialogue through GetCurrentDialogu, which also copies progress into
 * m_dialogInx and swaps the player's Animator controller for an intro one; Update waits for the
 * dialogue to close and calls SetDialogueParams. That method updates progress, arrow count or next
 * level, then starts DialogueEnd for indexes below 4, WitchTransform when progress becomes 10, or
 * resets at once. Each path ends in ResetParams, which restores the saved controller, sets
 * EnabledWalkHurt back to true and allows movement.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CDralaviaNPCSeasontree : MonoBehaviour
{
    /// <summary>
    /// Copy of StoryProgress taken in GetCurrentDialogu; selects rewards and arrow colour, and
    /// becomes -1 once DialogueEnd has faded to black.
    /// </summary>
    private int m_dialogInx;
    private bool m_dialogueOpen;
    public CDralaviaDialog m_dialogue;
    public Dialogues m_dialogues;
    [Space(20f)]
    public ObjectSettings m_objectSettings;
    private CDralaviaCharacterBehavior m_player;
    /// <summary>
    /// True only for the progress-0 intro; suppresses the arrow burst and the early HasBow flag,
    /// and is cleared under the black screen.
    /// </summary>
    private bool m_isIntro;
    /// <summary>
    /// Set false while a dialogue plays and true by ResetParams; Update copies its inverse into
    /// InputManager's dialogue flag.
    /// </summary>
    private bool m_canMove = true;
    /// <summary>
    /// The player's own Animator controller, saved before the intro controller replaces it and put
    /// back by ResetParams.
    /// </summary>
    private RuntimeAnimatorController m_foxNormalAnim;
    /// <summary>
    /// While true, Update starts a screen shake every frame; WitchTransform keeps it set for about
    /// 5 s.
    /// </summary>
    private bool m_doScreenShack;

    /// <summary>
    /// Deactivating here keeps Start and Update from running, so no dialogue opens at progress 20.
    /// </summary>
    private void Awake()
    {
        if (CDralaviaGameDataManager.Instance.StoryProgress == 20)
        {
            base.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Timeline after the dialogue closes: 1.5 s, bow animation; 0.35 s, arrow burst unless intro;
    /// 0.8 s, HUD gets its next arrow; 1 s, fade to black; then Patty is hidden and HUD and in-game
    /// sound return; 0.2 s, fade back; 0.8 s, music stops and ResetParams runs. EnabledWalkHurt
    /// stays false throughout.
    /// </summary>
    private IEnumerator DialogueEnd()
    {
		if(LevelManager.Instance)
		{
			LevelManager.Instance.EnabledWalkHurt = false;
		}
        yield return new WaitForSeconds(1.5f);
        Image fader = CDralaviaGUIManager.GetInstance().m_whiteFlash.GetComponent<Image>();
        Color col = Color.black;
        col.a = 0f;
        fader.color = col;
        if(m_player)
        {
            m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.WaitHash, true);
            m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.HasBowHash, true);
            m_player.GetComponent<Animator>().SetTrigger(CDralaviaAnimationStrings.GetBowHash);
        }
        yield return new WaitForSeconds(0.35f);
        if (!m_isIntro)
        {
            var color = CDralaviaSendNewArrowToHUD.BurstColor.none;
            // Arrow colour follows the index: 1 green, 2 red, 3 blue; any other index leaves none
            // and no burst spawns. The burst starts 1.1 units above the player's centre and flies
            // toward the HUD burst point.
            switch (m_dialogInx)
            {
                case 1: color = CDralaviaSendNewArrowToHUD.BurstColor.Green; break;
                case 2: color = CDralaviaSendNewArrowToHUD.BurstColor.Red; break;
                case 3: color = CDralaviaSendNewArrowToHUD.BurstColor.Blue; break;
            }

            if (color != CDralaviaSendNewArrowToHUD.BurstColor.none)
            {
                Vector3 charPos = m_player.CenterObject.transform.position;
                charPos.y += 1.1f;
                GameObject arrowBurst = Instantiate(m_objectSettings.m_sendEffect, charPos, Quaternion.identity);
                arrowBurst.GetComponent<CDralaviaSendNewArrowToHUD>().Init(m_objectSettings.m_hudBurstPos.position, color);
            }
        }

        yield return new WaitForSeconds(0.8f);

        if (m_player)
        {
            m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.WaitHash, false);
            CDralaviaGUIManager.GetInstance().ArrowUI.AddNextArrow();
        }
        yield return new WaitForSeconds(1f);
        CDralaviaGUIManager.GetInstance().m_whiteFlash.SetActive(true);
        while (col.a < 1f)
        {                
            col.a += 0.01f;
            fader.color = col;
            yield return new WaitForSeconds(0.015f);
        }
        m_objectSettings.m_patty.SetActive(false);
        m_isIntro = false;
        m_dialogInx = -1;


        CDralaviaGUIManager.GetInstance().HUD.SetActive(true);
        CDralaviaAudioMixer.Instance.BackToInGameSound(0.5f);

        

        yield return new WaitForSeconds(0.2f);
        // Alpha drops 0.015 per step, about 67 steps; a 0.0015 s wait is shorter than a frame, so
        // each step takes about one frame and the speed follows the frame rate.
        while (col.a > 0f)
        {                
            col.a -= 0.015f;
            fader.color = col;
            yield return new WaitForSeconds(0.0015f);
        }
        yield return new WaitForSeconds(0.8f);

        CAudioManager.Instance.Stop("mx_get_weapon");
        CAudioManager.Instance.Stop("lvl_seasonTreeJingle");


        col = Color.white;
        fader.color = col;
        ResetParams();
    }

    /// <summary>
    /// Progress 0 gives the intro, 1 to 3 the matching bark, 4 the fourth bark with Patty hidden,
    /// anything else the default set. With a player present it saves the normal controller,
    /// installs the intro one and sets HasBow outside the intro. Returns null only when the chosen
    /// array field is null.
    /// </summary>
    private CDralaviaDialog.DialogInfo[] GetCurrentDialogu()
    {
        CDralaviaDialog.DialogInfo[] info = null;
        m_dialogInx = CDralaviaGameDataManager.Instance.StoryProgress;
        switch (m_dialogInx)
        {
            case 0:
                m_isIntro = true;
                info = m_dialogues.m_Intro;
                break;
            case 1:
                info = m_dialogues.m_Bark_1;
                break;
            case 2:
                info = m_dialogues.m_Bark_2;
                break;
            case 3:
                info = m_dialogues.m_Bark_3;
                break;
            case 4:
                info = m_dialogues.m_Bark_4;
                m_objectSettings.m_patty.SetActive(false);
                break;
            default:
                info = m_dialogues.m_Default;
                break;
        }

        if (m_player)
        {
            m_foxNormalAnim = m_player.GetComponent<Animator>().runtimeAnimatorController;
            m_player.GetComponent<Animator>().runtimeAnimatorController = m_objectSettings.m_foxIntroAnim;
            if (!m_isIntro)
            {
                m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.HasBowHash, true);
            }
        }
                
        return info;
    }

    private IEnumerator FadeToBlack()
    {
        yield return new WaitForSeconds(0.5f);
        Image fader = CDralaviaGUIManager.GetInstance().m_whiteFlash.GetComponent<Image>();
        Color col = Color.black;
        col.a = 0f;
        fader.color = col;

        CDralaviaGUIManager.GetInstance().m_whiteFlash.SetActive(true);

        while (col.a < 1f)
        {
            col.a += 0.01f;
            fader.color = col;
            yield return new WaitForSeconds(0.015f);
        }
        m_objectSettings.m_patty.SetActive(false);
        m_isIntro = false;

        yield return new WaitForSeconds(0.2f);
        while (col.a > 0f)
        {
            col.a -= 0.02f;
            fader.color = col;
            yield return new WaitForSeconds(0.001f);
        }
        col = Color.white;
        fader.color = col;

        ResetParams();
    }

    /// <summary>
    /// The saved controller is restored only when a player exists, matching GetCurrentDialogu,
    /// which saves it only then.
    /// </summary>
    private void ResetParams()
    {
        if (m_player)
        {
            m_player.GetComponent<Animator>().runtimeAnimatorController = m_foxNormalAnim;
        }            
        CDralaviaGUIManager.GetInstance().m_whiteFlash.SetActive(false);
		if(LevelManager.Instance)
		{
			LevelManager.Instance.EnabledWalkHurt = true;
		}
        m_canMove = true;
    }

    /// <summary>
    /// Unless progress is 20, progress first becomes 5, and only index 4 raises it to 10. Example:
    /// a save at progress 11 shows the default dialogue as index 11, drops to 5, matches neither
    /// later branch and goes straight to ResetParams. Indexes 1 to 3 set the arrow count to the
    /// index; index 0 opens level 1-1.
    /// </summary>
    private void SetDialogueParams()
    {
        if (CDralaviaGameDataManager.Instance.StoryProgress != 20)
        {
            CDralaviaGameDataManager.Instance.StoryProgress = 5;
        }

        switch (m_dialogInx)
        {
            case 0:
                CDralaviaGameManager.GetInstance().m_openNewLvl = "1-1";
                break;
            case 1:
                CDralaviaGameDataManager.Instance.CurArrowCount = 1;
                break;
            case 2:
                CDralaviaGameDataManager.Instance.CurArrowCount = 2;
                break;
            case 3:
                CDralaviaGameDataManager.Instance.CurArrowCount = 3;
                break;
            case 4:
                if (CDralaviaGameDataManager.Instance.StoryProgress != 20)
                {
                    CDralaviaGameDataManager.Instance.StoryProgress = 10;
                }
                break;
        }

        // Indexes below 4 include 0, so the intro also gets the jingle, a save and DialogueEnd.
        if (m_dialogInx < 4)
        {
            CDralaviaAudioMixer.Instance.SwitchSnapshot("patty_whistle", 0f);
            CAudioManager.Instance.PlayAndFadeIn("lvl_seasonTreeJingle", PlayType.Music, 0f);
            CDralaviaGameManager.GetInstance().SaveCurrentValues();
            StartCoroutine(this.DialogueEnd());
        }
        else if (CDralaviaGameDataManager.Instance.StoryProgress == 10)
        {                
            if (LevelManager.Instance)
            {
                LevelManager.Instance.EnabledWalkHurt = false;
            }
            CDralaviaGameManager.GetInstance().SaveCurrentValues();
            StartCoroutine(this.WitchTransform());
        }
        else
        {
            this.ResetParams();
        }
    }

    /// <summary>
    /// Timeline: 0.5 s, bow animation, tree theme stops and witch sounds start with a white flash;
    /// 1 s, rumble, shake and vibration begin; 0.5 s, a witch-transition copy spawns here with its
    /// first child's Animator off while this NPC's children and sprite are hidden; 0.2 s, that
    /// Animator and the particles start; 4.3 s, all effects stop and a black fade runs; 1.3 s, the
    /// scene's logic is removed and the map loads; 0.3 s later ResetParams runs.
    /// </summary>
    private IEnumerator WitchTransform()
    {
        yield return new WaitForSeconds(0.5f);

        if (m_player)
        {
            m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.WaitHash, true);
            m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.HasBowHash, true);
            m_player.GetComponent<Animator>().SetTrigger(CDralaviaAnimationStrings.GetBowHash);
        }

        CAudioManager.Instance.Stop("lvl_tree_theme");
        CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_thunder_00", PlayType.FX, 0f);
        CAudioManager.Instance.PlayAndFadeIn("lvl_witch_appear", PlayType.FX, 0f);

        CDralaviaGUIManager.GetInstance().ShowWhiteFlash(10);
        yield return new WaitForSeconds(1f);

        CAudioManager.Instance.Stop("sfx_boss_witch_thunder_00");
        CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_rumble_00", PlayType.FX, 0f);

        m_doScreenShack = true;
        if(InputManager.Instance)
        {
            InputManager.Instance.StartVibra(0.7f);
        }

        if(m_player)
        {
            m_player.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.WaitHash, false);
        }

        yield return new WaitForSeconds(0.5f);

        GameObject witch = Instantiate(m_objectSettings.m_witchTransition, transform.position, Quaternion.identity);
        witch.SetActive(true);
        witch.transform.GetChild(0).GetComponent<Animator>().enabled = false;
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        GetComponent<SpriteRenderer>().enabled = false;

        yield return new WaitForSeconds(0.2f);

        witch.transform.GetChild(0).GetComponent<Animator>().enabled = true;
        m_objectSettings.m_particle.SetActive(true);

        yield return new WaitForSeconds(4.3f);
        m_doScreenShack = false;
        if(InputManager.Instance)
        {
            InputManager.Instance.StopVibra();
        }
        CAudioManager.Instance.Stop("sfx_boss_witch_rumble_00");
        m_objectSettings.m_particle.GetComponent<ParticleSystem>().Stop();

        Image fader = CDralaviaGUIManager.GetInstance().m_whiteFlash.GetComponent<Image>();
        Color col = Color.black;
        col.a = 0f;
        fader.color = col;
        CDralaviaGUIManager.GetInstance().m_whiteFlash.SetActive(true);

        while (col.a < 1f)
        {
            col.a += 0.01f;
            fader.color = col;
            yield return new WaitForSeconds(0.015f);
        }

        yield return new WaitForSeconds(1.3f);

        CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));
        CDralaviaGameManager.GetInstance().GotoMap();

        yield return new WaitForSeconds(0.3f);
        CAudioManager.Instance.Stop("lvl_witch_appear");
        col = Color.white;
        fader.color = col;
        ResetParams();            
    }

    /// <summary>
    /// m_player is found before GetCurrentDialogu, which needs it to swap controllers. With a null
    /// dialogue nothing opens and Update stays idle.
    /// </summary>
    private void Start()
    {
        m_player = FindObjectOfType<CDralaviaCharacterBehavior>();
        CDralaviaDialog.DialogInfo[] info = this.GetCurrentDialogu();
        if (info != null)
        {
            m_dialogue.SetDialog(info);
            m_dialogueOpen = true;
            m_canMove = false;
            if (info != this.m_dialogues.m_Default && m_dialogInx != 4)
            {
                m_objectSettings.m_patty.SetActive(true);
            }
            else
            {
                m_objectSettings.m_patty.SetActive(false);
            }
        }

    }

    private void Update()
    {
        // Runs once per dialogue because m_dialogueOpen is cleared first. On the reset-at-once
        // path m_canMove is already true, so InputManager's flag clears; for DialogueEnd and
        // WitchTransform it is still false here, so the flag stays set.
        if (m_dialogueOpen && m_dialogue.IsDialogClose())
        {
            m_dialogueOpen = false;
            SetDialogueParams();
            InputManager.Instance.m_dialogOpen = !m_canMove;
        }

        if (m_doScreenShack)
        {
            CDralaviaCameraManager.Instance.StartScreenShake();
        }
    }

    /// <summary>
    /// Dialogue arrays chosen by GetCurrentDialogu: m_Intro at progress 0, m_Bark_1 to m_Bark_4 at
    /// 1 to 4, m_Default otherwise.
    /// </summary>
    [Serializable]
    public class Dialogues
    {
        public CDralaviaDialog.DialogInfo[] m_Intro;
        public CDralaviaDialog.DialogInfo[] m_Bark_1;
        public CDralaviaDialog.DialogInfo[] m_Bark_2;
        public CDralaviaDialog.DialogInfo[] m_Bark_3;
        public CDralaviaDialog.DialogInfo[] m_Bark_4;
        public CDralaviaDialog.DialogInfo[] m_Default;
    }

    /// <summary>
    /// m_sendEffect must carry CDralaviaSendNewArrowToHUD, m_witchTransition needs an Animator on
    /// its first child and m_particle a ParticleSystem, or the sequences throw.
    /// </summary>
    [Serializable]
    public class ObjectSettings
    {
        public GameObject m_patty;
        public RuntimeAnimatorController m_foxIntroAnim;
        public GameObject m_sendEffect;
        public Transform m_hudBurstPos;

        [Space(10f)]
        public GameObject m_witchTransition;
        public GameObject m_particle;
    }
}
