/*
 * Keeps high scores as one XML-serialized table on the save device, with Standard entries in slots
 * 0-9 and Hardcore entries in slots 10-19. LoadHighScores slices out one game type's ten entries,
 * and IsNewHighScore checks a score against the lowest of them. SaveHighScore reloads the full
 * table, inserts the score into the current type's slice and writes it back through
 * SaveHighScores. Load and save exceptions are swallowed, and a removed storage device turns each
 * operation into a no-op, an empty result or false.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TestChamber.Levels
{
    [Serializable]
    public struct HighScoreData
    {
        public string[] PlayerName;
        public int[] Score;
        /// <summary>
        /// A default value has Count 0 and null arrays, which callers treat as no table loaded.
        /// </summary>
        public int Count;

        public HighScoreData(int count)
        {
            PlayerName = new string[count];
            Score = new int[count];
            Count = count;
        }

        public HighScoreData(string[] names, int[] scores)
        {
            // The arrays are stored as given, not copied, and Count comes from names, so scores
            // must be at least as long.
            PlayerName = names;
            Score = scores;
            Count = names.Length;
        }
    }

    public static class Highscores
    {
        public static void SaveHighScores(HighScoreData data)
        {
            try
            {
                if (!GlobalShare.StorageDeviceRemoved)
                {
                    GlobalShare.MyPCSaveDevice.Save(GlobalShare.containerName,
                        GlobalShare.fileName_highscores,
                        stream =>
                        {
                            using (StreamWriter writer = new StreamWriter(stream))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
                                serializer.Serialize(stream, data);
                            }
                        });
                }
            }
            catch { }
        }

        public static HighScoreData LoadAllHighScores()
        {
            // Stays at its default, with Count 0, unless the file exists and deserialization
            // completes; an exception leaves it empty.
            HighScoreData data = new HighScoreData();
            try
            {
                if (!GlobalShare.StorageDeviceRemoved &&
                    GlobalShare.MyPCSaveDevice.FileExists(GlobalShare.containerName, GlobalShare.fileName_highscores))
                {
                    GlobalShare.MyPCSaveDevice.Load(GlobalShare.containerName,
                        GlobalShare.fileName_highscores,
                        stream =>
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
                                data = (HighScoreData)serializer.Deserialize(stream);
                            }
                        });
                }
            }
            catch { }
            return data;
        }

        //
        // Types of levels: Standard = 0-9, Hardcore = 10-19
        //
        public static HighScoreData LoadHighScores(GameType type)
        {
            HighScoreData fullData = LoadAllHighScores();
            if (fullData.Count <= 0)
                return fullData;
            
            int numScoresDisplayed = 10;
            int offset = 0;

            HighScoreData data = new HighScoreData(numScoresDisplayed);
            
            // Standard reads slots 0-9 and Hardcore slots 10-19; any other type keeps offset 0.
            if(type == GameType.Standard)
                offset = 0;
            else if(type == GameType.Hardcore)
                offset = numScoresDisplayed;

            for (int i = 0; i < numScoresDisplayed; i++)
            {
                data.PlayerName[i] = fullData.PlayerName[i + offset];
                data.Score[i] = fullData.Score[i + offset];
            }
            return data;
        }

        public static bool IsNewHighScore(int score)
        {
            if (GlobalShare.StorageDeviceRemoved)
                return false;

            HighScoreData data = LoadHighScores(GlobalShare.GameType);

            // With no table any score counts as new; otherwise it must beat the tenth, lowest
            // shown entry, so a tie does not qualify.
            if (data.Count < 1)
                return true;

            return score > data.Score[data.Count-1];
        }

        public static void SaveHighScore(int score)
        {
            if (GlobalShare.StorageDeviceRemoved)
                return;

            HighScoreData data = LoadAllHighScores();

            // Without a stored table there is nothing to insert into, so the score is not saved.
            if (data.Count < 1)
                return;

            int newScoreLoc = -1;
            // buffer and bufferTop bound the current type's slice: 0 to 10 for Standard, 10 to 20
            // otherwise.
            int buffer = (GlobalShare.GameType == GameType.Standard) ? 0 : 10;
            int bufferTop = (GlobalShare.GameType == GameType.Standard) ? 10 : 20;

            // Entries are kept in descending order, so the first slot the new score strictly beats
            // is its insertion point.
            for (int i = buffer; i < bufferTop; i++)
            {
                if (score > data.Score[i])
                {
                    newScoreLoc = i;
                    break;
                }
            }

            // Example: Standard scores 100, 90, ..., 10 and a score of 95 give slot 1. Entries 1-8
            // move down to 2-9, the old tenth entry is dropped, and slot 1 gets the gamer tag and
            // 95. Copying from the bottom up moves each entry before it is overwritten.
            if (newScoreLoc > -1)
            {
                // new high score
                for (int i = bufferTop - 1; i > newScoreLoc; i--)
                {
                    data.PlayerName[i] = data.PlayerName[i - 1];
                    data.Score[i] = data.Score[i - 1];
                }

                data.PlayerName[newScoreLoc] = GlobalShare.GamerTag;
                data.Score[newScoreLoc] = score;

                SaveHighScores(data);
            }
        }
    }
}
