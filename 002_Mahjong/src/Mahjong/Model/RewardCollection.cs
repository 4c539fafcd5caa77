/*
 * Loads per-map reward tables from text on a background thread and then serves them by index. Init
 * returns at once; IsInit turns true and Length stops returning -1 only after InitInternal has
 * read every item.
 */
using System.IO;
using System.Threading;

namespace Mahjong.Model
{
    public class RewardCollection
    {
        RewardItem[] array;

        public int Length
        {
            get
            {
                // -1 signals not yet loaded, distinct from an empty table.
                return array == null ? -1 : array.Length;
            }
        }

        public RewardItem this[int index]
        {
            get
            {
                // Returns null before loading finishes instead of throwing.
                return array == null ? null : array[index];
            }
        }

        public bool IsInit
        {
            get
            {
                return array != null;
            }
        }

        public void Init(StringReader reader)
        {
            // Callers must poll IsInit; nothing here signals completion.
            Thread thread = new Thread(() => InitInternal(reader));
            thread.Start();
        }

        void InitInternal(StringReader reader)
        {
            // The array is assigned only once filled, so IsInit stays false until every item is
            // read, and a short file leaves it unset.
            RewardItem[] array = new RewardItem[RewardItem.Count];

            for (int itemIndex = 0; itemIndex < array.Length; itemIndex++)
            {
                // Item count and lines per item both use RewardItem.Count, so the reader must
                // supply 10 * 10 = 100 lines.
                string[] curr = new string[RewardItem.Count];

                for (int lineIndex = 0; lineIndex < curr.Length; lineIndex++)
                {
                    string line = reader.ReadLine();
                    curr[lineIndex] = line;

                    if (line == null)
                    {
                        // Running out of lines aborts with the line index as the message.
                        throw new System.NullReferenceException(lineIndex.ToString());
                    }
                }

                array[itemIndex] = new RewardItem(itemIndex, curr);
            }
            this.array = array;
        }
    }
}
