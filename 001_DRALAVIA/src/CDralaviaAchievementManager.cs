/*
 * Evaluates achievement conditions against saved progress and live level state, stores each result
 * in the save data's achievement flags, and tells registered listeners when one becomes true.
 * CheckAchievements holds the rule for every type. CheckBoss, CheckOnLevelEnd and CheckOnGameEnd
 * each run a fixed group of checks and then write the save slot. The AMadRun check reads m_bossID,
 * which must be set before that check and is reset to -1 after it. Listeners live in an
 * AchievementEvent that is created on first registration.
 */
using UnityEngine;
using UnityEngine.Events;
using DRALAVIA;

/// <summary>
/// Carries an unlocked flag and the achievement type; CheckAchievements only raises it with true.
/// </summary>
public class AchievementEvent : UnityEvent<bool, CDralaviaAchievementManager.Achievements> { }

public class CDralaviaAchievementManager : CDralaviaManagerBase
{

    /// <summary>
    /// A value maps to a flag slot by subtracting one: none (0) maps to -1 and is never checked,
    /// DeathFromAbove (1) uses slot 0 and FlyingHigh (15) uses slot 14.
    /// </summary>
    public enum Achievements
    {
        none,
        DeathFromAbove,
        HaveMercy,
        GreedyFox,
        MaxedOut,
        SmoothMoves,
        SharpThinking,
        LongLiveTheFox,
        TreasureHunter,
        DrinkUp,
        BonusLevel,
        SuperFox,
        Victory,
        AMadRun,
        dontUseDrugs,
        FlyingHigh,
        max
    };

    /// <summary>
    /// Stays null until the first AddListener call; CheckAchievements raises nothing while it is
    /// null.
    /// </summary>
    private AchievementEvent m_AchievementEvent;

    public static CDralaviaAchievementManager Instance { get; private set; } // Instance for CDralaviaAchievementManager

    /// <summary>
    /// Boss index that the AMadRun check uses into UsedBossHelp; -1 means no boss is pending.
    /// </summary>
    private int m_bossID = -1;

