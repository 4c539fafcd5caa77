/*
 * Seven totem kinds, valued 0 to 6 in declared order.
 */
namespace Mahjong.Model
{
    public enum TotemType
    {
        Undo,
        Hint,
        Scramble,
        Autorun,
        TimeSlow,
        TimeStop,
        TimeAdd
    }
}
