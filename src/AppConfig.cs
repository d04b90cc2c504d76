/*
 * Reads a JSON file from Unity's StreamingAssets folder into an AppConfig instance and keeps it in
 * a static property for the rest of the program. Load gets the text from LoadJsonAsync, parses it
 * with JsonUtility and reports success as a bool, while IsLoaded tells whether a parsed value is
 * currently held.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using System.IO;


#nullable enable
[System.Serializable]
public class AppConfig
{
    public string appIdFusion;
}

public static class AppConfigLoader
{
    private const string FileName = "config.json";
    public static AppConfig? Loaded { get; private set; }

    public static bool IsLoaded
    {
        get
        {
            return Loaded is not null;
        }
    }

    /// <summary>Load and parse StreamingAssets/config.json asynchronously</summary>
    public static async Task<bool> Load()
    {
        try
        {
            var json = await LoadJsonAsync();
            // A missing or empty file returns false without touching Loaded, so a value from an
            // earlier successful load stays in place.
            if (string.IsNullOrEmpty(json)) return false;

            Loaded = JsonUtility.FromJson<AppConfig>(json);
            Debug.Log("[AppConfig] Loaded successfully");
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError($"[AppConfig] Load/parse failed: {ex.Message}");
            // An exception while reading or parsing clears Loaded, so IsLoaded reads false
            // afterwards.
            Loaded = null;
            return false;
        }
    }

    private static async Task<string?> LoadJsonAsync()
    {
        var path = System.IO.Path.Combine(
            Application.streamingAssetsPath,
            FileName
        );

        if (!System.IO.File.Exists(path))
        {
            Debug.LogError($"[AppConfig] File not found: {path}");
            return null;
        }

        // Read all text asynchronously
        return await System.IO.File.ReadAllTextAsync(path);
    }
}
