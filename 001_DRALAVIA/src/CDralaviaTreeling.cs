using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using DRALAVIA;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;

/// <summary> The treeling makes the player able to go into a new area .</summary>
public class CDralaviaTreeling : MonoBehaviour
{
    /// <summary> Its scriptable object id</summary>
    public int m_treelingID = -1;
    /// <summary> The dialog if the player plants the seed</summary>
    public CDralaviaDialog.DialogInfo[] m_plant;
    /// <summary> The dialog to show after planting</summary>
    public CDralaviaDialog m_dialog;
    /// <summary> How many seeds are needed</summary>
    public int m_needMagicSeeds;
    /// <summary> The arrow for collision</summary>
    public GameObject m_ArrowObj;
    /// <summary> Treeling vis </summary>
    public SpriteRenderer m_treelingVis;
    /// <summary> treeling grow vis</summary>
    public Animator m_anim;
    /// <summary> Leaves to show after planted</summary>
    public GameObject[] m_leavesToShow;
    /// <summary> The animation flas</summary>
    public Image m_whiteFlash;

    /// <summary> To prevent multiple interactions</summary>
    protected bool m_dialogueOpen;
    /// <summary> cache</summary>
    protected CDralaviaCharacterBehavior m_player;

    /// <summary> Is the treeling finished</summary>
    private bool m_completed;
    /// <summary> Is the player in the area</summary>
    private bool m_playerInArea;
    /// <summary> Is the treeling available due to other quests finished</summary>
    private bool m_available;
    /// <summary> The sparkling vis</summary>
    private ParticleSystem[] m_particles;
    /// <summary> Locks that the player can plant</summary>
    private bool m_dontPlant;

    //--------------------------------------------------------------------------------------------
    /// <summary> init</summary>
    void Awake()
    {
        // Every sparkle starts stopped; OnEnable plays them again only while the treeling is
        // available and not yet planted.
        m_particles = gameObject.transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < m_particles.Length; i++)
        {
            m_particles[i].Stop();
        }

