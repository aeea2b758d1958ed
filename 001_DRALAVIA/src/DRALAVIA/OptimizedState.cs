namespace DRALAVIA
{
    /// <summary>
    /// How far an enemy is switched off to save work: None runs it normally, Hide means it is out
    /// of view, and a dying enemy is then removed at once.
    /// </summary>
    public enum OptimizedState
    {
        None,
        Hide
    }
}
