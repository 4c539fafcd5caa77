/*
 * Owns the ten maps, drives level unlocking across them, loads level definitions from text, and
 * saves or restores all progress as one Base64 string. Init fills each level's tile set and
 * factors from lines read map by map, and Recovery rebuilds progress from a Snapshot or, for an
 * empty string, opens the first map; each acts once per instance. OpenNext moves the last unlocked
 * level forward within a map and on to the next map after its twelfth level. Select sets
 * CurrentMap and CurrentLevel for the game being played.
 */
using System;
using System.IO;

namespace Mahjong.Model
{
    public class GamesCollection : IModelData
    {
        #region Accesors

        public GameMap this[int index]
        {
            get { return maps[index]; }
            private set { maps[index] = value; }
        }

        public GameMap LastMap
        {
            get { return maps[indexLastMap]; }
        }

        public bool IsInit
        {
            get { return initCollection; }
            set { initCollection = value; }
        }

        public bool IsOpenMap { get; set; }

        public bool IsOpenLevel { get; set; }

        public int IndexLastMap
        {
            get { return indexLastMap; }
            set { indexLastMap = Clamp(value, 0, maps.Length - 1); }
        }

        public GameLevel LastLevel
        {
            get { return maps[indexLastMap].LastLevel; }
        }

        public int StarsReceived
        {
            get
            {
                int result = 0;
                // Only maps up to the last unlocked one count, even if a later map holds stars.
                for (int i = 0; i < maps.Length && i <= IndexLastMap; i++)
                {
                    result += maps[i].StarsReceived;
                }
                return result;
            }
        }

        public bool CurrentLevelIsLast
        {
            // True when the selected level is the furthest unlocked one; comparing by global Index
            // means levels on other maps never match.
            get { return CurrentLevel.Index == LastLevel.Index; }
        }

        #endregion

        #region Recovery in Serializable

        public void Init(StringReader reader)
        {
            if (!initCollection)
            {
                int levelsRead = 0;
                int mapIndex = 0, levelIndex = 0;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Blank lines and lines starting with '#' are skipped and do not advance the
                    // level position.
                    if (line.Length == 0 || line[0] == '#')
                        continue;
                    // Each line is 'tiles;settings': part 0 is a comma list of tile counts for
                    // TileTypeCollection, part 1 the star factor and score factor for
                    // GameLevel.Init.
                    var parts = line.Split(';');
                    maps[mapIndex][levelIndex].Init(parts[1], //$ Settings Level
                                        new TileTypeCollection(parts[0]));

                    // Stops after CountLevels (120) definitions, so extra lines are not read; with
                    // fewer lines the remaining levels stay uninitialized.
                    if (++levelsRead >= GamesCollection.CountLevels)
                        break;
                    // Levels fill one map before moving on: the 13th definition becomes map 1,
                    // level 0.
                    if (++levelIndex >= GameMap.Count)
                    {
                        levelIndex = 0; mapIndex++;
                    }
                }
                initCollection = true;
            }
        }

        public void Recovery(string recoveryString)
        {
            if (!recoveryCollections)
            {
                int savedIndexLastMap = 0;

                if (recoveryString == null || recoveryString.Length == 0)
                {
                    // With nothing saved, the first map is opened, since indexLastMap is still 0
                    // here.
                    LastMap.Open();
                }
                else
                {
                    #region Recovery
                    byte[] bytes = Convert.FromBase64String(recoveryString);

                    // Saved data is a two-byte header followed by whole maps of 146 bytes, e.g.
                    // two maps make 2 + 292 = 294 bytes; any other length throws.
                    int savedMapCount = (bytes.Length - HeaderLenght) / GameMap.CountBytes;

                    savedIndexLastMap = bytes[0];
                    if (bytes.Length != savedMapCount * GameMap.CountBytes + HeaderLenght)
                        throw new Exception("Invalid deserialization data.");

                    for (int i = 0; i < savedMapCount; i++)
                    {
                        // Maps beyond the saved count keep their constructor state.
                        maps[i].Deserialization(bytes, HeaderLenght + i * GameMap.CountBytes);
                    }
                    #endregion
                }
                // Clamped to 0 to 9 through the property.
                IndexLastMap = savedIndexLastMap;
                recoveryCollections = true;
            }
        }

