/*
 * Holds the game's shared collections as static fields and moves them between memory and saved
 * storage. SceneAwake builds them once and restores totems, boosters, games and values from secure
 * saves, falling back to the "_reseve" copies and then to empty state if restoring throws.
 * SceneDestroy copies the stored strings to their reserve keys before writing fresh snapshots.
 * GetSyncstring and SetSyncstring pack and unpack the same values as one base64 byte string and
 * must stay in step field by field.
 */
using System;
using UnityEngine;
using Tools=UtilsLibrary.Tools;

namespace Mahjong.Model
{
	public static class Model
    {
        public static TotemsCollection 			Totems;
		public static BoostersCollection 		Boosters;
		public static GamesCollection 			Games;
		public static GameValues 				Values;
		public static CoinsCollection			Coins;
		public static LifesCollection			Lifes;
		public static RewardCollection			Reward;
        public static OnlineValues              Online;

		/// <summary>
		/// Guards SceneAwake so the collections are built and restored only once, even across
		/// repeated scene loads.
		/// </summary>
		private static bool init;

		public static void SceneAwake()
		{
			if (!init)
			{
				Model.Totems = new TotemsCollection();
				Model.Boosters = new BoostersCollection();
				Model.Games = new GamesCollection();
				Model.Values = new GameValues();
				Model.Coins = new CoinsCollection();
				Model.Lifes = new LifesCollection();
				Model.Reward = new RewardCollection();

				// All four restores share one try, so a failure in any of them sends all four to
				// the reserve path.
				try
				{
					Model.Totems.Recovery(GameSaveData.GetSecure(TotemsCollection.KeyForSave, string.Empty));
					Model.Boosters.Recovery(GameSaveData.GetSecure("snapshot_for_boosters", string.Empty));
					Model.Games.Recovery(GameSaveData.GetSecure(GamesCollection.KeyForSave, string.Empty));
					Model.Values.Recovery(GameSaveData.GetSecure(GameValues.KeyForSave, string.Empty));
				}
				catch (Exception e)
				{
                    GameExceptionEvents.Send("Model recovery", e.Message);
					TryRecoveryReserve();
				}

				// Set even after a fallback, so a failed load is not retried.
				init = true;
			}
		}

		static void TryRecoveryReserve()
		{
			try
			{
				// TotemsCollection ignores Recovery after its first call, so totems already
				// restored before the failure keep that state here.
				Model.Totems.Recovery(GameSaveData.GetSecure(TotemsCollection.KeyForSave + "_reseve", string.Empty));
				Model.Boosters.Recovery(GameSaveData.GetSecure("snapshot_for_boosters" + "_reseve", string.Empty));
				Model.Games.Recovery(GameSaveData.GetSecure(GamesCollection.KeyForSave + "_reseve", string.Empty));
				Model.Values.Recovery(GameSaveData.GetSecure(GameValues.KeyForSave + "_reseve", string.Empty));
			}
			catch (Exception e)
			{
                GameExceptionEvents.Send("Model recovery reserve", e.Message);
				Reset();
			}
		}

		static void Reset()
		{
			// Fresh instances are needed because a TotemsCollection accepts Recovery only once; an
			// empty string then leaves totems at their built-in defaults.
			Model.Totems = new TotemsCollection();
			Model.Boosters = new BoostersCollection();
			Model.Games = new GamesCollection();
			Model.Values = new GameValues();

			Model.Totems.Recovery(string.Empty);
			Model.Boosters.Recovery(string.Empty);
			Model.Games.Recovery(string.Empty);
			Model.Values.Recovery(string.Empty);
		}

		public static void SceneDestroy()
		{
			// Runs before the writes below so each reserve key keeps the previous save rather than
			// this one.
			ReserveCopy(TotemsCollection.KeyForSave, "snapshot_for_boosters", GamesCollection.KeyForSave, GameValues.KeyForSave);

			GameSaveData.SetSecure(TotemsCollection.KeyForSave, Model.Totems.Snapshot());
			GameSaveData.SetSecure("snapshot_for_boosters", Model.Boosters.Snapshot());
			GameSaveData.SetSecure(GamesCollection.KeyForSave, Model.Games.Snapshot());
			GameSaveData.SetSecure(GameValues.KeyForSave, Model.Values.Snapshot());
		}

		static void ReserveCopy(params string[] keys)
		{
			for (int i = 0; i < keys.Length; i++)
				PlayerPrefs.SetString(keys[i] + "_reseve", PlayerPrefs.GetString(keys[i], string.Empty));
		}

