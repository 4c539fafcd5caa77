/*
 * Holds one level's configuration and progress: the tile set and factors parsed by Init, and the
 * best time, score, stars, pass and fail counts gathered through GameStart and GameOver. Best
 * time, score and stars are kept only as the value XORed with a random key that is replaced on
 * each accepted write, and their setters keep only improvements. Serialization packs the progress
 * into three ints (CountBytes bytes) and Deserialization unpacks them from a shared buffer at an
 * offset chosen by GameMap. MinScoreForStar and GetCountStar turn the point count and the score
 * factor into star thresholds.
 */
using System;
using UnityEngine;
using Random = System.Random;
using Tools = UtilsLibrary.Tools;

namespace Mahjong.Model
{
    public class GameLevel
    {
        #region Accesors

        public GameMap Map
        {
            get { return gameMap; }
            private set { gameMap = value; }
        }

        public string Title
        {
            get; set;
        }

        public int TravelTime
        {
            // Computed once from the point count and then cached; e.g. 144 points with a factor of
            // 2.5 would give 360. While Points is null it returns 300 without caching, so a later
            // assignment of Points still takes effect.
            get { return travelTime ?? (Points == null ? 300 : (travelTime = (int)(Points.Length * Settings.Values.FactorTotalTime))).Value; }
        }

        public int BestTime
        {
            // The stored field is value XOR key, so XORing with the same key gives the value back;
            // both fields start at zero, which reads as 0.
            get { return bestTimeSafe ^ bestTimeKey; }
            set
            {
                var oldTime = BestTime;
                // A reading of 0 means no time has been recorded yet, so the first time is always
                // taken; after that only a shorter time replaces it.
                if (oldTime == 0 || oldTime > value)
                {
                    bestTimeKey = random.Next();
                    bestTimeSafe = value ^ bestTimeKey;
                }
            }
        }

        public int Score
        {
            get { return scoreSafe ^ scoreKey; }
            set
            {
                // Only a higher score is kept; a lower or equal one is ignored and the key stays
                // unchanged.
                if (Score < value)
                {
                    scoreKey = random.Next();
                    scoreSafe = value ^ scoreKey;
                }
            }
        }

        public int Stars
        {
            get { return starsSafe ^ starsKey; }
            set
            {
                // Like Score, stars only rise; Serialization keeps just two bits of this value.
                if (Stars < value)
                {
                    starsKey = random.Next();
                    starsSafe = value ^ starsKey;
                }
            }
        }

        public int CountPasses
        {
            get { return countPasses; }
            set { countPasses = value; }
        }

        public int CountFail
        {
            get { return countFail; }
            set { countFail = value; }
        }

        public int GetCountStar(int score)
        {
            // Thresholds are tested from the highest down, so a score that reaches the 3-star
            // minimum yields 3 even though it also passes the lower ones.
            return score >= MinScoreForStar(3)
                            ? 3
                            : score >= MinScoreForStar(2)
                                ? 2
                                : score >= MinScoreForStar(1)
                                    ? 1
                                    : 0;
        }

