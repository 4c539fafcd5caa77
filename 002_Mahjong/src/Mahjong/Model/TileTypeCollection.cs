/*
 * Turns a level's tile description into the list of TileType objects that level uses. The
 * description is either a string of comma-separated counts, parsed lazily on the first GetTiles,
 * or an int array built at once; entry i with count c adds the first c tiles of group i + 1. The
 * built array is cached and dropped whenever the time or wild flag changes, so the next GetTiles
 * rebuilds it with or without those extra tiles.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mahjong.Model
{
    public class TileTypeCollection
    {
        public bool UseGoldTiles { get; set; }

        public bool UseTimeTiles
        {
            get
            {
                return useTimeTiles;
            }
            set
            {
                // Only a real change clears the cache, so setting the same value keeps the built
                // array.
                if (useTimeTiles != value)
                {
                    useTimeTiles = value;
                    tileTypeArray = null;
                }
            }
        }

        public bool UseWildTiles
        {
            get
            {
                return useWildTiles;
            }
            set
            {
                if (useWildTiles != value)
                {
                    useWildTiles = value;
                    tileTypeArray = null;
                }
            }
        }

        public TileTypeCollection(string initString)
        {
            this.initString = initString;
        }

        public TileTypeCollection(int[] arrayTiles)
        {
            // Built immediately with both flags off; setting a flag later forces a rebuild from
            // the same counts.
            this.arrayTiles = arrayTiles;
            this.tileTypeArray = CreateTileTypeArray(arrayTiles);
        }


        internal TileType[] GetTiles()
        {
            // Builds on first use or after a flag change cleared the cache.
            return tileTypeArray ?? (tileTypeArray = CreateTileTypeArray());
        }


        TileType[] CreateTileTypeArray()
        {
            // An int array given to the constructor takes precedence over the string.
            var tileCounts = arrayTiles ?? CreateInitArray(initString);
            return CreateTileTypeArray(tileCounts);
        }

        TileType[] CreateTileTypeArray(int[] tileCounts)
        {
            var list = new List<TileType>(TileType.TilesDict.Count);

            for (int i = 0; i < tileCounts.Length; i++)
            {
                int countTilesOfValue;
                if ((countTilesOfValue = tileCounts[i]) <= 0)
                    continue;
                for (int k = 0; k < countTilesOfValue; ++k)
                {
                    // Ids are group * 10 + k, so counts '3,0,2' give ids 10, 11, 12, 30, 31; a
                    // count larger than the ids defined for that group (nine for groups 1 to 3)
                    // makes the dictionary lookup throw.
                    list.Add(TileType.TilesDict[(i + 1) * 10 + k]);
                }
            }

            // Each enabled special tile is added once, after all regular tiles.
            if (useTimeTiles)
                list.Add(TileType.TimeTile);
            if (useWildTiles)
                list.Add(TileType.WildTile);

            return list.ToArray();
        }

        int[] CreateInitArray(string initString)
        {
            var parts = initString.Split(',');
            var result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Each part must parse as an int, or int.Parse throws.
                result[i] = int.Parse(parts[i]);
            }
            return result;
        }
        #region OLD TileType Refills

        static void FillTileTypeArray(int[] tileIndex, List<TileType> result)
        {
            for (int iIndex = 0; iIndex < tileIndex.Length; iIndex++)
            {
                int tileNameID = tileIndex[iIndex];
                // A negative entry selects a whole group: -4 adds every tile whose Group is 4; any
                // other entry is a single tile id.
                if (tileNameID < 0)
                {
                    foreach (var tile in TileType.TilesArray)
                    {
                        if (tile.Group == tileNameID * -1)
                        {
                            result.Add(tile);
                        }
                    }
                }
                else
                {
                    result.Add(TileType.TilesDict[tileNameID]);

                }
            }
        }
        #endregion

        bool useTimeTiles;

        bool useWildTiles;

        TileType[] tileTypeArray;

        string initString;

        int[] arrayTiles;
    }
}
