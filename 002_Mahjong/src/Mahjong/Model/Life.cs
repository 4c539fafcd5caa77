/*
 * Describes one lives item: fixed id, product key, code name, type and two price numbers, plus a
 * settable availability flag; LifesCollection looks items up by code name, id and price fields.
 */
namespace Mahjong.Model
{
    public class Life
    {
        public bool Available
        {
            get { return available; }
            set { available = value; }
        }

        /// <summary>
        /// enable and available are true when the caller omits them.
        /// </summary>
        public Life(int id, string key, string codeName, LifeType lifeType, int priceCount, int priceValue, bool enable = true, bool available = true)
        {
            this.id = id;
            this.key = key;
            this.codeName = codeName;
            this.lifeType = lifeType;
            this.priceCount = priceCount;
            this.priceValue = priceValue;
            this.enable = enable;
            this.available = available;
        }

        #region Constructor
        public readonly int id;
        public readonly string key;
        public readonly string codeName;
        public readonly bool enable;
        public readonly float size;
        public readonly int priceCount;
        public readonly int priceValue;
        public readonly LifeType lifeType;

        bool available;
        int used;
        #endregion
    }
}
