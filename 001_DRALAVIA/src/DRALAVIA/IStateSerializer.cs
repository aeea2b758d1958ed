namespace DRALAVIA
{
    /// <summary>
    /// An object whose state CDralaviaLevelState captures at a checkpoint and restores when the
    /// player respawns there.
    /// </summary>
    public interface IStateSerializer
    {
        CDralaviaObjectState CaptureState();

        void ResetToState(CDralaviaObjectState State);
    }
}
