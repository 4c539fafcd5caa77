/*
 * Keeps the player's settings flags and counters (score, coins, XP, lives, base lives) plus two
 * timestamps, and converts them to and from a Base64 string of ten ints. Score, coins, XP and
 * lives are held only as value XOR a random key that is renewed on every write, so the getters
 * must XOR with the current key. Recovery acts once per instance. Snapshot writes the fields in
 * the order Recovery reads them, so the two index lists must change together.
 */
using System;
using Tools = UtilsLibrary.Tools;

namespace Mahjong.Model
{
    public class GameValues : IModelData
    {
        #region Accesors

        public bool Backlight
        {
            get
            {
                return backlight;
            }
            set
            {
                backlight = value;
            }
        }

        public bool Music
        {
            get { return music; }
            set { music = value; }
        }

        public bool Sound
        {
            get { return sound; }
            set { sound = value; }
        }

        public int Score
        {
            get { return scoreSafe ^ keyScore; }
            set
            {
                // Unlike the level values, every write is accepted and re-keyed, including a lower
                // value.
                keyScore = random.Next();
                scoreSafe = value ^ keyScore;
            }
        }

        public int Coins
        {
            get { return coinsSafe ^ keyCoins; }
            set
            {
                keyCoins = random.Next();
                coinsSafe = value ^ keyCoins;
            }
        }


        public int LivesBase
        {
            get { return lifesBase; }
            set { lifesBase = value; }
        }

        public int Lives
        {
            get { return lifesSafe ^ keyLifes; }
            set
            {
                keyLifes = random.Next();
                lifesSafe = value ^ keyLifes;
            }
        }

        public int XP
        {
            get { return xpSafe ^ keyXP; }
            set
            {
                keyXP = random.Next();
                xpSafe = value ^ keyXP;
            }

        }


        public long TimeInfinity
        {
            // The high int holds bits 32 to 63 and the low int bits 1 to 31; bit 0 is not stored,
            // so setting 5 reads back 4.
            get
            { return (long)timeInfinityA << 32 | (long)timeInfinityB << 1; }
            set
            {
                timeInfinityA = (int)(value >> 32);
                // Shifted right by one and masked to 31 bits, so the stored int is never negative.
                timeInfinityB = (int)((value >> 1) & int.MaxValue);
            }
        }

        public long TimeLastGame
        {
            get
            { return (long)timeLastGameA << 32 | (long)timeLastGameB << 1; }
            set
            {
                timeLastGameA = (int)(value >> 32);
                timeLastGameB = (int)((value >> 1) & int.MaxValue);
            }
        }


        public int CountLose { get; internal set; }

        public int CountWon { get; internal set; }

        public int SyncId { get; internal set; }


        public bool IsInfinity
        {
            get
            {
                // Compares the current local time with TimeInfinity read as a DateTime binary
                // value; while TimeInfinity is 0 this is the earliest DateTime, so the result is
                // false.
                return
                    DateTime.Now < DateTime.FromBinary(TimeInfinity);
            }
        }

        public bool SendInit { get; set; }

        #endregion

        #region Methods

        public void Recovery(string base64string)
        {
            if (valuesInit == false)
            {
                // An empty string keeps the constructor defaults but still marks the values as
                // initialized, so later calls are ignored.
                if (base64string.Length > 0)
                {
                    var deserialization = Convert.FromBase64String(base64string);
                    var fields = Tools.Convert.ArrayByteToInt(deserialization);

                    SetFlagsFromInt(fields[0]);

                    // Each setter draws a new key; the time halves go straight into their fields.
                    Score = fields[1];
                    Coins = fields[2];
                    XP = fields[3];
                    Lives = fields[4];
                    LivesBase = fields[5];
                    timeLastGameA = fields[6];
                    timeLastGameB = fields[7];
                    timeInfinityA = fields[8];
                    timeInfinityB = fields[9];
                }
                valuesInit = true;
            }
        }


        public string Snapshot()
        {
            var fieldsFlag = GetFlagsToInt();

            // Index 0 holds the flags, 1 score, 2 coins, 3 XP, 4 lives, 5 base lives, 6 and 7 the
            // last-game time, 8 and 9 the infinity time; CountLose, CountWon and SyncId are not
            // included.
            var fields = new int[10] {
                fieldsFlag, Score, Coins, XP, Lives, LivesBase,
            timeLastGameA,timeLastGameB,timeInfinityA,timeInfinityB
            };

            var serialization = Tools.Convert.ArrayIntToByte(fields);
            return Convert.ToBase64String(serialization);
        }

        int GetFlagsToInt()
        {
            // Argument order sets the bits: music bit 0, sound bit 1, backlight bit 2, matching
            // SetFlagsFromInt.
            return CompressBooleans(music, sound, backlight);
        }

        void SetFlagsFromInt(int flags)
        {
            music = (flags & 1) > 0;
            sound = (flags & 2) > 0;
            backlight = (flags & 4) > 0;

        }
        int CompressBooleans(params bool[] args)
        {
            int result = 0;
            // Each argument goes to the bit of its position; arguments past the 32nd are dropped
            // because an int has 32 bits.
            for (int i = 0; i < args.Length && i < 32; i++)
            {
                result |= (args[i] ? 1 : 0) << i;
            }
            return result;
        }

        #endregion

        #region Fields and Construct

        public const string KeyForSave = "snapshot_for_gameSetting";
        public const bool SecureDate = true;

        public GameValues()
        {
            // The random source must be set first because the masked setters below draw keys from
            // it.
            random = Utils.RandomValue;
            Score = 0;
            // A new player starts with 250 coins and 5 lives; lifesBase is assigned before Lives
            // copies it.
            Coins = 250;
            XP = 0;
            lifesBase = 5;
            Lives = lifesBase;
        }

        int timeLastGameA, timeLastGameB;
        int timeInfinityA, timeInfinityB;

        bool backlight = true;
        bool music;
        bool sound;

        bool valuesInit;

        int scoreSafe;
        int coinsSafe;
        int xpSafe;
        int lifesSafe, lifesBase;

        int keyScore, keyCoins, keyXP, keyLifes;

        System.Random random;


        #endregion
    }
}
