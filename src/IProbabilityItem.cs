/// <summary>
/// An entry of a weighted random pick (see EdUtils.GetWeightedRandomItem). The chances are
/// weights: they need not add up to 1 or 100.
/// </summary>
public interface IProbabilityItem
{
    float PercentageChance { get; }
}
