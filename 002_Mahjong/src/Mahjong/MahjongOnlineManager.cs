/*
 * Wraps a mahjong field for an online match and turns each move, undo and reshuffle into events
 * for listeners. Every action first changes the field, then raises its own event, then
 * OnFieldChange with the current completeness, so handlers always see the updated field. GameOver
 * stores the result and sets IsGameOver before notifying, so a handler can already read OverData.
 * Connection-state and disconnect notices are only passed on to subscribers.
 */
using UnityEngine;
using System;
using Mahjong.Model;

namespace Mahjong
{
	public class MahjongOnlineManager : ManagerBase
	{
        public event Action<float> OnFieldChange;
        public event Action<TilePair> OnPlay;
        public event Action<Field> OnScramble;
        public event Action<TilePair> OnUndo;
        public event Action<OnlineOverData> OnGameOver;
        public event Action<int, int> OnDisconect;
        public event Action<PhotonStateConnect> OnStateConnect;

        public int CountTileInField { get { return field.CountTileInField; } }

        public GameLevel GameLevel
        {
            get { return gameLevel; }
            set { gameLevel = value; }
        }

        public GameMap GameMap
        {
            get { return gameMap; }
            set { gameMap = value; }
        }

        public bool IsGameOver {    get; set; }

        public OnlineOverData OverData
        {
            get { return onlineOverData; }
        }

        OnlineOverData onlineOverData;
        
        /// <summary>
        /// OverData stays null until GameOver supplies a value.
        /// </summary>
        public MahjongOnlineManager(Mahjong.Model.GameLevel currentLevel, Mahjong.Model.GameMap currentMap)
        {
            gameLevel           = currentLevel;
            gameMap             = currentMap;
			onlineOverData      = null;
		}

        public void Initialization()
		{
            InitializationInternal(null);
		}

        public PlayResult Play(TilePair pair)
        {
            // The result is returned only after both events fire, so listeners run against the
            // field after the move.
            PlayResult result   = field.Play(pair.TileA, pair.TileB);

            if(OnPlay != null)
                OnPlay(pair);

            if(OnFieldChange != null)
                OnFieldChange(this.Completeness);

            return result;
        }

        public void Undo()
        {
            // Two Undo calls build the pair: the first result becomes TileA, the second TileB.
            TilePair pair = new TilePair(this.field.Undo(), this.field.Undo());
            
            // Called after the field changes, as Scramble also does, before any listener is
            // notified.
            field.CanMoves();

            if(OnUndo != null)
                OnUndo(pair);

            if(OnFieldChange != null)
                OnFieldChange(this.Completeness);
        }

        public void Scramble(int seed, TilePair pair)
        {
            // The given pair is removed before the shuffle, and the shuffle uses the caller's seed
            // rather than choosing one here.
            field.RemovePairTop(pair);
            field.Scramble(seed);
            field.CanMoves();

            if(OnScramble != null)
                OnScramble(field);

            if(OnFieldChange != null)
                OnFieldChange(this.Completeness);
        }

        public void GameOver(OnlineOverData onlineOverData)
        {
            this.IsGameOver     = true;
            this.onlineOverData = onlineOverData;

            if(OnGameOver != null)
                this.OnGameOver(onlineOverData);
        }

        public void ConnectStateChange(PhotonStateConnect stateConnect)
        {
            if(OnStateConnect != null)
                OnStateConnect(stateConnect);
        }

        public void Disconnect(int state, int indexDisconnect)
        {
            if(OnDisconect != null)
                OnDisconect(state, indexDisconnect);
        }

        /// <summary>
        /// Maps a TileGold booster to the gold tile type; any other booster type gives null.
        /// </summary>
        private TileType GetGoldTiles(Mahjong.Model.Booster selectBooster)
        {
            if(selectBooster.boosterType == BoosterType.TileGold)
                return TileType.GoldTile;

            return null;
        }
    }
}
