/// <summary>
/// Challenge modes. None (0) is the value of a skin that is no challenge reward; the modes start
/// at 1, which EnterChallengeLevel.Init relies on. The name, first letter upper-cased, keys the
/// saved progress, so renaming a value loses it.
/// </summary>
public enum challengeTypes
{
    None = 0,
    FloorIsLava = 1,
    Christmas = 2
}
