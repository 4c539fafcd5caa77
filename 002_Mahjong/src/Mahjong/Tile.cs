namespace Mahjong
{
    /// <summary>
    /// One tile of a board. The id is its index in the level's points and stays the same for the tile's
    /// life; the kind changes when the board is scrambled.
    /// </summary>
    public class Tile
    {
        public readonly int x, y, z, id;

        public TileType Type { get; set; }

        /// <summary>
        /// Free to play; kept up to date by the field after every change.
        /// </summary>
        public bool IsCanMove { get; set; }

        public Tile(int id, Point point, TileType type)
        {
            this.id = id;
            x = point.X;
            y = point.Y;
            z = point.Z;
            Type = type;
        }

        public bool Check(Tile tile)
        {
            return tile != null && tile.id == id;
        }

        public Point GetPoint()
        {
            return new Point(x, y, z);
        }
    }
}
