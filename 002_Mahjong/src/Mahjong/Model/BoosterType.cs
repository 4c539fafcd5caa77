namespace Mahjong.Model
{
    /// <summary>
    /// Kinds of booster; NONE and Empty both name the entry that is no booster.
    /// </summary>
    public enum BoosterType
    {
        Empty,
        NONE = Empty,
        TileGold,
        TileTime,
        FactorScore,
        FactorXP
    }
}
