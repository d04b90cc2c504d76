// Stand-in for Unity's UnityEngine.Application: the program's version, its StreamingAssets folder,
// the -batchmode argument, URLs printed for the person to open, and Quit ending the loop.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// The entry program's informational version, without any build metadata.
        /// </summary>
        public static string version
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly();
                string informational = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return (informational ?? assembly?.GetName().Version?.ToString() ?? "1.0").Split('+')[0];
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static bool isBatchMode => Array.IndexOf(Environment.GetCommandLineArgs(), "-batchmode") >= 0;

        public static void OpenURL(string url)
        {
            Console.WriteLine($"Open in a browser: {url}");
        }

        /// <summary>
        /// Sends OnApplicationQuit, saves PlayerPrefs and ends the frame loop.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.Quit();
        }
    }
}
