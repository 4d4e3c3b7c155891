namespace Stats
{
    /// <summary>
    /// How a platform reacts once landed on: it stays, shakes and drops, or rocks and tips over.
    /// </summary>
    public enum groundType
    {
        NORMAL,
        FALLING,
        TIPPING
    }
}
