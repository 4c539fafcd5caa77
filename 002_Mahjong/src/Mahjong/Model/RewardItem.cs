/*
 * Parses one map's reward table from ten text lines, one per reward kind, into 4x2 arrays of min
 * and max indexed by star count 0 to 3. A wrong number of lines, a line that is not five
 * comma-separated fields, or a number that fails to parse throws.
 */
using System;
using UnityEngine;

namespace Mahjong.Model
{
    public class RewardItem
    {
        public const int Count = 10;

        public readonly int number;
        public readonly int idMap;

        public readonly int[,] auto;
        public readonly int[,] scramble;
        public readonly int[,] undo;
        public readonly int[,] hint;
        public readonly int[,] goldTiles;
        public readonly int[,] timeTiles;
        public readonly int[,] factorXP;
        public readonly int[,] factorScore;
        public readonly int[,] xp;
        public readonly int[,] coins;

        public RewardItem(int id, string[] lines)
        {
            // The item's position in the reward file becomes the map id.
            this.idMap = id;

            if (lines.Length == Count)
            {
                int i = 0;

                // This call order is the file format; reordering the calls changes which numbers
                // each reward kind reads.
                SetArray(ref this.auto, lines[i++].Split(','));
                SetArray(ref this.scramble, lines[i++].Split(','));
                SetArray(ref this.undo, lines[i++].Split(','));
                SetArray(ref this.hint, lines[i++].Split(','));
                SetArray(ref this.goldTiles, lines[i++].Split(','));
                SetArray(ref this.timeTiles, lines[i++].Split(','));
                SetArray(ref this.factorXP, lines[i++].Split(','));
                SetArray(ref this.factorScore, lines[i++].Split(','));
                SetArray(ref this.xp, lines[i++].Split(','));
                SetArray(ref this.coins, lines[i++].Split(','));
            }
            else
            {
                throw new Exception("Invalid data");
            }
        }

        void SetArray(ref int[,] array, string[] args)
        {
            array = new int[4, 2];

            // The first field is skipped and the other four become the rows for 0 to 3 stars.
            if (args.Length != 5)
            {
                throw new Exception("Invalid data");
            }

            for (int k = 0; k < 4; k++)
            {
                // "a-b" gives min a and max b, and a single number sets both: "x,0,1-2,2-4,3"
                // yields rows [0,0], [1,2], [2,4], [3,3].
                string[] pair = args[k + 1].Split('-');

                if (pair.Length > 1)
                {
                    array[k, 0] = int.Parse(pair[0]);
                    array[k, 1] = int.Parse(pair[1]);
                }
                else
                {
                    array[k, 0] = array[k, 1] = int.Parse(pair[0]);
                }
            }
        }
    }
}
