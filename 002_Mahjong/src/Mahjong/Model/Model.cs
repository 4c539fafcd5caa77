using System;
using UnityEngine;
using Tools=UtilsLibrary.Tools;

namespace Mahjong.Model
{
	/// <summary>
	/// Global game state, loaded once from secure saves and written back, with a backup copy, when
	/// the scene is destroyed.
	/// </summary>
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

				// If any primary snapshot fails, all four are reloaded from their backups;
				// collections that loaded before the failure ignore later Recovery calls.
				try
				{
					Model.Totems.Recovery(GameSaveData.GetSecure(TotemsCollection.KeyForSave, string.Empty));
					Model.Boosters.Recovery(GameSaveData.GetSecure("snapshot_for_boosters", string.Empty));
					Model.Games.Recovery(GameSaveData.GetSecure("snapshot_for_levels", string.Empty));
					Model.Values.Recovery(GameSaveData.GetSecure("snapshot_for_gameSetting", string.Empty));
				}
				catch (Exception e)
				{
                    GameExceptionEvents.Send("Model recovery", e.Message);
					TryRecoveryReserve();
				}

				// Reward is created here but only filled once Init is called on it.
				init = true;
			}
		}

		static void TryRecoveryReserve()
		{
			try
			{
				Model.Totems.Recovery(GameSaveData.GetSecure(TotemsCollection.KeyForSave + "_reseve", string.Empty));
				Model.Boosters.Recovery(GameSaveData.GetSecure("snapshot_for_boosters" + "_reseve", string.Empty));
				Model.Games.Recovery(GameSaveData.GetSecure("snapshot_for_levels" + "_reseve", string.Empty));
				Model.Values.Recovery(GameSaveData.GetSecure("snapshot_for_gameSetting" + "_reseve", string.Empty));
			}
			catch (Exception e)
			{
                GameExceptionEvents.Send("Model recovery reserve", e.Message);
				Reset();
			}
		}

		/// <summary>
		/// Last fallback: new collections with their built-in defaults, recovered from empty input.
		/// </summary>
		static void Reset()
		{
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
			// Backs up the previous saves before overwriting them, so a failed load next time can
			// use the last good copy.
			ReserveCopy(TotemsCollection.KeyForSave, "snapshot_for_boosters", "snapshot_for_levels", "snapshot_for_gameSetting");

			GameSaveData.SetSecure(TotemsCollection.KeyForSave, Model.Totems.Snapshot());
			GameSaveData.SetSecure("snapshot_for_boosters", Model.Boosters.Snapshot());
			GameSaveData.SetSecure("snapshot_for_levels", Model.Games.Snapshot());
			GameSaveData.SetSecure("snapshot_for_gameSetting", Model.Values.Snapshot());
		}

		static void ReserveCopy(params string[] k)
		{
			for (int i = 0; i < k.Length; i++)
				PlayerPrefs.SetString(k[i] + "_reseve", PlayerPrefs.GetString(k[i], string.Empty));
		}

        /// <summary>
        /// Packs the state into base64 as four blocks, each a length byte followed by little-endian
        /// ints in platform byte order.
        /// </summary>
        internal static string GetSyncstring()
        {
            if (!init)
                SceneAwake();

            int[] paramsValue = new int[]
            {
                Values.Coins, Values.Score, Values.XP, Values.Lives, // snapshot for GameValues
                Values.SyncId, Games.LastMap.Id, Games.LastLevel.Id // snapshot for GamesCollection
            };
            int[] values1 = new int[Totems.Length];
            int[] values2 = new int[Boosters.Length];
            for (int i = 0; i < values1.Length; i++)
                values1[i] = Totems[i].id << 25 | Totems[i].Count << 1 | (Totems[i].Enable ? 1 : 0);

            for (int k = 0; k < values2.Length; k++)
                values2[k] = Boosters[k].id << 25 | Boosters[k].Count << 1 | (Boosters[k].Enable ? 1 : 0);

            int[] values3 = new int[]
            {
                Values.CountWon, Values.CountLose
            };

            // The buffer has one spare byte per block, and the length byte written by Copy is
            // array bytes + 1, matching the +1 in each start step.
            byte[] bytes = new byte[(paramsValue.Length + values1.Length + values2.Length + values3.Length) * 4 + 4];
            int start = 0;

            Copy(bytes, start, paramsValue);
            start += paramsValue.Length * sizeof(int) + 1;

            Copy(bytes, start, values1);
            start += values1.Length * sizeof(int) + 1;

            Copy(bytes, start, values2);
            start += values2.Length * sizeof(int) + 1;

            Copy(bytes, start, values3);

            return Convert.ToBase64String(bytes);
        }

        internal static void SetSyncstring(string base64)
        {
            if (!init)
                SceneAwake();

            byte[] bytes = Convert.FromBase64String(base64);
            int start = 0;

            int[] paramsValue = Internal_ArrayByteToInt32(bytes, start);
            Values.Coins = paramsValue[0];
            Values.Score = paramsValue[1];
            Values.XP = paramsValue[2];
            Values.Lives = paramsValue[3];
            Values.SyncId = paramsValue[4];
            Games.OpenUpTo(paramsValue[5], paramsValue[6]);
            start += paramsValue.Length * sizeof(int) + 1;

            int[] values1 = Internal_ArrayByteToInt32(bytes, start);
            for (int i = 0; i < values1.Length; i++)
                SetTotem(values1[i]);
            start += values1.Length * sizeof(int) + 1;

            int[] values2 = Internal_ArrayByteToInt32(bytes, start);
            for (int k = 0; k < values2.Length; k++)
                SetBooster(values2[k]);
            start += values2.Length * sizeof(int) + 1;

            int[] values3 = Internal_ArrayByteToInt32(bytes, start);
            Values.CountWon = values3[0];
            Values.CountLose = values3[1];
        }

        private static void SetBooster(int value)
        {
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
            // Reads the length byte written by Copy; the extra 1 is dropped by integer division,
            // e.g. 29/4 = 7 ints.
            int[] values = new int[bytes[start++] / sizeof(int)];
            for (int i = 0, index = start; i < values.Length; i++, index += sizeof(int))
                values[i] = BitConverter.ToInt32(bytes, index);

            return values;
        }

        private static void Copy(byte[] result, int start, int[] array)
        {
            result[start++] = (byte)(array.Length * sizeof(int) + 1);
            for (int i = 0, index = start; i < array.Length; i++, index += sizeof(int))
                Array.Copy(BitConverter.GetBytes(array[i]), 0, result, index, sizeof(int));
        }
    }
}
