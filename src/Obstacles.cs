/// <summary>
/// Obstacle kinds. The value is the index into ObstacleManager's prefab array, so that array must
/// list its prefabs in this order.
/// </summary>
public enum Obstacles
{
    JumpingFish,
    JumpingCroc,
    Fireball,
    AcidFireball,
    RollingRock,
    Porcupine,
    Eagle,
    FallingCrystal,
    FallingRock,
    Dragon,
    AcidDragon
}
