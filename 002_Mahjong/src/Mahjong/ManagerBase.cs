using Mahjong.Model;

namespace Mahjong
{
    /// <summary>
    /// What the solo and the online manager share: the level, its map and the board built from them.
    /// </summary>
    public class ManagerBase
    {
        protected Field field;
        protected GameLevel gameLevel;
        protected GameMap gameMap;

        public Field Field
        {
            get { return field; }
        }

        /// <summary>
        /// The share of the level's points already cleared: 30 tiles left of 120 gives 0.75.
        /// </summary>
        public float Completeness
        {
            get { return 1f - (float)field.CountTileInField / gameLevel.Points.Length; }
        }

        /// <summary>
        /// Deals the level's kinds in pairs over its points, in order and round again when the points
        /// outnumber them; a gold tile, when given, takes the first pair. Scramble mixes them after.
        /// </summary>
        protected void InitializationInternal(TileType goldTile)
        {
            TileType[] types = gameLevel.CollectionTile.GetTiles();
            Point[] points = gameLevel.Points;
            var tiles = new Tile[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                tiles[i] = new Tile(i, points[i], goldTile != null && i < 2 ? goldTile : types[i / 2 % types.Length]);
            }
            field = new Field(tiles);
        }
    }
}
