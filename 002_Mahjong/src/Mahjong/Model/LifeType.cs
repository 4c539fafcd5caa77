/*
 * Three life kinds: Recovery is 0, AddMax 1, Infinity 2.
 */
namespace Mahjong.Model
{
    public enum LifeType
    {
        Recovery,
        AddMax,
        Infinity
    }
}
