/// <summary>
/// Boss-fight milestones passed to CDralaviaAchievementManager.CheckBoss as the boss index of the
/// "without help" check; NoDeath is the frog, boss 0.
/// </summary>
public enum BossFightProgress
{
    NoDeath = 0
}
