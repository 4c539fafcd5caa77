/*
 * Wraps one RoomData reference in the public Room field.
 */
namespace Mahjong.Model
{
    public class OnlineValues
    {
        public global::RoomData Room;
    }
}
