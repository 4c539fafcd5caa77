/*
 * Holds one booster's fixed catalogue data with its owned count and enable flag. Add and Get
 * change the count. Snapshot and Recovery pack the count and the flag into one int, so the
 * collection can save every booster together.
 */
using System;

namespace Mahjong.Model
{
    /// <summary>
    /// Booster taken into a level; its count is kept XORed with a fresh random key on every write,
    /// as Totem does.
    /// </summary>
    public class Booster
    {
        public readonly int id;
        public readonly string codeName;
        public readonly BoosterType boosterType;
        public readonly PriceList priceList;
        public readonly bool isEmpty;

        private bool enable;
        private int countSafe;
        private int countKey;

        /// <summary>
        /// Taken from Utils.RandomValue in the constructor; every write to Count draws one value
        /// from it.
        /// </summary>
        private System.Random random;

        public Booster(int id, string codeName, BoosterType boosterType, PriceList priceList = null, int count = 0, bool enable = false)
        {
            random = Utils.RandomValue;
            // random must already be set here, because the Count setter calls random.Next; moving
            // this line above the assignment would throw a NullReferenceException.
            Count = count;
            this.id = id;
            this.codeName = codeName;
            this.boosterType = boosterType;
            this.priceList = priceList;
            this.enable = enable;
            isEmpty = boosterType == BoosterType.Empty;
        }

        public bool Enable
        {
            get
            {
                return enable;
            }

            set
            {
                enable = value;
            }
        }

        public int Count
        {
            set
            {
                // The key changes on every write, even when the value does not; reading XORs it
                // back, as in value 5 with key 12, stored 9, and 9 ^ 12 = 5.
                countKey = random.Next();
                countSafe = value ^ countKey;
            }

            get
            {
                return countSafe ^ countKey;
            }
        }

        public void Add(int count)
        {
            Count += count;
        }

        public void Get()
        {
            // With a count of 0 the count stays as it is; the error is reported and then thrown.
            if (Count > 0)
            {
                Count--;
            }
            else
            {
                string message = "Trying to get inaccessible boosters";
                GameExceptionEvents.Send("DecBoosters", message);
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Count in the high bits and enable in bit 0, as Totem packs it.
        /// </summary>
        public int Snapshot()
        {
            // Count 3 and enabled give 3 << 8 = 768, then 768 | 1 = 769.
            return Count << 8 | (enable ? 1 : 0);
        }

        public void Recovery(int snapshot)
        {
            enable = (snapshot & 1) > 0;
            // 769 >> 8 = 3 restores the count, and bit 0 of 769 restores enable as true.
            Count = snapshot >> 8;
        }
    }
}
