/*
 * Holds the fixed set of four totems and saves or restores them as one base64 string. Each totem
 * starts with a count of 5 and enabled; Recovery overwrites them by position from a saved
 * snapshot, and only on the first call per instance. Lookups by code name, id or type scan the
 * array and return the first match or null.
 */
using System;

namespace Mahjong.Model
{
    public class TotemsCollection : IModelData
    {
        public const string KeyForSave = "snapshot_for_totems";
        public const bool SecureDate = true;

        /// <summary>
        /// Makes Recovery one-shot; Model.Reset builds a new collection to restore again.
        /// </summary>
        private bool totemsInit;

        /// <summary>
        /// Array position is the snapshot order, so old saves map to these entries by index.
        /// </summary>
        [NonSerialized]
        private Totem[] totems = new Totem[]{
        new Totem(0, "Undo", TotemType.Undo, priceList: new PriceList() { { 1, 2 }, { 7, 14 }, { 15, 30 } }, count: 5, enable: true),
        new Totem(1, "Hint", TotemType.Hint, priceList: new PriceList() { { 1, 2 }, { 7, 14 }, { 15, 30 } }, count: 5, enable: true),
        new Totem(2, "Scramble", TotemType.Scramble, priceList: new PriceList() { { 1, 2 }, { 7, 14 }, { 15, 30 } }, count: 5, enable: true),
        new Totem(3, "Auto", TotemType.Autorun, priceList: new PriceList() { { 1, 2 }, { 7, 14 }, { 15, 30 } }, power: 5, count: 5, enable: true)
    };

        public TotemsCollection()
        {
        }

        public int Length
        {
            get
            {
                return totems.Length;
            }
        }

        public Totem this[int index]
        {
            get
            {
                return totems[index];
            }
            private set
            {
                totems[index] = value;
            }
        }

        public Totem this[string key]
        {
            get
            {
                return GetTotem(key);
            }
        }

        public void Recovery(string base64string)
        {
            if (!totemsInit)
            {
                // An empty string keeps the built-in defaults but still marks the collection as
                // restored.
                if (base64string.Length > 0)
                {
                    int[] snapshots = UtilsLibrary.Tools.Convert.ArrayByteToInt(Convert.FromBase64String(base64string));

                    // Saved entries beyond the array are dropped, and totems with no saved entry
                    // keep their defaults.
                    for (int i = 0; i < snapshots.Length && i < totems.Length; i++)
                        totems[i].Recovery(snapshots[i]);
                }

                totemsInit = true;
            }
        }

        public string Snapshot()
        {
            int[] values = new int[Length];

            for (int i = 0; i < values.Length; i++)
                values[i] = totems[i].Snapshot();

            // One int per totem from Totem.Snapshot, in array order.
            return Convert.ToBase64String(UtilsLibrary.Tools.Convert.ArrayIntToByte(values));
        }

        /// <summary>
        /// Matches the code name exactly, so "Auto" finds the autorun totem but "Autorun" does not.
        /// </summary>
        public Totem GetTotem(string key)
        {
            for (int i = 0; i < totems.Length; i++)
            {
                if (totems[i].codeName == key)
                    return totems[i];
            }

            return null;
        }

        /// <summary>
        /// Matches the id field, not the array index.
        /// </summary>
        public Totem GetTotem(int totemID)
        {
            for (int i = 0; i < totems.Length; i++)
            {
                if (totems[i].id == totemID)
                    return totems[i];
            }

            return null;
        }

        public Totem GetTotem(TotemType totemType)
        {
            for (int i = 0; i < totems.Length; i++)
            {
                if (totems[i].totemType == totemType)
                    return totems[i];
            }

            return null;
        }
    }
}
