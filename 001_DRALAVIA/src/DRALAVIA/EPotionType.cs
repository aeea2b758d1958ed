namespace DRALAVIA
{
    /// <summary>
    /// Content of a bottle. Stored as a byte in the save data; None is an empty bottle.
    /// </summary>
    public enum EPotionType
    {
        None,
        Comet,
        Fire,
        Ice,
        Nightmare,
        Spirit,
        Tendril,
        Thunder,
        Tornado,
        Water
    }
}
