/// <summary>
/// How rare a character is. The first four are unlock tiers in order (EndOfRound indexes its
/// chance and unlock-count arrays by them); HIDDEN ones are never offered and NON_UNLOCKABLE ones
/// only come from challenge mode.
/// </summary>
public enum RarityLevel
{
    COMMON = 0,
    UNCOMMON = 1,
    RARE = 2,
    EPIC = 3,
    HIDDEN,
    NON_UNLOCKABLE
}
