namespace DRALAVIA
{
    /// <summary>
    /// Saved state for an AI: whether it has died.
    /// </summary>
    public class CSerializedIASAI : CDralaviaObjectState
    {
        public bool Died;
    }
}
