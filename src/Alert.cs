/*
 * Shows one alert: sets its message, takes the icon from the first AlertTypes entry whose Type
 * matches (the Image is hidden when none does), and wires the confirm button to destroy the alert
 * and run the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Alert : MonoBehaviour
{
    [Serializable]
    public class AlertTypeData
    {
        public AlertType Type;
        public Sprite Icon;
    }

    [Header("References")]
    public Image Icon;
    public TextMeshProUGUI MessageText;
    public Button ConfirmButton;
    
    [Header("Configuration")]
    public AlertTypeData[] AlertTypes;

    // Call from AlertManager to setup everything
    public void Initialize(AlertType type, string message, Action onConfirm = null)
    {
        MessageText.text = message;

        Sprite iconSprite = GetIconForType(type);
        if (iconSprite != null)
        {
            Icon.sprite = iconSprite;
            Icon.enabled = true;
        }
        else
        {
            Icon.enabled = false;
        }

        ConfirmButton.onClick.RemoveAllListeners();
        // Destroy is deferred until the end of the frame, so the onConfirm listener added after it
        // still runs on the same click.
        ConfirmButton.onClick.AddListener(() => Destroy(gameObject));
        if (onConfirm != null)
        {
            ConfirmButton.onClick.AddListener(() => onConfirm?.Invoke());
        }
    }

    private Sprite GetIconForType(AlertType type)
    {
        foreach (var data in AlertTypes)
        {
            if (data.Type == type)
                return data.Icon;
        }
        return null;
    }
}
