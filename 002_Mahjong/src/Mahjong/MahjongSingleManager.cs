using System;
using Mahjong.Model;
using UnityEngine;

namespace Mahjong
{
    /// <summary>
    /// The player's own board in a level: plays, the level's clock, the booster taken in and the game
    /// over with its prize. Every play result is kept in PlayData.PlayResult.
    /// </summary>
    public class MahjongSingleManager : ManagerBase
    {
        public event Action<float> OnFieldChange;

        public GamePlayData PlayData { get; private set; }

        int factorXP = 1;

        public MahjongSingleManager(GameLevel currentLevel, GameMap currentMap)
        {
            gameLevel = currentLevel;
            gameMap = currentMap;
            PlayData = new GamePlayData(currentLevel);
        }

        /// <summary>
        /// Applies the selected booster: a gold pair, time tiles among the kinds, or a doubled score or
        /// XP. Online none applies, so that the rival's copy of this board stays alike.
        /// </summary>
        public void Initialization()
        {
            BoosterType booster = Model.Model.Online == null ? Model.Model.Boosters.Select.boosterType : BoosterType.Empty;
            gameLevel.CollectionTile.UseTimeTiles = booster == BoosterType.TileTime;
            PlayData.BoosterFactorScore = booster == BoosterType.FactorScore ? 2 : 1;
            factorXP = booster == BoosterType.FactorXP ? 2 : 1;
            InitializationInternal(booster == BoosterType.TileGold ? TileType.GoldTile : null);
        }

        /// <summary>
        /// The clock stands while paused and while stop time runs down.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (PlayData.Pause)
            {
                return;
            }
            if (PlayData.IsStopTime)
            {
                PlayData.StopTime = Mathf.Max(0, PlayData.StopTime - deltaTime);
            }
            else
            {
                PlayData.CounterTime += deltaTime;
            }
        }

        public PlayResult Play(Tile tileA, Tile tileB)
        {
            PlayResult result = field.Play(tileA, tileB);
            PlayData.PlayResult = result;
            FieldChange();
            return result;
        }

        public void Run(TilePair pair)
        {
            Run(pair.TileA, pair.TileB);
        }

        public void Run(Tile tileA, Tile tileB)
        {
            PlayData.Run(tileA, tileB, field.CountTileInField);
        }

        /// <summary>
        /// Takes the last pair back and the score it gave.
        /// </summary>
        public TilePair Undo()
        {
            var pair = new TilePair(field.Undo(), field.Undo());
            PlayData.Undo(pair);
            FieldChange();
            return pair;
        }

        /// <summary>
        /// Takes the top tile and its highest match off the board, scored as a play, then deals the
        /// kinds anew. The pair is what the rival's copy must take off before the same scramble.
        /// </summary>
        public PlayResult Scramble(int seed, out TilePair pair)
        {
            pair = GetPairTop();
            field.RemovePairTop(pair);
            PlayData.RunScramble(pair, field.CountTileInField);
            PlayData.CountScramble++;
            PlayResult result = PlayData.PlayResult = field.Scramble(seed);
            FieldChange();
            return result;
        }

        public void Hint()
        {
            PlayData.CountHint++;
        }

        public void AddStopTime()
        {
            PlayData.StopTime += Settings.Values.TimeStopInterval;
        }

        /// <summary>
        /// Keeps the result on the level and pays the prize; the next level or map opens when this
        /// was the last open one.
        /// </summary>
        public RewardData GameOver()
        {
            int stars = PlayData.CountStar;
            var prize = new RewardData(gameLevel, stars, gameLevel.SetPassedStar(stars));
            RewardItem row = Model.Model.Reward[gameLevel.IdMap];
            prize.CountXP = Utils.RandomValue.Next(row.xp[stars, 0], row.xp[stars, 1]) * factorXP;
            PlayData.GameOver(this, prize);
            if (Model.Model.Games.CurrentLevelIsLast)
            {
                Model.Model.Games.OpenNext();
            }
            return prize;
        }

        TilePair GetPairTop()
        {
            Tile top = null, match = null;
            foreach (Tile tile in field.Tiles.Values)
            {
                if (top == null || tile.z > top.z)
                {
                    top = tile;
                }
            }
            foreach (Tile tile in field.Tiles.Values)
            {
                if (tile != top && field.Match(top, tile) && (match == null || tile.z > match.z))
                {
                    match = tile;
                }
            }
            return new TilePair(top, match);
        }

        void FieldChange()
        {
            if (OnFieldChange != null)
            {
                OnFieldChange(Completeness);
            }
        }
    }
}