        public int Factor
        {
            get { return factor; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set { isAvailable = value; }
        }

        public bool IsPassed
        {
            get { return countPasses > 0; }
        }

        public int CountPresent
        {
            get { return countPresent; }
            set { countPresent = value; }
        }

        public float FactorStar
        {
            get { return factorStar; }
            set { factorStar = value; }
        }

        #endregion

        /// <summary>
        /// initString needs at least two comma-separated values: the star factor as a float and the
        /// integer score factor; any further parts are ignored.
        /// </summary>
        public void Init(string initString, TileTypeCollection tilesSetting)
        {
            var initArray = initString.Split(',');
            CollectionTile = tilesSetting;
            factorStar = float.Parse(initArray[0]);
            factor = int.Parse(initArray[1]);
        }

        public bool SetPassedStar(int winStar)
        {
            // Each star count owns bit 1 << winStar, so winning 2 stars sets bit 2; returns true
            // only the first time that count is reached, while 0 or a repeated count returns
            // false.
            if (winStar > 0 && (maskStars & (1 << winStar)) == 0)
            {
                maskStars |= 1 << winStar;
                return true;
            }
            return false;
        }

        public float MinScoreForStar(int stars)
        {
            // E.g. factor 2 and 144 points give 2 * 144 * 10 * 2 = 5760, which is then scaled by
            // the settings share for the requested star count; any count other than 1 to 3 returns
            // 0.
            float baseScore = (factor * Points.Length * 10 * 2);
            switch (stars)
            {
                case 3:
                    return baseScore * Settings.Values.PartScoreForStar3;
                case 2:
                    return baseScore * Settings.Values.PartScoreForStar2;
                case 1:
                    return baseScore * Settings.Values.PartScoreForStar1;
            }
            return 0;
        }

        public void Open()
        {
            isAvailable = true;
        }


        public byte[] Serialization()
        {
            // Word 0 holds BestTime from bit 16 up, maskStars in bits 11 to 15, countPresent in
            // bits 1 to 10 and the available flag in bit 0; word 1 holds Score above two bits of
            // Stars; word 2 holds countPasses above ten bits of countFail.
            var levelData = new int[3] {
                ((BestTime << 16) | (maskStars << 11) | (countPresent & 0x3FF) << 1 | (isAvailable ? 1 : 0)),
                ((Score << 2) | Stars),
                ((countPasses << 10) | countFail)
            };
            return Tools.Convert.ArrayIntToByte(levelData);
        }

        public void Deserialization(byte[] bytes, int ptr)
        {
            var packedTime = BitConverter.ToInt32(bytes, ptr);
            // These go through the setters, which accept a value only as an improvement; on a
            // fresh level, where all three read 0, any saved value above 0 is taken as read.
            BestTime = packedTime >> 16;
            maskStars = (packedTime >> 11) & 0x1f;
            countPresent = (packedTime >> 1) & 0x3ff;
            isAvailable = (packedTime & 1) > 0;

            var packedScore = BitConverter.ToInt32(bytes, ptr + 4);
            Stars = packedScore & 3;
            Score = packedScore >> 2;

            var packedPasses = BitConverter.ToInt32(bytes, ptr + 8);
            countPasses = packedPasses >> 10;
            countFail = packedPasses & 0x3ff;
        }

        #region GameOver

        public void GameStart()
        {
            // The attempt is counted as a failure up front and GameOver takes it back, so a game
            // that never reaches GameOver stays recorded as failed.
            ++countFail;
        }

        public void GameOver(float currentTime, int scoreGame, int starsWin)
        {
            // The time is rounded to whole seconds before the best-time comparison.
            BestTime = Mathf.RoundToInt(currentTime);
            Score = scoreGame;
            Stars = starsWin;
            --countFail;
            ++countPasses;
            // Clears the map's cached star total so its StarsReceived is recomputed with this
            // level's new stars.
            gameMap.GameOver();
        }

        #endregion

        private static int[] Internal_ArrayByteToInt32(byte[] bytes)
        {
            // Reads bytes.Length / 4 consecutive ints; trailing bytes beyond a multiple of four
            // are ignored.
            var array = new int[bytes.Length / 4];
            for (int i = 0, j = 0; i < array.Length; i++)
            {
                array[i] = BitConverter.ToInt32(bytes, j);
                j += 4;
            }
            return array;
        }

        #region Feilds

        public const int CountBytes = 12;
        public readonly int Id;
        public readonly int IdMap;
        public readonly int Number;
        public readonly int Index;

        public TileTypeCollection CollectionTile;
        public Point[] Points;

        GameMap gameMap;

        private Random random;

        private int bestTimeSafe, bestTimeKey;
        private int starsSafe, starsKey;
        private int scoreSafe, scoreKey;

        int countPasses;
        int countFail;
        int countPresent;
        int maskStars;
        int maskGift;
        int factor;

        private int? travelTime;

        private bool isAvailable;

        private float factorStar;

        #endregion


        public GameLevel(int id, GameMap gameMap)
        {
            this.gameMap = gameMap;
            Id = id;
            IdMap = gameMap.Id;
            // Position across all maps: map 2, level 5 gives 2 * 12 + 5 = 29, so Number is 30.
            Index = IdMap * GameMap.Count + Id;
            Number = Index + 1;
            random = Utils.RandomValue;
        }
    }
}
