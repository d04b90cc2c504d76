/*
 * Relays this object's lifecycle callbacks and its pointer enter and exit events to UnityEvents
 * assigned in the inspector, so behaviour can be wired without code.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer events arrive only when an EventSystem is present and a raycaster can hit this object.
/// </summary>
public class GameObjectEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent OnAwake;
    public UnityEvent OnStart;
    public UnityEvent OnEnableEvent;
    public UnityEvent OnDisableEvent;
    public UnityEvent OnDestroyEvent;
    public UnityEvent OnPointerEnterEvent;
    public UnityEvent OnPointerExitEvent;

    private void Awake()
    {
        OnAwake.Invoke();
    }

    private void Start()
    {
        OnStart.Invoke();
    }

    private void OnEnable()
    {
        OnEnableEvent.Invoke();
    }

    private void OnDisable()
    {
        OnDisableEvent.Invoke();
    }

    private void OnDestroy()
    {
        OnDestroyEvent.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnterEvent.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExitEvent.Invoke();
    }

    public void DestroySelf()
    {
        // Destroys the whole GameObject, which in turn raises OnDisableEvent and OnDestroyEvent.
        Destroy(gameObject);
    }
}
