/*
 * Keeps the death and win counts and the audio settings, and reads and writes them together with
 * Inventory.DiscoveredTypes in a plain text file under the user's Personal folder. The file holds
 * one value per line: deaths, wins, a comma-separated list of discovered item type names, music
 * volume and sound-effect volume. LoadData accepts files that stop after the type names, and
 * SaveData always writes all five lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace MetroidGame
{
    public class SavedStateComponent
        : FrameworkComponent
    {
        public int Deaths,
            Wins;
        string SAVE_FILE = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "SavedGames", "MetroidGame", "SaveData.txt");
        /// <summary>
        /// Maps a 0 to 1 setting onto 0 to 0.35 of MediaPlayer volume; for example, 0.8 sets 0.28,
        /// and reading 0.28 back gives 0.8.
        /// </summary>
        public float MusicVolume
        {
            get { return MediaPlayer.Volume / 0.35f; }
            set { MediaPlayer.Volume = value * 0.35f; }
        }

        public SavedStateComponent()
        {
        }

        public void LoadData()
        {
            if (!File.Exists(SAVE_FILE))
                return;

            using (StreamReader reader = File.OpenText(SAVE_FILE))
            {
                Deaths = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);
                Wins = int.Parse(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);

                var assembly = System.Reflection.Assembly.GetAssembly(typeof(Item));
                string[] typeNames = reader.ReadLine().Split(',');
                foreach (string name in typeNames)
                {
                    // Names are resolved in the MetroidGame namespace with throwOnError false, so
                    // unknown names are skipped; the Contains check keeps repeated names from
                    // adding duplicates.
                    Type itemType = assembly.GetType("MetroidGame." + name, false);
                    if ((itemType != null) && (!Inventory.DiscoveredTypes.Contains(itemType)))
                        Inventory.DiscoveredTypes.Add(itemType);
                }

                // Defaults set before the end-of-stream check, so they apply when the file ends
                // after the type names.
                MusicVolume = 0.8f;
                SoundEffect.MasterVolume = 0.8f;

                if (reader.EndOfStream)
                    return;

                // Invariant culture keeps the decimal separator the same as the one SaveData
                // writes.
                MusicVolume = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);
                SoundEffect.MasterVolume = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture.NumberFormat);
            }
        }

        public void SaveData()
        {
            if (File.Exists(SAVE_FILE))
                File.Delete(SAVE_FILE);

            string saveDir = Path.GetDirectoryName(SAVE_FILE);
            Directory.CreateDirectory(saveDir);
            using (StreamWriter writer = File.CreateText(SAVE_FILE))
            {
                writer.WriteLine(Deaths);

                writer.WriteLine(Wins);

                var names = new List<string>();
                for (int i = 0; i < Inventory.DiscoveredTypes.Count; i++)
                    names.Add(Inventory.DiscoveredTypes[i].Name);
                writer.WriteLine(String.Join(",", names));

                writer.WriteLine(MusicVolume.ToString(CultureInfo.InvariantCulture.NumberFormat));
                writer.WriteLine(SoundEffect.MasterVolume.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
        }
    }
}