        // A treeling already planted in the save skips straight to its grown state and leaves, and
        // stays completed, so triggers and input ignore it from then on.
        if (m_anim && CDralaviaGameDataManager.Instance.PlantTreelings[m_treelingID])
        {
            m_anim.SetTrigger(CDralaviaAnimationStrings.isReadyHash);
            m_completed = true;
            ShowLeaves();
        }
        else
        {
            // Treeling 3 is hidden until OnEnable finds the story far enough along to show it.
            if (m_treelingID == 3)
            {
                m_treelingVis.enabled = false;
            }
        }
    }

    /// <summary> init</summary>
    void Start () 
    {
        // Cached once here because StopPlayer needs the player when planting.
        m_player = FindObjectOfType<CDralaviaCharacterBehavior>();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> activated, start sparkling</summary>
    void OnEnable()
    {
        // Treeling n needs at least n+1 collected barks and story progress 5; the last clause
        // keeps this rule to ids 0 to 2. Example: id 1 needs 2 barks.
        m_available = CDralaviaGameDataManager.Instance.CollectedBarksCount >= (m_treelingID+1) &&
                      CDralaviaGameDataManager.Instance.StoryProgress >= 5 && (m_treelingID + 1) < 4;

        if (m_treelingID == 3) // the forest treeling needs a special story id
        {
            // Id 3 ignores the bark rule entirely and depends only on story progress 20, which
            // also decides whether it is visible.
            m_available = CDralaviaGameDataManager.Instance.StoryProgress >= 20;
            m_treelingVis.enabled = m_available;
        }

        if (m_available && !m_completed)
        {
            for (int i = 0; i < m_particles.Length; i++)
            {
                m_particles[i].Play();
            }
        }
    }

    /// <summary> plant dialog stating</summary>
    //--------------------------------------------------------------------------------------------
    void Update () 
    {
        // Outside the trigger or before unlock, input here is ignored.
        if(!m_playerInArea || !m_available){ return; }

        if (!m_completed && !m_dialogueOpen && InputManager.Instance.m_playerActions.Move.Up.WasPressed &&
            !PersistentSingleton<GameManager>.Instance.Paused)
        {
            // Set before the panel opens so the next frames cannot open a second panel while this
            // one is showing.
            m_dialogueOpen = true;
            // Only the seed count is checked here; no seeds are taken in this method or in
            // DoPlant.
            if (CDralaviaGameDataManager.Instance.CollectedSeeds >= m_needMagicSeeds)
            {
                m_ArrowObj.SetActive(false);
                CDralaviaGUIManager.GetInstance().m_systemInfoPanel.ShowSystemInfo(CDralaviaSystemInfo.InfoType.TreelingPlant,
                    DoPlant,
                    m_needMagicSeeds);
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00", PlayType.sfx, 0f);
            }
            else
            {
                // Marks this as the not-enough-seeds path. DoPlant clears the flag again before it
                // tests it.
                m_dontPlant = true;
                CDralaviaGUIManager.GetInstance().m_systemInfoPanel.ShowSystemInfo(CDralaviaSystemInfo.InfoType.Treeling,
                    m_needMagicSeeds, new GameObject[] { m_ArrowObj.gameObject, });
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00", PlayType.sfx, 0f);
            }
            // The arrow stays hidden while the panel is open; its return is what the branch below
            // reads as the panel being closed.
            m_ArrowObj.SetActive(false);
        }
        else if (m_dialogueOpen && m_ArrowObj.activeSelf)
        {
            // A visible arrow while the flag is set means the panel was dismissed, so a new press
            // may open it again.
            m_dialogueOpen = false;
        }
    }

    /// <summary> Done planting</summary>
    /// <param name="_result"></param>
    void DoPlant(bool _result)
    {
        // On decline the arrow comes back, which also lets Update clear m_dialogueOpen, and input
        // is released.
        if (!_result)
        {
            m_ArrowObj.SetActive(true);
            InputManager.Instance.m_dialogOpen = false;
            return;
        }

        m_dontPlant = false;

        if (!m_dontPlant)
        {
            m_ArrowObj.SetActive(false);

            // Guards against planting twice. The flag is set before saving, so the save records
            // the plant.
            if (!CDralaviaGameDataManager.Instance.PlantTreelings[m_treelingID])
            {
                StopPlayer(true);
                m_anim.SetBool(CDralaviaAnimationStrings.plantHash, true);
                CDralaviaGameDataManager.Instance.PlantTreelings[m_treelingID] = true;
                for (int i = 0; i < m_particles.Length; i++)
                {
                    m_particles[i].Stop();
                }
                CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
                // Clearing availability turns off the trigger handlers for this treeling.
                m_available = false;
                OpenNewArea();
                StartCoroutine(WhiteFlash());
            }
        }
    }

    /// <summary> Sets the new level</summary>
    void OpenNewArea()
    {
        // Only ids 0 to 2 open a level; id 3 sets no new level.
        switch (m_treelingID)
        {
            case 0:
                CDralaviaGameManager.GetInstance().m_openNewLvl = "2-1";
                break;
            case 1:
                CDralaviaGameManager.GetInstance().m_openNewLvl = "3-1";
                break;
            case 2:
                CDralaviaGameManager.GetInstance().m_openNewLvl = "4-1";
                break;
        }
    }

    //--------------------------------------------------------------------------------------------
    /// <summary>Show the leaves to indicate being planted</summary>
    void ShowLeaves()
    {
        // Treelings with no leaves assigned are allowed.
        if (m_leavesToShow == null || m_leavesToShow.Length <= 0) { return; }

        foreach (GameObject go in m_leavesToShow) 
        {
            go.SetActive(true);
        }
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Player enters the area</summary>
    /// <param name="col"></param>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (m_completed || !m_available) { return; }

        if (col.tag == "Player")
        {
            m_ArrowObj.SetActive(true);
            m_playerInArea = true;
        }
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Player leaves area</summary>
    /// <param name="col"></param>
    void OnTriggerExit2D(Collider2D col)
    {
        if (m_completed || !m_available) { return; }

        if (col.tag == "Player")
        {
            m_ArrowObj.SetActive(false);
            // Leaving the area closes any open panel so it cannot outlive the interaction.
            CDralaviaGUIManager.GetInstance().m_systemInfoPanel.CloseInfo(false);
            m_dialogueOpen = false;
            // If the game is paused on exit, this call switches the pause back.
            if (PersistentSingleton<GameManager>.Instance.Paused)
            {
                PersistentSingleton<GameManager>.Instance.Pause();
            }
            m_playerInArea = false;
        }
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Shows arrow if player gets back to floor</summary>
    /// <param name="col"></param>
    void OnTriggerStay2D(Collider2D col)
    {
        // Stay also brings the arrow back after it was hidden, for example once the player lands
        // again, but never while a panel is open.
        if (m_completed || !m_available) { return; }

        if (col.tag != "Player") { return; }

        if (!m_ArrowObj.activeSelf && !m_dialogueOpen)
        {
            m_ArrowObj.SetActive(true);
        }

        m_playerInArea = true;
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Stops the player if needed</summary>
    /// <param name="_stop"></param>
    protected void StopPlayer(bool _stop)
    {
        InputManager.Instance.m_dialogOpen = _stop;
        m_player.StopRunning();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Fades it away</summary>
    /// <returns></returns>
    IEnumerator WhiteFlash()
    {
        yield return new WaitForSeconds(0.5f);
        m_whiteFlash.gameObject.SetActive(true);
        Color col = m_whiteFlash.color;
        // The fade-in takes about 100 steps of 0.01 alpha, roughly 1.5 s plus frame time, starting
        // from the image's current alpha.
        while (col.a < 1f)
        {
            col.a += 0.01f;
            m_whiteFlash.color = col;
            yield return new WaitForSeconds(0.015f);
        }

        yield return new WaitForSeconds(0.3f);
        // The leaves appear while the screen is fully white, so their pop-in is covered by the
        // flash.
        ShowLeaves();

        yield return new WaitForSeconds(0.5f);
        while (col.a > 0f)
        {
            // The fade-out uses 0.02 steps, about 50 of them; each wait is at least one frame.
            col.a -= 0.02f;
            m_whiteFlash.color = col;
            yield return new WaitForSeconds(0.001f);
        }

        yield return new WaitForSeconds(0.2f);
        m_whiteFlash.gameObject.SetActive(false);

        // The closing dialog starts only after the flash has finished.
        m_dialog.SetDialog(m_plant);
    }
}
