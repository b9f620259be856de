/*
 * Static front for the active ISoundEngine plus a registry of sound categories. AddSoundToCategory
 * makes a name for each file, loads it through Instance and records it, so SetInstance must run
 * first. PlayCategorySound plays a random member and returns its name for later IsSoundActive or
 * StopSound calls.
 */
using System;
using System.Collections.Generic;

namespace NinjaRobot
{
    static public class SoundEngine
    {
        static private readonly Dictionary<string, int> categoryCount = new Dictionary<string, int>();
        static private readonly Dictionary<string, List<string>> categoryToSounds = new Dictionary<string, List<string>>();

        static public global::SoundEngine.ISoundEngine Instance { get; private set; }

        static public void SetInstance(global::SoundEngine.ISoundEngine soundEngine)
        {
            Instance = soundEngine;
        }

        public static void AddSoundToCategory(string category, string path)
        {
            if (!categoryCount.ContainsKey(category))
            {
                categoryCount.Add(category, 0);
                categoryToSounds.Add(category, new List<string>());
            }

            // Names are the category plus a running count: the first two files in category "x"
            // load as "x0" and "x1".
            string sound = category + categoryCount[category];
            categoryCount[category]++;
            categoryToSounds[category].Add(sound);
            Instance.LoadSound(sound, path);

        }

        public static string PlayCategorySound(string category)
        {
            // An unknown category plays nothing and returns an empty name.
            if (!categoryCount.ContainsKey(category))
                return string.Empty;
            
            int rand = Rand.Next(categoryToSounds[category].Count);
            string sound = categoryToSounds[category][rand];
            Instance.PlaySound(sound);
            return sound;
        }
    }
}
