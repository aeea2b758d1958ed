namespace DRALAVIA
{
    /// <summary>
    /// A season switch a CDralaviaSeasonObject has put off until the player is in range; None
    /// means no switch is waiting.
    /// </summary>
    public enum SeasonRequest
    {
        None = 0,
        SeasonA,
        SeasonB
    }
}
