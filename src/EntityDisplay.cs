/*
 * Shows a parent entity's username, health and stamina bars and a death countdown, refreshed each
 * frame from networked state. Awake finds the Entity among the parents and an optional Player on
 * it. Update does nothing until the entity's network object is valid, then refreshes each element.
 * The bars write to their sliders only when a value differs from cached copies of the last values
 * written.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EntityDisplay : MonoBehaviour
{
    [Header("Configuration")]
    public TextMeshProUGUI UserNameText;
    public Slider HealthBar;
    public Slider StaminaBar;
    public TextMeshPro DeathTimerText;

    private Entity _entity;
    private Player _player;

    /// <summary>
    /// The caches start as null and zero, so the first frame with a username or non-zero stats
    /// always writes to the UI.
    /// </summary>
    private string _cachedUsername;
    private float _cachedHealthMax;
    private float _cachedHealthCurrent;
    private float _cachedStaminaMax;
    private float _cachedStaminaCurrent;

    private void Awake()
    {
        _entity = GetComponentInParent<Entity>();
        _entity.TryGetComponent<Player>(out _player);
    }

    private void Update()
    {
        if (_entity == null || _entity.Object == null || !_entity.Object.IsValid)
            return;

        UpdateUsername();
        UpdateHealthBar();
        UpdateStaminaBar();

        if (_entity.NetworkedState.isDying)
        {
            DeathTimer();
        }
    }

    private void UpdateUsername()
    {
        if (_player == null) return;

        string currentUsername = _player.PlayerData.Username.ToString();

        if (currentUsername != _cachedUsername)
        {
            UserNameText.text = currentUsername ?? "";
            _cachedUsername = currentUsername;
        }
    }

    private void UpdateHealthBar()
    {
        var maxValue = _entity.NetworkedStats.healthMax;
        var currentValue = _entity.NetworkedStats.healthCurrent;

        // Because && binds tighter than ||, the bar is hidden while dying, or when the setting is
        // off and the entity is at full value; 80 of 100 stays visible under either setting.
        if (_entity.NetworkedState.isDying
        || !SettingsManager.Instance.GetSettingsData().EntityDisplayAlwaysOn
        && maxValue == currentValue)
        {
            HealthBar.gameObject.SetActive(false);
            return;
        }
        else
        {
            HealthBar.gameObject.SetActive(true);
        }

        if (maxValue != _cachedHealthMax || currentValue != _cachedHealthCurrent)
        {
            this.HealthBar.maxValue = maxValue;
            this.HealthBar.value = currentValue;

            _cachedHealthMax = maxValue;
            _cachedHealthCurrent = currentValue;
        }
    }

    private void UpdateStaminaBar()
    {
        var maxValue = _entity.NetworkedStats.staminaMax;
        var currentValue = _entity.NetworkedStats.staminaCurrent;

        if (_entity.NetworkedState.isDying
        || !SettingsManager.Instance.GetSettingsData().EntityDisplayAlwaysOn
        && maxValue == currentValue)
        {
            StaminaBar.gameObject.SetActive(false);
            return;
        }
        else
        {
            StaminaBar.gameObject.SetActive(true);
        }

        if (maxValue != _cachedStaminaMax || currentValue != _cachedStaminaCurrent)
        {
            this.StaminaBar.maxValue = maxValue;
            this.StaminaBar.value = currentValue;

            _cachedStaminaMax = maxValue;
            _cachedStaminaCurrent = currentValue;
        }
    }

    private void DeathTimer()
    {
        if (!DeathTimerText.gameObject.activeSelf)
        {
            DeathTimerText.gameObject.SetActive(true);
        }

        // A null remaining time becomes 0. Rounding up makes 2.3 seconds show as 3, and only at 0
        // or below is the text hidden.
        var remainingTime = _entity.DeathTimer.RemainingTime(_entity.Runner).GetValueOrDefault();
        DeathTimerText.text = Mathf.Ceil(remainingTime).ToString("F0");

        if (remainingTime <= 0f)
        {
            DeathTimerText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// When the parent's x scale is negative, a local x scale of -1 cancels it, so the text under a
    /// flipped entity is not mirrored.
    /// </summary>
    private void LateUpdate()
    {
        // Keep UI pointing in the correct direction
        transform.localScale = transform.parent.localScale.x > 0f
            ? new Vector3(1, 1, 1)
            : new Vector3(-1, 1, 1);
    }
}
