/*
 * Tracks one level's play session: elapsed timer, score, tool counters and completion fraction, on
 * top of the GameLevel it wraps. Run adds points for each removed pair under a key that ignores
 * tile order, and Undo subtracts exactly that stored amount, so both must see the same pair.
 * Points per pair grow with how much of the level's TravelTime is left, through
 * TimerPositionFactor. GameOver writes score and time back into the level, adds any prize to the
 * global Model, then calls the level's own GameOver.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mahjong.Model
{
    public class GamePlayData
    {
        /// <summary>
        /// Source of the ids, star rules, TravelTime, Factor and tile Points that every derived
        /// value below reads.
        /// </summary>
        public readonly GameLevel levelData;

        private float counterTime;
        private float stopTime;
        private int score;
        private float completionLevel;
        private int countUndo;
        private bool pause;

        /// <summary>
        /// Points awarded per removed pair, keyed by GetPairKey, so Undo can take back the same
        /// amount.
        /// </summary>
        private Dictionary<int, int> historyScore;
        /// <summary>
        /// Points keyed by packed board position, filled by AddScore.
        /// </summary>
        private Dictionary<int, int> historyPointScore;
        private GameLevel currentLevel;
        private float boosterFactorTime = 1;
        /// <summary>
        /// Defaults to 1, leaving Run's points unchanged until a booster sets it.
        /// </summary>
        private int scoreBoosterFactor = 1;

        public GamePlayData(GameLevel levelData)
        {
            this.levelData = levelData;
            this.historyScore = new Dictionary<int, int>();
            this.historyPointScore = new Dictionary<int, int>();
        }

        public int IdLevel
        {
            get
            {
                return levelData.Id;
            }
        }

        public int IdMap
        {
            get
            {
                return levelData.IdMap;
            }
        }

        public Tile TileSelected
        {
            get;
            set;
        }

        public int AutorunPower
        {
            get;
            set;
        }

        public int CountAutorun
        {
            get;
            set;
        }

        public float CounterTime
        {
            get
            {
                return counterTime;
            }

            set
            {
                counterTime = value;
            }
        }

        public int CounterTimeInt
        {
            get
            {
                return Mathf.RoundToInt(counterTime);
            }
        }

        public float StopTime
        {
            get
            {
                return stopTime;
            }

            set
            {
                stopTime = value;
            }
        }

        public float BoosterFactorTime
        {
            get
            {
                return boosterFactorTime;
            }

            set
            {
                boosterFactorTime = value;
            }
        }

        public int Score
        {
            get
            {
                return score;
            }

            set
            {
                score = value;
            }
        }

        public int CountMove
        {
            get;
            set;
        }

        public float CompletionLevel
        {
            get
            {
                return completionLevel;
            }
        }

        public int CountUndo
        {
            get
            {
                return countUndo;
            }

            set
            {
                countUndo = value;
            }
        }

        public int CountError
        {
            get;
            set;
        }

        public int CountScramble
        {
            get;
            set;
        }

        public int CountHint
        {
            get;
            set;
        }

        public int CountStar
        {
            get
            {
                // Stars are derived from the current score on each read, not stored.
                return levelData.GetCountStar(score);
            }
        }

        public int TimerPositionFactor
        {
            get
            {
                // Fraction of the time limit still left: 30 used of 120 gives 0.75, and past the
                // limit it goes negative.
                float timeWin = 1 - (counterTime / levelData.TravelTime);
                // Checked from the highest threshold down, so the first one exceeded wins; at or
                // below the lowest, the zero-star factor applies.
                return timeWin > Settings.Values.TimePosiotionStar3 ? Settings.Values.FactorPlayWithStars3 : timeWin > Settings.Values.TimePosiotionStar2 ? Settings.Values.FactorPlayWithStars2 : timeWin > Settings.Values.TimePosiotionStar1 ? Settings.Values.FactorPlayWithStars1 : Settings.Values.FactorPlayWithStars0;
            }
        }

        public PlayResult PlayResult
        {
            get;
            set;
        }

        public bool Pause
        {
            get
            {
                return pause;
            }

            set
            {
                pause = value;
            }
        }

        public int BoosterFactorScore
        {
            get
            {
                return scoreBoosterFactor;
            }
            set
            {
                scoreBoosterFactor = value;
            }
        }

        public bool IsStopTime
        {
            get
            {
                // Any positive remaining stop time counts as stopped; zero or negative does not.
                return stopTime > 0;
            }
        }

        /// <summary>
        /// Kept apart from the pair keys, and Add throws if the point's ID is already present.
        /// </summary>
        public void AddScore(Point point, int value)
        {
            int hash = GetPointID(ref point);
            this.historyPointScore.Add(hash, value);
        }

        public void GameStart()
        {
            levelData.GameStart();
        }

        public void GameOver(MahjongSingleManager manager, RewardData prize)
        {
            // Time is stored rounded to a whole number here, while the level's GameOver below
            // still gets the raw float.
            levelData.Score = score;
            levelData.BestTime = Mathf.RoundToInt(counterTime);

            // With no prize only the level is updated; a prize adds to the shared Model values and
            // to the totem and booster it names.
            if (prize != null)
            {
                Model.Values.Coins += prize.CountCoins;
                Model.Values.Lives += prize.CountLifes;
                Model.Values.XP += prize.CountXP;
                Model.Totems[prize.TotemName].Add(prize.CountTotem);
                Model.Boosters[prize.BoosterName].Add(prize.CountBooster);
            }

            levelData.GameOver(counterTime, score, CountStar);
        }

        public void Undo(TilePair tilePair)
        {
            // The counter is raised before the lookup, so a pair Run never scored still counts as
            // an undo and then throws KeyNotFoundException.
            CountUndo++;
            int pairKey = GetPairKey(tilePair.TileA, tilePair.TileB);
            score -= historyScore[pairKey];
            historyScore.Remove(pairKey);
        }

        public void RunScramble(TilePair pair, int countTileInField)
        {
            // A scrambled pair is scored exactly like a normal match.
            Run(pair.TileA, pair.TileB, countTileInField);
        }

        public void Run(Tile tileA, Tile tileB, int countTileInField)
        {
            int pairKey = GetPairKey(tileA, tileB);
            // Timer factor 3, booster 1 and level factor 10 give 2*3*1*10 = 60 points.
            int value = 2 * TimerPositionFactor * scoreBoosterFactor * levelData.Factor;
            // Indexer assignment, so scoring the same pair again replaces its stored value instead
            // of throwing.
            this.historyScore[pairKey] = value;
            score += value;
            // The float cast avoids integer division: 36 tiles left of 144 points gives 1 - 0.25 =
            // 0.75.
            completionLevel = 1f - (float)countTileInField / levelData.Points.Length;
        }

        private int GetPointID(ref Point point)
        {
            // Ten bits per coordinate; IDs stay distinct only while Y and Z are below 1024.
            return (point.X << 20) | (point.Y << 10) | (point.Z);
        }

        private int GetPairKey(Tile tileA, Tile tileB)
        {
            // The smaller id goes in the high 16 bits so (A,B) and (B,A) share a key: ids 5 and 3
            // give 3<<16|5 = 196613.
            return tileA.id < tileB.id ? tileA.id << 16 | tileB.id : tileB.id << 16 | tileA.id;
        }
    }
}
