/*
 * Shows an area name with an optional PvP marker by fading a canvas group in, holding it, fading
 * it out and then destroying its own object. Awake makes the group transparent, and Initialize
 * then sets the text and marker and starts the coroutine.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Displays area name transition with fade in/out effects
/// </summary>
public class AreaAnnouncement : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TextMeshProUGUI _areaNameText;
    [SerializeField] private GameObject _pvpIndicator;
    [SerializeField] private CanvasGroup _canvasGroup;
    
    [Header("Settings")]
    [SerializeField] private float _fadeInDuration = 1f;
    [SerializeField] private float _displayDuration = 3f;
    [SerializeField] private float _fadeOutDuration = 2f;
    
    private void Awake()
    {
        // Start invisible
        _canvasGroup.alpha = 0f;
    }

    public void Initialize(string areaName, bool isPvP)
    {
        _areaNameText.text = areaName;
        _pvpIndicator.SetActive(isPvP);
        StartCoroutine(ShowAnnouncement());
    }

    private IEnumerator ShowAnnouncement()
    {
        // Fade in
        float elapsedTime = 0f;
        while (elapsedTime < _fadeInDuration)
        {
            // Alpha follows the elapsed share of the fade. For example, a 1 second fade at 0.5
            // seconds elapsed gives alpha 0.5. A zero duration skips the loop, so there is no
            // division by zero.
            _canvasGroup.alpha = Mathf.Lerp(0f, 1f, elapsedTime / _fadeInDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        // The loop ends before reaching its end value, so alpha is set to exactly 1 here. The text
        // then stays fully visible for the display time, measured in scaled seconds.
        _canvasGroup.alpha = 1f;
        yield return new WaitForSeconds(_displayDuration);
        
        // Fade out
        elapsedTime = 0f;
        while (elapsedTime < _fadeOutDuration)
        {
            _canvasGroup.alpha = Mathf.Lerp(1f, 0f, elapsedTime / _fadeOutDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        // The fade-out also stops short of 0, so alpha is forced to 0 before the object is
        // destroyed.
        _canvasGroup.alpha = 0f;
        
        // Destroy after fade out
        Destroy(gameObject);
    }
}
