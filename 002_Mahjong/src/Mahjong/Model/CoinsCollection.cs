/*
 * Lists the four coin packs for sale in id order. Length and the indexer only read a private
 * array, which callers cannot replace.
 */
namespace Mahjong.Model
{
    /// <summary>
    /// Fixed catalogue of coin packs.
    /// </summary>
    public class CoinsCollection
    {
        public int Length
        {
            get { return coins.Length; }
        }

        /// <summary>
        /// Valid indexes run from 0 to Length-1; any other index makes the array throw
        /// IndexOutOfRangeException.
        /// </summary>
        public Coin this[int index]
        {
            get { return coins[index]; }
        }

        #region Construct
        //base data coin
        Coin[] coins = new Coin[]
        {
            new Coin(0 ,     "coins_100"     , 100   , 1     ),
            new Coin(1 ,     "coins_300"     , 300   , 2     ),
            new Coin(2 ,     "coins_1000"    , 1000  , 5     ),
            new Coin(3 ,     "coins_3000"    , 3000  , 10    ),
        };
        #endregion
    }
}
