// Stand-in for the Unity engine's Application (not the real engine): the folder where a game's saved data is kept.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // A folder on this machine, made when missing: STANDIN_DATA_PATH when set (the tests point it at
        // a scratch folder of their own), else one under the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STANDIN_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "StandInGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
