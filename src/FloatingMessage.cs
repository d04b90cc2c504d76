/*
 * A self-destroying text popup that stays fully visible for ShowDuration seconds. It then lowers
 * its CanvasGroup alpha so that an alpha of 1 fades out over FadeDuration seconds, and destroys
 * itself at zero.
 */
using UnityEngine;
using TMPro;

public class FloatingMessage : MonoBehaviour
{
    [Header("Settings")]
    public float ShowDuration = 3f;
    public float FadeDuration = 2f;

    [Header("References")]
    public TextMeshProUGUI MessageText;
    public CanvasGroup CanvasGroup;

    public void Initialize(string message)
    {
        MessageText.text = message;
    }

    private void Update()
    {
        ShowDuration -= Time.deltaTime;
        if (ShowDuration <= 0)
        {
            CanvasGroup.alpha -= Time.deltaTime / FadeDuration;
            if (CanvasGroup.alpha <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
