/*
 * A scene singleton that holds the current settings asset; the setter replaces the reference it
 * returns.
 */
using UnityEngine;

public class SettingsManager : Singleton<SettingsManager>
{
    
    [SerializeField] private SettingsData _settingsData;

    public SettingsData GetSettingsData()
    {
        return _settingsData;
    }

    public void SetSettingsData(SettingsData newSettingsData)
    {
        _settingsData = newSettingsData;
    }
}
