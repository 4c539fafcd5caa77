/*
 * Two tiles held as one play, set only in the constructor; neither is checked for null.
 */
namespace Mahjong
{
    public class TilePair
    {
        public Tile TileA { get; private set; }
        public Tile TileB { get; private set; }

        public TilePair(Tile tileA, Tile tileB)
        {
            TileA = tileA;
            TileB = tileB;
        }
    }
}