        public string Snapshot()
        {
            // Saves every map up to the last unlocked one and extends to the last bought map after
            // it, including unbought maps in between; e.g. last map 1 with map 4 bought saves maps
            // 0 to 4.
            var countSavedMaps = indexLastMap + 1;
            for (int i = indexLastMap + 1; i < maps.Length; i++)
            {
                if (maps[i].MapBuy)
                {
                    countSavedMaps = i + 1;
                }
            }

            var serializeLenght = GameMap.CountBytes * countSavedMaps + HeaderLenght;
            var result = new byte[serializeLenght];
            // Header byte 1 is left as 0.
            result[0] = (byte)indexLastMap;

            for (int i = 0; i < countSavedMaps; i++)
            {
                maps[i].Serialization(result, HeaderLenght + i * GameMap.CountBytes);
            }
            return Convert.ToBase64String(result);
        }

        #endregion

        public void Select(int indexLevel, int indexMap)
        {
            if (indexMap < 0 || indexMap > GamesCollection.CountMaps)
                throw new Exception("Incorrect select maps: " + indexMap);
            if (indexLevel < 0 || indexLevel > GamesCollection.CountLevels)
                throw new Exception("Incorrect select level: " + indexLevel);

            CurrentMap = maps[indexMap];
            // The modulo lets a global level number be passed: 29 becomes level 5 of the chosen
            // map.
            CurrentLevel = CurrentMap[indexLevel % GameMap.Count];
        }

        #region ProcessOpening

        public void OpenNext()
        {
            DebugF.Log("Open next: ", LastLevel.Id);
            // After the twelfth level, the next map opens only if there is one and this one was
            // passed by stars or bought.
            if (LastLevel.Id == GameMap.Count - 1)
            {
                // Stays on the current map when it is not yet passed or is the last one; IsOpenMap
                // is then left unchanged.
                if (LastMap.IsPassedByStarOrBuy && indexLastMap < maps.Length - 1)
                {
                    IndexLastMap++;
                    LastMap.Open();
                    IsOpenMap = true;
                }
            }
            else
            {
                LastMap.OpenNext();
                IsOpenLevel = true;
            }
        }

        public void OpenUpTo(int mapLast, int levelLast)
        {
            // Acts only when the target lies beyond both the current last map and the current last
            // level id; otherwise nothing changes.
            if (mapLast > LastMap.Id &&
                levelLast > LastLevel.Id)
            {
                if (mapLast > (maps.Length - 1))
                    mapLast = maps.Length - 1;

                for (int i = 0; i < mapLast; i++)
                {
                    // CountLevels is larger than a map's level count, so GameMap.OpenUpTo reduces
                    // it to all 12 levels and marks the map bought.
                    maps[i].OpenUpTo(GamesCollection.CountLevels);
                }
                // The target map is opened up to levelLast and, like the earlier ones, marked
                // bought.
                maps[mapLast].OpenUpTo(levelLast);

                IndexLastMap = mapLast;
            }
        }

        #endregion

        #region Miscellaneous Methods
        int Clamp(int value, int min, int max)
        {
            if (value < min)
                value = min;
            else
                if (value > max)
                value = max;
            return value;
        }


        #endregion

        #region Fields and Construct

        public const string KeyForSave = "snapshot_for_levels";
        public const int CountMaps = 10;
        public const int CountLevels = CountMaps * GameMap.Count;
        public const int HeaderLenght = 2;
        public const bool SecureDate = true;

        /// <summary>
        /// One collect prize per map; the constructor checks that the length matches CountMaps.
        /// </summary>
        int[] prizesCollect = new int[] { 15, 15, 25, 50, 50, 75, 75, 100, 100, 125 };

        public GameMap[] maps;

        public GameLevel CurrentLevel;
        public GameMap CurrentMap;

        bool recoveryCollections;

        bool initCollection;

        int indexLastMap;

        public GamesCollection()
        {
            if (prizesCollect.Length != CountMaps)
            {
                throw new Exception("PrizesCollect incorrect initialized! Length: " + prizesCollect.Length);
            }
            maps = new GameMap[CountMaps];
            for (int i = 0; i < CountMaps; i++)
            {
                // Map names come from the localized text keys map_0 to map_9.
                maps[i] = new GameMap(i, prizesCollect[i], TextManager.GetString("map_" + i));
            }
        }
        #endregion
    }
}
