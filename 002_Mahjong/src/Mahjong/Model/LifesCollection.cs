/*
 * Holds the fixed table of lives items and offers lookups by position, id, code name and price
 * fields, plus a selected position. Its saved state is only a string: Recovery keeps the first
 * string it receives and Snapshot returns it unchanged, so the table itself is never rebuilt from
 * saved data.
 */
namespace Mahjong.Model
{
    public class LifesCollection : IModelData
    {
        public int Length
        {
            get { return lifes.Length; }
        }

        public Life this[int index]
        {
            get { return lifes[index]; }
            private set { lifes[index] = value; }
        }

        public Life this[string key]
        {
            // Matches on codeName, not on key, and returns null when nothing matches.
            get
            {
                int index = FindItemByName(key);
                if (index < 0) return null;
                return lifes[index];
            }
        }

        public int SelectIndex
        { get { return selectIndex; } set { selectIndex = value; } }

        /// <summary>
        /// Reads the item at SelectIndex, which starts at 0, the first entry.
        /// </summary>
        public Life Select { get { return lifes[selectIndex]; } }

        int selectIndex;

        public void Recovery(string base64string)
        {
            // Only the first call is kept; later strings are ignored.
            if (lifesInit == false)
            {
                recovery = base64string;
                lifesInit = true;
            }
        }

        public string Snapshot()
        {
            // Before Recovery this returns the value set by the constructor.
            return recovery;
        }

        public Life GetLife(int lifeID)
        {
            for (int i = 0; i < lifes.Length; i++)
            {
                if (lifes[i].id == lifeID)
                    return lifes[i];
            }
            return null;
        }

        public int FindLifeByPriceValue(int priceValue)
        {
            // Linear search that returns the position, not the id, of the first match.
            for (int i = 0; i < lifes.Length; i++)
            {
                if (lifes[i].priceValue == priceValue)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first match or -1.
        /// </summary>
        public int FindLifeByPriceCount(int priceCount)
        {
            for (int i = 0; i < lifes.Length; i++)
            {
                // Three items share priceCount 1 (ids 0 to 2), so searching for 1 returns position
                // 0.
                if (lifes[i].priceCount == priceCount)
                    return i;
            }
            return -1;
        }

        public int FindItemByName(string key)
        {
            for (int i = 0; i < lifes.Length; i++)
            {
                if (lifes[i].codeName == key)
                    return i;
            }
            return -1;
        }

        #region Construct
        public const string KeyForSave = "snapshot_for_boosters";
        public const bool SecureDate = true;
        //base data life
        Life[] lifes = new Life[]
        {

            new Life(0 ,     null                          , "recoveryLifes"   ,LifeType.Recovery  , 1 , 5     ),
            new Life(1 ,     "YOUR_ADD_LIFE_PRODUCT_ID"    , "addMaxLifes"     ,LifeType.AddMax    , 1 , 1     ),
            new Life(2 ,     null                          , "InfinityDay"     ,LifeType.Infinity  , 1 , 100   ),
            new Life(3 ,     null                          , "InfinityWeek"    ,LifeType.Infinity  , 7 , 500   ),
            new Life(4 ,     null                          , "InfinityMonth"   ,LifeType.Infinity  , 30, 1000  ),
        };

        public LifesCollection()
        {
            recovery = "lifes";
        }

        bool lifesInit;
        string recovery;


        #endregion
    }
}
