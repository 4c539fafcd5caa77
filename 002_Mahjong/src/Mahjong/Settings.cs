/*
 * Holds game-wide constants and PlayerPrefs-backed player values as nested static classes on a
 * MonoBehaviour whose lifecycle methods are empty. Values covers star thresholds, score factors,
 * timers and the online bet; View covers movement and fade timings. Social and
 * View.TilesCollection read or write PlayerPrefs on every access, so no value is cached here and
 * each write goes straight through PlayerPrefs.
 */
using UnityEngine;

namespace Mahjong
{
    public class Settings : MonoBehaviour
    {
        public static class Main
        {
            public const bool APPLICATION_RELEASE = false;
            public const string StoreType = "gp";
        }

		public static class Values
		{
			/// <summary>
			/// The three star times fall from 0.7 for three stars to 0.05 for one.
			/// </summary>
			public const float TimePosiotionStar3 = 0.7f;
			public const float TimePosiotionStar2 = 0.35f;
			public const float TimePosiotionStar1 = 0.05f;
			
			public const int FactorPlayWithStars3 = 10;
			public const int FactorPlayWithStars2 = 5;
			public const int FactorPlayWithStars1 = 3;
			public const int FactorPlayWithStars0 = 1;
			
			public const float PartScoreForStar3 = 0.6f;
			public const float PartScoreForStar2 = 0.4f;
			public const float PartScoreForStar1 = 0.2f;
			
			public const float FactorTotalTime = 2.9f;
			
			public const float TimeStopInterval = 5f;
			
			/// <summary>
			/// Twenty minutes expressed in seconds: 20 * 60 = 1200.
			/// </summary>
			public const float TimeForRecoveryLifes = 20 * 60f; // 20 минут

            /// <summary>
            /// OnlineController compares the player's coins with this before searching for a match
            /// and sends it with the search request.
            /// </summary>
            public const int  OnlineBet = 25;
		}
        
        #region Monobehavior
        
		void Awake()
		{

		}

		void Start()
		{
		}
		
		#endregion

        public static class Social
        {
            public static string Id
            {
                // Each Social property uses its own PlayerPrefs key and returns an empty string
                // when nothing is stored.
                get { return PlayerPrefs.GetString("user_id", string.Empty); }
                set { PlayerPrefs.SetString("user_id", value); }
            }

            public static string FirstName
            {
                get { return PlayerPrefs.GetString("user_first_name", string.Empty); }
                set { PlayerPrefs.SetString("user_first_name", value); }
            }

            public static string LastName
            {
                get { return PlayerPrefs.GetString("user_last_name", string.Empty); }
                set { PlayerPrefs.SetString("user_last_name", value); }
            }

            public static AuthType AuthType
            {
                // With nothing stored, -1 is cast to AuthType, which need not match a named
                // member.
                get { return (AuthType) PlayerPrefs.GetInt("auth_type", -1); }
                set { PlayerPrefs.SetInt("auth_type", (int) value); }
            }

            public static string Avatar
            {
                get { return PlayerPrefs.GetString("user_avatar", string.Empty); }
                set { PlayerPrefs.SetString("user_avatar", value); }
            }
        }

        public static class View
        {
            public const float SpeedMoveFieldTiles = 4f;
            public const float IntervalAutoplay = 0.25f;
            public const float TimeBlackoutSceneSwitching = 0.5f;
            public const float TimeBlackoutShowDialog = 0.25f;
            public static int TilesCollection
            {
                // Returns -1 when no collection has been saved.
                get { return PlayerPrefs.GetInt("tiles_collection", -1); }
                set { PlayerPrefs.SetInt("tiles_collection", value); }
            }
            /// <summary>
            /// Unlike the other stored settings, Music lives only in memory and is not written to
            /// PlayerPrefs.
            /// </summary>
            public static bool Music { get; set; }
        }
    }
}
