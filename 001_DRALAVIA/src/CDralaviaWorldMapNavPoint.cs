using UnityEngine;

/// <summary>
/// A point on the world map. The stick direction m_direction walks on to m_secondPoint along the
/// m_secondPointNav waypoints, m_backDirection walks back to m_firstPoint along m_firstPointNav.
/// A point can be walked to only while it is available: the first level of a season opens with
/// the story, any other level when the level before it is completed.
/// </summary>
public class CDralaviaWorldMapNavPoint : MonoBehaviour
{
    public enum MoveToNext
    {
        Left,
        Right,
        Up,
        Down,
        LeftDown,
        LeftUp,
        RightDown,
        RightUp,
        HubArea
    }

    public MoveToNext m_direction;
    public MoveToNext m_backDirection;

    public Transform m_firstPoint;
    public Transform m_secondPoint;
    public Transform[] m_firstPointNav;
    public Transform[] m_secondPointNav;

    /// <summary>
    /// Set in the scene for points that are always open; Awake also opens the unlocked ones.
    /// </summary>
    public bool m_available;
    public bool m_isBonusLvl;

    /// <summary>
    /// Empty on points that load no level.
    /// </summary>
    public string m_levelName = string.Empty;
    /// <summary>
    /// Text id of the level name, as a number.
    /// </summary>
    public string m_visibleName = string.Empty;

    void Awake()
    {
        m_available = m_available || DRALAVIA.CDralaviaGameManager.GetInstance().m_unlockAllLvl || LevelCompled(name) || IsUnlocked();
    }

    /// <summary>
    /// Boss levels ("n-3") and bonus levels can be played again after completion only once the
    /// last treeling is planted; a bonus level also needs all ten seeds of its season.
    /// </summary>
    public bool CanStartLevel()
    {
        if (!m_available)
        {
            return false;
        }

        if (m_isBonusLvl)
        {
            return DRALAVIA.CDralaviaGameManager.GetInstance().CanStartBossBonusLvl(name) && DRALAVIA.CDralaviaGameManager.GetInstance().GetCollectedSeedsInSeason(name.Substring(0, 1)) >= 10;
        }

        if (name.EndsWith("-3"))
        {
            return DRALAVIA.CDralaviaGameManager.GetInstance().CanStartBossBonusLvl(name);
        }

        return true;
    }

    /// <summary>
    /// Reads the saved level info without claiming a free entry for an unknown name.
    /// </summary>
    public bool LevelCompled(string _pointName)
    {
        foreach (DRALAVIA.CDralaviaLevelInfo levelInfo in DRALAVIA.CDralaviaGameDataManager.Instance.LevelInfos)
        {
            if (levelInfo.LevelName == _pointName)
            {
                return levelInfo.LevelCompleted;
            }
        }
        return false;
    }

    /// <summary>
    /// "1-1" opens once the season tree has been visited, "n-1" with the treeling of the season
    /// before, "n-m" when "n-(m-1)" is completed. Points not named "season-level" stay as set.
    /// </summary>
    bool IsUnlocked()
    {
        string[] parts = name.Split('-');
        int season;
        int level;
        if (parts.Length != 2 || !int.TryParse(parts[0], out season) || !int.TryParse(parts[1], out level) || season < 1)
        {
            return false;
        }

        if (level > 1)
        {
            return LevelCompled(season + "-" + (level - 1));
        }

        if (season == 1)
        {
            return DRALAVIA.CDralaviaGameDataManager.Instance.StoryProgress > 0;
        }

        return DRALAVIA.CDralaviaGameDataManager.Instance.PlantTreelings[season - 2];
    }
}
