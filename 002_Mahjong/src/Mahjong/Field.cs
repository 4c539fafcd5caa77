using System;
using System.Collections.Generic;

namespace Mahjong
{
    /// <summary>
    /// The board. A tile covers two steps of X and of Y; it is free when no tile of a higher layer
    /// overlaps it and its left or its right side is open on its own layer. Tiles is keyed 0..Count-1
    /// in the order of the level's points and is rebuilt after every change.
    /// </summary>
    public class Field
    {
        readonly Tile[] all;
        readonly bool[] inField;

        public Dictionary<int, Tile> Tiles { get; private set; }

        /// <summary>
        /// The removed tiles, the last one on top; Undo takes them back one by one.
        /// </summary>
        public Stack<Tile> RemovedTiles { get; private set; }

        /// <summary>
        /// The time tiles matched since the last mismatch.
        /// </summary>
        public List<Tile> TimeList { get; private set; }

        public int CountTileInField
        {
            get { return Tiles.Count; }
        }

        public Field(Tile[] tiles)
        {
            all = tiles;
            inField = new bool[tiles.Length];
            for (int i = 0; i < inField.Length; i++)
            {
                inField[i] = true;
            }
            Tiles = new Dictionary<int, Tile>(tiles.Length);
            RemovedTiles = new Stack<Tile>();
            TimeList = new List<Tile>();
            Refresh();
        }

        /// <summary>
        /// The key of the tile at that point, or -1 when no tile is there.
        /// </summary>
        public int CalcTileIndex(Point point)
        {
            foreach (var pair in Tiles)
            {
                if (pair.Value.x == point.X && pair.Value.y == point.Y && pair.Value.z == point.Z)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        public bool CanMove(Tile tile)
        {
            bool left = false, right = false;
            foreach (Tile other in Tiles.Values)
            {
                if (Math.Abs(other.y - tile.y) >= 2)
                {
                    continue;
                }
                if (other.z > tile.z && Math.Abs(other.x - tile.x) < 2)
                {
                    return false;
                }
                if (other.z == tile.z)
                {
                    left |= other.x == tile.x - 2;
                    right |= other.x == tile.x + 2;
                }
            }
            return !(left && right);
        }

        /// <summary>
        /// Recomputes every tile's IsCanMove and tells whether a move exists.
        /// </summary>
        public bool CanMoves()
        {
            foreach (Tile tile in Tiles.Values)
            {
                tile.IsCanMove = CanMove(tile);
            }
            return GetHint() != null;
        }

        public TilePair GetHint()
        {
            var free = new List<Tile>();
            foreach (Tile tile in Tiles.Values)
            {
                if (tile.IsCanMove)
                {
                    free.Add(tile);
                }
            }
            for (int a = 0; a < free.Count; a++)
            {
                for (int b = a + 1; b < free.Count; b++)
                {
                    if (Match(free[a], free[b]))
                    {
                        return new TilePair(free[a], free[b]);
                    }
                }
            }
            return null;
        }

        public bool Match(Tile tileA, Tile tileB)
        {
            return tileA.Type.Wild || tileB.Type.Wild || tileA.Type.Compare(tileB.Type);
        }

        public PlayResult Play(Tile tileA, Tile tileB)
        {
            if (tileA == tileB || !CanMove(tileA) || !CanMove(tileB))
            {
                return 0;
            }
            if (!Match(tileA, tileB))
            {
                return PlayResult.DifferentTypes;
            }
            Remove(tileA);
            Remove(tileB);
            if (tileA.Type == TileType.TimeTile)
            {
                TimeList.Add(tileA);
            }
            if (tileB.Type == TileType.TimeTile)
            {
                TimeList.Add(tileB);
            }
            return Refresh();
        }

        /// <summary>
        /// Puts the last removed tile back and returns it.
        /// </summary>
        public Tile Undo()
        {
            Tile tile = RemovedTiles.Pop();
            inField[tile.id] = true;
            Refresh();
            return tile;
        }

        /// <summary>
        /// Takes the pair off the board, as a play would, whether its tiles are free or not.
        /// </summary>
        public void RemovePairTop(TilePair pair)
        {
            Remove(pair.TileA);
            Remove(pair.TileB);
            Refresh();
        }

        public PlayResult Scramble()
        {
            return Scramble(Utils.RandomValue.Next());
        }

        /// <summary>
        /// Deals the kinds of the tiles on the board anew; the same board and seed give the same deal.
        /// </summary>
        public PlayResult Scramble(int seed)
        {
            var random = new Random(seed);
            var tiles = new List<Tile>(Tiles.Values);
            for (int i = tiles.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                TileType type = tiles[i].Type;
                tiles[i].Type = tiles[j].Type;
                tiles[j].Type = type;
            }
            return Refresh();
        }

        void Remove(Tile tile)
        {
            inField[tile.id] = false;
            RemovedTiles.Push(tile);
        }

        PlayResult Refresh()
        {
            Tiles.Clear();
            foreach (Tile tile in all)
            {
                if (inField[tile.id])
                {
                    Tiles.Add(Tiles.Count, tile);
                }
            }
            if (Tiles.Count == 0)
            {
                return PlayResult.ValidMove | PlayResult.Won;
            }
            return CanMoves() ? PlayResult.ValidMove : PlayResult.ValidMove | PlayResult.TileNotFound;
        }
    }
}
