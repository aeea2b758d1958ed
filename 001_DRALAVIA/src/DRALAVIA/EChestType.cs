namespace DRALAVIA
{
    /// <summary>
    /// What a TreasureChest drops when it is opened.
    /// </summary>
    public enum EChestType
    {
        Gold,
        Bottle,
        GrindStone,
        Ghost
    }
}