    protected override void OnAddManager()
    {
        // The static Instance is valid only between OnAddManager and OnRemoveManager, which clears
        // it.
        Instance = this;
        base.OnAddManager();
    }
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);
    }
    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        Instance = null;

    }
    protected virtual void Awake()
    {

    }

    protected void OnDisable()
    {

    }
    public virtual void Start()
    {

    }
    protected void Update()
    {

    }
    /// <summary>
    /// A type whose flag is already true is skipped, so an earned achievement is never evaluated or
    /// announced again. A false result leaves the flag false and raises nothing. The flag is
    /// written in memory only; the callers that write the slot afterwards store it.
    /// </summary>
    public void CheckAchievements(Achievements _type = Achievements.none)
    {
        string msg = string.Empty;
        // Example: SuperFox (11) gives i = 10, while the default none gives -1, which fails the i
        // >= 0 test, so nothing happens.
        int i = ((int)_type) - 1;
        if (i >= 0 && !CDralaviaGameDataManager.Instance.Achievements[i])
        {
            switch (_type)
            {
                case Achievements.TreasureHunter:
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.TreasureCount >= 10;
                    msg = " Loot 10 treasure chests. -> ";
                    break;
                case Achievements.GreedyFox:
                    // Compares against the game manager's live Points, not the saved Coins, which
                    // catch up only when the slot is written.
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameManager.GetInstance().Points >= 9999;
                    msg = " Gather 9.999 coins. -> ";
                    break;
                case Achievements.DeathFromAbove:
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.StompKills >= 3;
                    msg = " Defeat 3 enemies with the Stomp Attack. -> ";
                    break;
                case Achievements.HaveMercy:
                    // On a bonus level the method returns here without touching the flag or
                    // raising the event; SuperFox below does the same.
                    if (IsBonusLvL())
                    {
                        return;
                    }
                    CDralaviaGameDataManager.Instance.Achievements[i] = !MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.LevelManager>.Instance.HasKillEnemy;
                    msg = " Finish stage without defeating a single enemy. -> ";
                    break;
                case Achievements.MaxedOut:
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.ManaUpgrade == 3;
                    msg = " Upgrade your Season Meter to maximum. -> ";
                    break;
                case Achievements.SmoothMoves:
                    CDralaviaGameDataManager.Instance.Achievements[i] = (CDralaviaGameDataManager.Instance.SpinAttack == 1) && (CDralaviaGameDataManager.Instance.StompAttack == 1) && (CDralaviaGameDataManager.Instance.RoundSlashAttack == 1);
                    msg = " Buy all moves. -> ";
                    break;
                case Achievements.SharpThinking:
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.BayonetUpgrade == 3;
                    msg = " Upgrade your Bayonet to the maximum. -> ";
                    break;
                case Achievements.LongLiveTheFox:
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.HeartUpgrade == 5;
                    msg = " Buy all hearts. -> ";
                    break;
                case Achievements.DrinkUp:
                    // Bottles are counted over every level, with the current level's live data,
                    // and must equal MaxPotionCount.
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.CurBottleCount == CDralaviaGameManager.GetInstance().MaxPotionCount;
                    msg = " Find all (4) empty bottles in the game. -> ";
                    break;
                case Achievements.BonusLevel:
                    {
                        int num = 0;
                        // Counts completed levels named 1-4, 2-4, 3-4 and 4-4. For example, three
                        // of them completed gives num 3 and the flag stays false.
                        foreach (CDralaviaLevelInfo current in CDralaviaGameDataManager.Instance.LevelInfos)
                        {
                            if (current.LevelCompleted)
                            {
                                if (current.LevelName == "1-4" || current.LevelName == "2-4" || current.LevelName == "3-4" || current.LevelName == "4-4")
                                {
                                    num++;
                                }
                            }
                        }
                        CDralaviaGameDataManager.Instance.Achievements[i] = (num == 4);
                    }
                    msg = " Finish all (4) bonus levels. -> ";
                    break;
                case Achievements.SuperFox:
                    if (IsBonusLvL())
                    {
                        return;
                    }
                    CDralaviaGameDataManager.Instance.Achievements[i] = !MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.LevelManager>.Instance.GetHurt;
                    msg = " Finish level without getting hurt. -> ";
                    break;
                case Achievements.Victory:
                    CDralaviaGameDataManager.Instance.Achievements[i] = CDralaviaGameDataManager.Instance.StoryProgress == 20;
                    msg = " Finish the Game. -> ";
                    break;
                case Achievements.AMadRun:
                    // m_bossID must hold a valid UsedBossHelp index here; CheckBoss and
                    // CheckOnGameEnd set it before calling, and it is reset to -1 right after.
                    CDralaviaGameDataManager.Instance.Achievements[i] = !CDralaviaGameDataManager.Instance.UsedBossHelp[m_bossID];
                    msg = " Finish a Boss without using the help. -> ";
                    m_bossID = -1;
                    break;
                case Achievements.dontUseDrugs:
                    CDralaviaGameDataManager.Instance.Achievements[i] = !CDralaviaGameDataManager.Instance.UsedPotion && CDralaviaGameDataManager.Instance.StoryProgress == 20;
                    msg = " Finish the game without using a single potion. -> ";
                    break;
                case Achievements.FlyingHigh:
                    CDralaviaGameDataManager.Instance.Achievements[i] = !CDralaviaGameDataManager.Instance.UsedPattyLaunch;
                    msg = " Do a Patty Launch. -> ";
                    break;
            }

            // Only a true result is logged and announced.
            if (CDralaviaGameDataManager.Instance.Achievements[i])
            {
                CDralaviaDebug.Log("ACHIEVEMENT:  " + msg + CDralaviaGameDataManager.Instance.Achievements[i]);
                if (m_AchievementEvent != null)
                {
                    m_AchievementEvent.Invoke(true, _type);
                }
            }
        }
    }

    public void CheckBoss(int _bossID)
    {
        // Only boss indices 0 to 4 are accepted; any other value is ignored, with no check and no
        // save.
        if (_bossID >= 0 && _bossID < 5)
        {
            m_bossID = _bossID;
            CheckAchievements(Achievements.AMadRun);
            // Writes the slot so the flag set by the check is stored.
            CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
        }
    }

    public void CheckOnLevelEnd()
    {
        // SuperFox and HaveMercy read per-level flags from the CorgiEngine level manager and skip
        // bonus levels; the other three read totals across levels. One save follows all five
        // checks.
        CheckAchievements(Achievements.FlyingHigh);
        CheckAchievements(Achievements.SuperFox);
        CheckAchievements(Achievements.BonusLevel);
        CheckAchievements(Achievements.HaveMercy);
        CheckAchievements(Achievements.DrinkUp);
        CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
    }

    public void CheckOnGameEnd()
    {
        // Boss 4 is set directly, without CheckBoss's range test. Victory and dontUseDrugs both
        // need StoryProgress to be 20.
        m_bossID = 4;
        CheckAchievements(Achievements.AMadRun);
        CheckAchievements(Achievements.dontUseDrugs);
        CheckAchievements(Achievements.Victory);
        CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
    }


    public void AddListener(UnityAction<bool, Achievements> listener)
    {
        // The event is created on the first registration.
        if (m_AchievementEvent == null)
        {
            m_AchievementEvent = new AchievementEvent();
        }

        m_AchievementEvent.AddListener(listener);
    }

    public void RemoveListener(UnityAction<bool, Achievements> listener)
    {
        // With nothing registered there is nothing to remove.
        if (m_AchievementEvent == null)
        {
            return;
        }

        m_AchievementEvent.RemoveListener(listener);
    }

    private bool IsBonusLvL()
    {
        // A null level info counts as not a bonus level.
        CDralaviaLevelInfo lvlInfo = CDralaviaGameManager.GetInstance().GetLevelInfo();
        return (lvlInfo != null && (lvlInfo.LevelName == "1-4" ||
                                    lvlInfo.LevelName == "2-4" ||
                                    lvlInfo.LevelName == "3-4" ||
                                    lvlInfo.LevelName == "4-4"));
    }
}
