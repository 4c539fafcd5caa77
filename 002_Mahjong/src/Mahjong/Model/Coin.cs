namespace Mahjong.Model
{
    /// <summary>
    /// One coin pack sold through billing: priceCount coins for priceValue; codeName is the
    /// product id.
    /// </summary>
    public class Coin
    {
        public Coin(int id, string codeName, int priceCount, int priceValue)
        {
            this.id = id;
            this.codeName = codeName;
            this.priceCount = priceCount;
            this.priceValue = priceValue;
        }

        #region Constructor
        public readonly int id;
        public readonly string codeName;
        public readonly int priceCount;
        public readonly int priceValue;
        #endregion
    }
}
