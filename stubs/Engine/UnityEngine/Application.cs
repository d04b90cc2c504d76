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
        /// The version the build gives every assembly of the program (Directory.Build.props),
        /// without build metadata.
        /// </summary>
        public static string version => typeof(Application).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];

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
