/*
 * Groups the Count levels of one map, tracks the furthest unlocked level and whether the map is
 * open or bought, and derives from the levels' stars whether it counts as passed. The constructor
 * creates every level with a back reference, so a level's GameOver clears this map's cached star
 * total. Serialization writes a two-byte header (last level index and flag bits) followed by each
 * level's 12 bytes at a fixed stride, CountBytes = 146 in all. Deserialization reads the same
 * layout from an offset chosen by GamesCollection.
 */
using System;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Mahjong.Model
{
    public class GameMap
    {
        #region Accesors

        public GameLevel this[int index]
        {
            get { return levels[index]; }
            set { levels[index] = value; ; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set { isAvailable = value; }
        }

        public bool IsPassedByStarOrBuy
        {
            // A map counts as passed when it was bought or when its levels' stars reach
            // StarsToPass, which is 26 plus the map id.
            get { return mapBuy || StarsReceived >= StarsToPass; }
        }

        public bool IsFullAvailable
        {
            get { return indexLastLevel == Count - 1; }
        }

        public int IndexLastLevel
        {
            get { return indexLastLevel; }
            // Out-of-range indices are pulled into 0 to 11 instead of throwing, so 12 becomes 11.
            set { indexLastLevel = Clamp(value, 0, levels.Length - 1); }
        }

        public GameLevel LastLevel
        {
            get { return levels[indexLastLevel]; }
        }

        public int StarsReceived
        {
            get
            {
                // -1 marks the total as stale; it is summed over all levels on the next read and
                // kept until GameOver resets it.
                if (starsReceived < 0)
                {
                    starsReceived = 0;
                    for (int i = 0; i < levels.Length; i++)
                    {
                        starsReceived += levels[i].Stars;
                    }
                }
                return starsReceived;
            }
        }

        public bool MapBuy
        {
            get { return mapBuy; }
            set { mapBuy = value; }
        }
        #endregion

        public void Open()
        {
            IsAvailable = true;
            // Assigns the field directly, then opens the first level.
            indexLastLevel = 0;
            LastLevel.Open();
        }

        public void OpenNext()
        {
            // At the last level the clamp keeps the index at 11, so this reopens that level rather
            // than moving past it.
            IndexLastLevel++;
            LastLevel.Open();
        }

        public void OpenUpTo(int level)
        {
            // Opens the first min(level, 12) levels, then marks the map open and bought and clamps
            // the last index to 11.
            if (level > levels.Length)
                level = levels.Length;
            for (int i = 0; i < level; i++)
            {
                levels[i].Open();
            }
            isAvailable = true;
            IndexLastLevel = GameMap.Count;
            MapBuy = true;
        }


        public void GameOver()
        {
            starsReceived = -1;
        }


        public void Serialization(byte[] bytes, int startIndex)
        {
            var header = new byte[HeaderLenght];

            // One byte is enough since the index is at most 11.
            header[0] = (byte)indexLastLevel;
            header[1] = (byte)FlagsSnapshot();

            Array.Copy(header, 0, bytes, startIndex, GameMap.HeaderLenght);

            startIndex += GameMap.HeaderLenght;

            for (int i = 0; i < Count; i++)
            {
                // Levels sit at a 12-byte stride after the header, e.g. level 3 starts 2 + 36
                // bytes past the map's start.
                var offset = startIndex + i * GameLevel.CountBytes;
                Array.Copy(levels[i].Serialization(), 0, bytes, offset, GameLevel.CountBytes);
            }
        }

        public void Deserialization(byte[] buffer, int ptr)
        {
            // Read without the clamp that the IndexLastLevel setter applies.
            indexLastLevel = buffer[ptr];
            FlagsRecovery(buffer[ptr + 1]);
            ptr += HeaderLenght;
            for (int i = 0; i < Count; i++)
            {
                levels[i].Deserialization(buffer, ptr + GameLevel.CountBytes * i);
            }
        }

        #region Recovery Map data from snapshot
        int FlagsSnapshot()
        {
            // Bit 7 holds the bought flag and bit 6 the open flag; FlagsRecovery reads the same
            // bits.
            return (mapBuy ? 128 : 0) | (IsAvailable ? 64 : 0);
        }

        void FlagsRecovery(int flags)
        {
            mapBuy = (flags & 128) > 0;
            IsAvailable = (flags & 64) > 0;
        }
        #endregion

        int Clamp(int value, int min, int max)
        {
            if (value < min)
                value = min;
            else
                if (value > max)
                value = max;
            return value;
        }

        #region Fields

        public const int Count = 12;
        public const int HeaderLenght = 2;
        /// <summary>
        /// 12 levels of 12 bytes plus the 2-byte header: 146 bytes per map.
        /// </summary>
        public const int CountBytes = (Count * GameLevel.CountBytes) + HeaderLenght;

        public readonly int Id;

        public readonly string Name;

        public readonly int StarsToPass;

        public readonly int PrizeCollect;

        public GameLevel[] levels;


        private bool mapBuy;
        private bool isAvailable;
        private int indexLastLevel;
        private int starsReceived = -1;

        #endregion

        public GameMap(int id, int prizeCollect, string name)
        {
            Id = id;
            levels = new GameLevel[Count];
            indexLastLevel = 0;
            Name = name;
            PrizeCollect = prizeCollect;

            for (int i = 0; i < Count; i++)
            {
                levels[i] = new GameLevel(i, this);
            }
            StarsToPass = 26 + id;
        }
    }
}