        internal static string GetSyncstring()
        {
            // Sync may run before any scene has loaded, so the model is built on demand.
            if (!init)
                SceneAwake();

            // This order is the contract SetSyncstring reads back by index 0 to 6.
            int[] paramsValue = new int[]
            {
                Values.Coins, Values.Score, Values.XP, Values.Lives, // snapshot for GameValues
                Values.SyncId, Games.LastMap.Id, Games.LastLevel.Id // snapshot for GamesCollection
            };
            int[] totemValues = new int[Totems.Length];
            int[] boosterValues = new int[Boosters.Length];
            for (int i = 0; i < totemValues.Length; i++)
                totemValues[i] = Totems[i].id << 25 | Totems[i].Count << 1 | (Totems[i].Enable ? 1 : 0);

            for (int k = 0; k < boosterValues.Length; k++)
                boosterValues[k] = Boosters[k].id << 25 | Boosters[k].Count << 1 | (Boosters[k].Enable ? 1 : 0);

            int[] counters = new int[]
            {
                Values.CountWon, Values.CountLose
            };

            // Four bytes per int plus one length byte for each of the four sections.
            byte[] bytes = new byte[(paramsValue.Length + totemValues.Length + boosterValues.Length + counters.Length) * 4 + 4];
            int start = 0;

            Copy(bytes, start, paramsValue);
            // Skip the section's ints plus its one length byte.
            start += paramsValue.Length * sizeof(int) + 1;

            Copy(bytes, start, totemValues);
            start += totemValues.Length * sizeof(int) + 1;

            Copy(bytes, start, boosterValues);
            start += boosterValues.Length * sizeof(int) + 1;

            Copy(bytes, start, counters);

            return Convert.ToBase64String(bytes);
        }

        internal static void SetSyncstring(string base64)
        {
            if (!init)
                SceneAwake();

            byte[] bytes = Convert.FromBase64String(base64);
            int start = 0;

            // Each section carries its own length byte, read by Internal_ArrayByteToInt32.
            int[] paramsValue = Internal_ArrayByteToInt32(bytes, start);
            Values.Coins = paramsValue[0];
            Values.Score = paramsValue[1];
            Values.XP = paramsValue[2];
            Values.Lives = paramsValue[3];
            Values.SyncId = paramsValue[4];
            // The last map and level ids are applied through OpenUpTo rather than stored directly.
            Games.OpenUpTo(paramsValue[5], paramsValue[6]);
            start += paramsValue.Length * sizeof(int) + 1;

            int[] totemValues = Internal_ArrayByteToInt32(bytes, start);
            for (int i = 0; i < totemValues.Length; i++)
                SetTotem(totemValues[i]);
            start += totemValues.Length * sizeof(int) + 1;

            int[] boosterValues = Internal_ArrayByteToInt32(bytes, start);
            for (int k = 0; k < boosterValues.Length; k++)
                SetBooster(boosterValues[k]);
            start += boosterValues.Length * sizeof(int) + 1;

            int[] counters = Internal_ArrayByteToInt32(bytes, start);
            Values.CountWon = counters[0];
            Values.CountLose = counters[1];
        }

        private static void SetBooster(int value)
        {
            // Looks the booster up by the 7-bit id from the top bits, not by array position.
            Booster booster = Boosters.GetBooster((value >> 25) & 127);
            booster.Count = (value >> 1) & 16777215;
            booster.Enable = (value & 1) > 0;
        }

        private static void SetTotem(int value)
        {
            Totem totem = Totems.GetTotem((value >> 25) & 127);
            totem.Count = (value >> 1) & 16777215;
            totem.Enable = (value & 1) > 0;
        }

        private static int[] Internal_ArrayByteToInt32(byte[] bytes, int start)
        {
            // The header holds n*4+1, so dividing by 4 recovers n: 7 ints give 29, and 29/4 = 7.
            int[] values = new int[bytes[start++] / sizeof(int)];
            for (int i = 0, index = start; i < values.Length; i++, index += sizeof(int))
                values[i] = BitConverter.ToInt32(bytes, index);

            return values;
        }

        private static void Copy(byte[] result, int start, int[] array)
        {
            // Writes the header byte n*4+1, then the ints in BitConverter's byte order starting
            // just after it.
            result[start++] = (byte)(array.Length * sizeof(int) + 1);
            for (int i = 0, index = start; i < array.Length; i++, index += sizeof(int))
                Array.Copy(BitConverter.GetBytes(array[i]), 0, result, index, sizeof(int));
        }
    }
}
