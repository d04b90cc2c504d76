/*
 * Animates a UI element's scale and opacity. Pointer events only pick a target scale, a multiple
 * of the scale recorded in Start, and Update eases the RectTransform toward it each frame. While a
 * fade runs it takes over Update instead, moving CanvasGroup alpha at a constant rate while easing
 * the scale; FadeIn and FadeOut each clear the other's flag, so the latest call wins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [Header("References")]
    public RectTransform rectTransform;
    public CanvasGroup canvasGroup;
    protected Vector3 initialScale;
    protected Vector3 targetScale;
    protected bool isHovered = false;
    protected bool isPressed = false;

    [Header("Hover")]
    public bool HoverAnimation = true;
    public float HoverSpeed = 4f;
    public float HoverScale = 1.1f;

    [Header("Click")]
    public bool ClickAnimation = true;
    public float ClickSpeed = 8f;
    public float ClickScale = 0.9f;

    protected float fadeOutDuration = 0.5f;
    protected bool isFadingOut = false;
    protected float fadeInDuration = 0.5f;
    protected bool isFadingIn = false;


    protected void Start()
    {
        initialScale = rectTransform.localScale;
        targetScale = initialScale;
    }

    protected void OnEnable()
    {
        isHovered = false;
        isPressed = false;
        targetScale = initialScale;
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
    }

    protected void Update()
    {
        if (isFadingIn)
        {
            FadeInUpdate();
            return;
        }
        if (isFadingOut)
        {
            FadeOutUpdate();
            return;
        }

        float speed = isPressed ? ClickSpeed : HoverSpeed;
        // Lerp by deltaTime times speed closes a fixed share of the remaining gap each frame, so
        // the scale eases in rather than moving linearly: at 60 fps with HoverSpeed 4, about 6.7%
        // of the gap per frame.
        rectTransform.localScale = Vector3.Lerp(rectTransform.localScale, targetScale, Time.deltaTime * speed);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        if (!isPressed && HoverAnimation)
            targetScale = initialScale * HoverScale;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        if (!isPressed)
            targetScale = initialScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        if (ClickAnimation)
            targetScale = initialScale * ClickScale;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        // With the defaults, releasing while still over the element returns to 1.1 times
        // initialScale, otherwise to 1.0; leaving while pressed lands here with isHovered already
        // false.
        targetScale = isHovered && HoverAnimation ? initialScale * HoverScale : initialScale;
    }

    /// <summary>
    /// Call before FadeIn so the element grows from 0.75 scale while alpha rises from 0; without a
    /// CanvasGroup it does nothing.
    /// </summary>
    public void FadeInPrep()
    {
        if (canvasGroup == null) return;

        canvasGroup.alpha = 0f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        // Immediately scale to 0.75 and set target to full scale
        rectTransform.localScale = initialScale * 0.75f;
        targetScale = initialScale;
    }

    public void FadeIn(float fadeDuration = 1f)
    {
        isFadingIn = true;
        isFadingOut = false;
        fadeInDuration = fadeDuration;
    }

    protected void FadeInUpdate()
    {
        // Alpha moves by deltaTime/duration per frame, so it goes from 0 to 1 in exactly the
        // duration (1 s by default), while the scale uses twice that rate as its lerp factor;
        // without a CanvasGroup the fade ends after one frame.
        float lerpSpeed = Time.deltaTime / fadeInDuration;

        rectTransform.localScale = Vector3.Lerp(rectTransform.localScale, initialScale, lerpSpeed * 2f);

        if (canvasGroup != null)
        {
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, lerpSpeed);
            if (canvasGroup.alpha >= 1f)
                isFadingIn = false;
        }
        else
            isFadingIn = false;
    }

    public void FadeOut(float fadeDuration = 1f)
    {
        isFadingOut = true;
        isFadingIn = false;
        fadeOutDuration = fadeDuration;
    }

    protected void FadeOutUpdate()
    {
        float lerpSpeed = Time.deltaTime / fadeOutDuration;
        // After alpha reaches 0 the target stays at 1.2 times initialScale, and the normal easing
        // in Update keeps heading there until a pointer event changes it.
        targetScale = initialScale * 1.2f;

        rectTransform.localScale = Vector3.Lerp(rectTransform.localScale, targetScale, lerpSpeed * 2);

        if (canvasGroup != null)
        {
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, lerpSpeed);

            if (canvasGroup.alpha <= 0f)
                isFadingOut = false;
        }
        else
            isFadingOut = false;
    }
}
