/*
 * Defines the fixed set of tile kinds and a lookup from id to kind. Each kind is created once in
 * the static TilesArray, and its private constructor registers it in a shared dictionary, so
 * TilesDict is filled as a side effect of building that array and every id must be unique. The
 * gold, wild and time tiles are also captured in named static fields while the array is built.
 * TileTypeCollection reads kinds by id as group * 10 + position.
 */
using System.Collections.Generic;

namespace Mahjong
{
    public class TileType
    {
        #region Accessors

        public int Id
        {
            get { return id; }
        }

        public int Category
        {
            get { return category; }
        }

        public int Group
        {
            get
            {
                return group;
            }
        }

        public int Tile
        {
            get
            {
                return tile;
            }
        }

        public int Species
        {
            get
            {
                return species;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
        }

        public bool Wild
        {
            get
            {
                return wild;
            }
        }

        public bool Gold
        {
            get
            {
                return gold;
            }
        }

        public string Name
        {
            // Four parts joined by dashes; id 61 gives '3-6-1-2'.
            get { return category + "-" + group + "-" + tile + "-" + species; }
        }

        public static Dictionary<int, TileType[]> GroupDict;

        public static Dictionary<int, TileType> TilesDict { get { return tileTypesDictionary; } }
        #endregion

        public bool Compare(TileType right)
        {
            // Ignores id and species, so ids 60 to 63 (same category, group and tile, different
            // species) compare equal, while 10 and 20 differ by group.
            return tile == right.tile && group == right.group && category == right.category;
        }

        public override string ToString()
        {
            return string.Format("[TileType: Id={0}]", Id);
        }

        #region Constructor
        readonly int id;

        readonly int category;

        readonly int group;

        readonly int tile;

        readonly int species;

        readonly string title;

        readonly bool wild;

        readonly bool gold;

        static Dictionary<int, TileType> tileTypesDictionary;
        #endregion
        /// <summary>
        /// Static field initializers run in textual order, so this array is built before the named
        /// tile fields declared below; those fields have no initializer of their own, so the values
        /// assigned here stay.
        /// </summary>
        public static readonly TileType[] TilesArray =
        {
            GoldTile  = new TileType(0,  0, 0, 0, false,  true, string.Empty),
            new TileType(10, 1, 1, 0, false, false, string.Empty),
            new TileType(11, 1, 2, 0, false, false, string.Empty),
            new TileType(12, 1, 3, 0, false, false, string.Empty),
            new TileType(13, 1, 4, 0, false, false, string.Empty),
            new TileType(14, 1, 5, 0, false, false, string.Empty),
            new TileType(15, 1, 6, 0, false, false, string.Empty),
            new TileType(16, 1, 7, 0, false, false, string.Empty),
            new TileType(17, 1, 8, 0, false, false, string.Empty),
            new TileType(18, 1, 9, 0, false, false, string.Empty),
            new TileType(20, 1, 1, 0, false, false, string.Empty),
            new TileType(21, 1, 2, 0, false, false, string.Empty),
            new TileType(22, 1, 3, 0, false, false, string.Empty),
            new TileType(23, 1, 4, 0, false, false, string.Empty),
            new TileType(24, 1, 5, 0, false, false, string.Empty),
            new TileType(25, 1, 6, 0, false, false, string.Empty),
            new TileType(26, 1, 7, 0, false, false, string.Empty),
            new TileType(27, 1, 8, 0, false, false, string.Empty),
            new TileType(28, 1, 9, 0, false, false, string.Empty),
            new TileType(30, 1, 1, 0, false, false, string.Empty),
            new TileType(31, 1, 2, 0, false, false, string.Empty),
            new TileType(32, 1, 3, 0, false, false, string.Empty),
            new TileType(33, 1, 4, 0, false, false, string.Empty),
            new TileType(34, 1, 5, 0, false, false, string.Empty),
            new TileType(35, 1, 6, 0, false, false, string.Empty),
            new TileType(36, 1, 7, 0, false, false, string.Empty),
            new TileType(37, 1, 8, 0, false, false, string.Empty),
            new TileType(38, 1, 9, 0, false, false, string.Empty),
            new TileType(40, 2, 1, 0, false, false, string.Empty),
            new TileType(41, 2, 2, 0, false, false, string.Empty),
            new TileType(42, 2, 3, 0, false, false, string.Empty),
            new TileType(43, 2, 4, 0, false, false, string.Empty),
            new TileType(50, 2, 1, 0, false, false, string.Empty),
            new TileType(51, 2, 2, 0, false, false, string.Empty),
            new TileType(52, 2, 3, 0, false, false, string.Empty),
            new TileType(60, 3, 1, 1, false, false, string.Empty),
            new TileType(61, 3, 1, 2, false, false, string.Empty),
            new TileType(62, 3, 1, 3, false, false, string.Empty),
            new TileType(63, 3, 1, 4, false, false, string.Empty),
            new TileType(70, 3, 1, 1, false, false, string.Empty),
            new TileType(71, 3, 1, 2, false, false, string.Empty),
            new TileType(72, 3, 1, 3, false, false, string.Empty),
            new TileType(73, 3, 1, 4, false, false, string.Empty),
            WildTile = new TileType(80, 4, 1, 1, true, false, "Wild tile"),
            TimeTile = new TileType(90, 5, 1, 1, false, false, "Time tile")
        };

        /// <summary>
        /// Assigned inside the TilesArray initializer rather than here.
        /// </summary>
        public static readonly TileType GoldTile, TimeTile, WildTile;

        TileType(int id, int category, int tile, int species, bool wild, bool gold, string title)
        {
            this.id = id;
            this.category = category;
            // Group is the id's tens digit, so id 43 is in group 4 and ids 10 to 18 form group 1.
            this.group = id / 10;
            this.tile = tile;
            this.species = species;
            this.wild = wild;
            this.gold = gold;
            this.title = title;
            // The dictionary field has no initializer, so the first tile constructed creates it.
            if (tileTypesDictionary == null)
            {
                tileTypesDictionary = new Dictionary<int, TileType>();
            }
            // Dictionary.Add throws on a repeated id, so a duplicate entry in TilesArray makes
            // type initialization fail.
            tileTypesDictionary.Add(id, this);
        }
    }
}
