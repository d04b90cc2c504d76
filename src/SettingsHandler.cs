/*
 * Binds two UI toggles to fields of SettingsManager's settings data. Start copies the stored
 * values into the toggles before attaching listeners, so the first assignment does not write back.
 * After that, each toggle change fetches the settings data, updates one field and passes it to
 * SetSettingsData.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsHandler : MonoBehaviour
{
    [SerializeField]
    private Toggle _smoothCameraFollowToggle;

    [SerializeField]
    private Toggle _entityDisplayAlwaysOnToggle;

    private SettingsManager _settingsManager;

    private void Awake()
    {
        // Cached in Awake, so SettingsManager must already have registered its Instance when this
        // object wakes.
        _settingsManager = Singleton<SettingsManager>.Instance;
    }

    private void Start()
    {
        _smoothCameraFollowToggle.isOn = IsSmoothCameraFollow();
        _entityDisplayAlwaysOnToggle.isOn = IsEntityDisplayAlwaysOn();

        // Each listener receives the toggle's new isOn value as its bool argument.
        _smoothCameraFollowToggle.onValueChanged.AddListener(SetSmoothCameraFollow);
        _entityDisplayAlwaysOnToggle.onValueChanged.AddListener(SetEntityDisplayAlwaysOn);
    }

    public bool IsSmoothCameraFollow()
    {
        return _settingsManager.GetSettingsData().SmoothCameraFollow;
    }

    public void SetSmoothCameraFollow(bool isEnabled)
    {
        var settingsData = _settingsManager.GetSettingsData();
        settingsData.SmoothCameraFollow = isEnabled;
        _settingsManager.SetSettingsData(settingsData);
    }

    public bool IsEntityDisplayAlwaysOn()
    {
        return _settingsManager.GetSettingsData().EntityDisplayAlwaysOn;
    }

    public void SetEntityDisplayAlwaysOn(bool isEnabled)
    {
        var settingsData = _settingsManager.GetSettingsData();
        settingsData.EntityDisplayAlwaysOn = isEnabled;
        _settingsManager.SetSettingsData(settingsData);
    }
}
