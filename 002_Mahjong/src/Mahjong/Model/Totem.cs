/*
 * Models one totem type whose count is kept masked in memory. The count is stored XOR-ed with a
 * random key that is replaced on every write, and Snapshot and Recovery pack the count and enabled
 * flag into one int for saving.
 */
using System;
using Tools = UtilsLibrary.Tools;

namespace Mahjong.Model
{
    public class Totem
    {
        public readonly int id;
        public readonly float power;
        public readonly TotemType totemType;
        public readonly string codeName;
        public readonly PriceList priceList;

        private bool enable;
        private int countSafe;
        private int countKey;

        private System.Random random;

        public Totem(int id, string codeName, TotemType totemType, PriceList priceList = null, float power = 0, int count = 0, bool enable = false)
        {
            random = Utils.RandomValue;
            // Set through the property so the masked field and its key start out consistent.
            Count = count;
            this.id = id;
            this.totemType = totemType;
            this.power = power;
            this.codeName = codeName;
            this.enable = enable;
            this.priceList = priceList;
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
                // A fresh key on each write means the stored field changes even when the value
                // does not.
                countKey = random.Next();
                countSafe = value ^ countKey;
            }

            get
            {
                return countSafe ^ countKey;
            }
        }

        public bool Available
        {
            get
            {
                return Count > 0;
            }
        }

        public void Add(int count)
        {
            // Reads, adds and writes back, so the key is renewed.
            Count += count;
        }

        public void Get()
        {
            if (Count > 0)
            {
                Count--;
            }
            else
            {
                string message = "Trying to get inaccessible totems";
                GameExceptionEvents.Send("DecTotems", message);
                // Reports the event before throwing, so callers should check Available first.
                throw new Exception(message);
            }
        }

        public int Snapshot()
        {
            // Count shifted past the low byte with the flag in bit 0: 5 enabled gives 5<<8|1 =
            // 1281.
            return Count << 8 | (enable ? 1 : 0);
        }

        public void Recovery(int snapshot)
        {
            enable = (snapshot & 1) > 0;
            // Bits 1 to 7 are ignored on restore.
            Count = snapshot >> 8;
        }
    }
}
