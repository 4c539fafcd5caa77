/*
 * Holds the five boosters the game knows, found by position, code name, id or type, and the one
 * picked for the next level. Snapshot turns each booster's packed int into bytes and base64.
 * Recovery reads such a string back a single time, giving the ints to the boosters in array order.
 * The pick itself is not part of the snapshot.
 */
using System;

namespace Mahjong.Model
{
    /// <summary>
    /// The fixed booster set, the no-booster entry first; snapshots are matched by position, and
    /// the selected booster is the one taken into the next level.
    /// </summary>
    public class BoostersCollection : IModelData
    {
        /// <summary>
        /// Set even when the string is empty, so a later non-empty string is ignored as well.
        /// </summary>
        private bool boostersInit;
        /// <summary>
        /// Starts at 0, the Empty entry, so with no pick the next level takes no booster.
        /// </summary>
        private int selectIndex;

        /// <summary>
        /// The four paid boosters share one price list; the Empty entry has no price list and a
        /// count of 0.
        /// </summary>
        private Booster[] boosters = new Booster[]{
        new Booster(0, "Empty", BoosterType.Empty, enable: true),
        new Booster(1, "TileGold", BoosterType.TileGold, priceList: new PriceList() { { 1, 5 }, { 5, 20 }, { 10, 35 } }, enable: true),
        new Booster(2, "TileTime", BoosterType.TileTime, priceList: new PriceList() { { 1, 5 }, { 5, 20 }, { 10, 35 } }, enable: true),
        new Booster(3, "FactorScore", BoosterType.FactorScore, priceList: new PriceList() { { 1, 5 }, { 5, 20 }, { 10, 35 } }, enable: true),
        new Booster(4, "FactorXP", BoosterType.FactorXP, priceList: new PriceList() { { 1, 5 }, { 5, 20 }, { 10, 35 } }, enable: true)
    };

        public int Length
        {
            get
            {
                return boosters.Length;
            }
        }

        public Booster this[int index]
        {
            get
            {
                return boosters[index];
            }
        }

        /// <summary>
        /// Linear search that returns the first booster whose code name matches, or null.
        /// </summary>
        public Booster this[string codeName]
        {
            get
            {
                for (int i = 0; i < boosters.Length; i++)
                {
                    if (boosters[i].codeName == codeName)
                        return boosters[i];
                }

                return null;
            }
        }

        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }
        }

        public Booster Select
        {
            get
            {
                return boosters[selectIndex];
            }
        }

        /// <summary>
        /// Selects the booster when it can be used: the no-booster entry always, the others while
        /// their count is above 0.
        /// </summary>
        public bool TrySelect(Booster booster)
        {
            // Booster does not override Equals, so only the instances in this array are found;
            // another object with the same id gives -1.
            int index = Array.IndexOf(boosters, booster);

            // For example, TileGold with a count of 0 returns false and leaves the pick unchanged.
            if (index < 0 || !(booster.isEmpty || booster.Count > 0))
                return false;

            selectIndex = index;
            return true;
        }

        /// <summary>
        /// Only the first call has any effect; an empty string keeps the defaults.
        /// </summary>
        public void Recovery(string base64string)
        {
            if (!boostersInit)
            {
                if (base64string.Length > 0)
                {
                    int[] snapshots = UtilsLibrary.Tools.Convert.ArrayByteToInt(Convert.FromBase64String(base64string));

                    // The loop stops at the shorter of the two lengths: missing ints leave the
                    // last boosters at their defaults, and extra ints are ignored.
                    for (int i = 0; i < snapshots.Length && i < boosters.Length; i++)
                        boosters[i].Recovery(snapshots[i]);
                }

                boostersInit = true;
            }
        }

        public string Snapshot()
        {
            int[] values = new int[Length];

            for (int i = 0; i < values.Length; i++)
                values[i] = boosters[i].Snapshot();

            // Only counts and enable flags are written here; selectIndex is left out.
            return Convert.ToBase64String(UtilsLibrary.Tools.Convert.ArrayIntToByte(values));
        }

        /// <summary>
        /// Returns the first booster with that id, or null when none has it.
        /// </summary>
        public Booster GetBooster(int id)
        {
            for (int i = 0; i < boosters.Length; i++)
            {
                if (boosters[i].id == id)
                    return boosters[i];
            }

            return null;
        }

        /// <summary>
        /// Returns the first booster of that type, or null when none has it.
        /// </summary>
        public Booster GetBooster(BoosterType boosterType)
        {
            for (int i = 0; i < boosters.Length; i++)
            {
                if (boosters[i].boosterType == boosterType)
                    return boosters[i];
            }

            return null;
        }
    }
}
