/*
 * Owns the top-level UI panels and routes named input actions to them. Chat toggles chat input,
 * Menu and Debug toggle their panels, and holding Expression shows the expression selector until
 * the key is released. Start fetches the InputActionAsset from InputManager, subscribes and sets
 * the starting panel state. Deactivate unsubscribes and hides the HUD, menu and debug panels, and
 * Activate subscribes again and shows the HUD; the username panel calls these from Show and Hide.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;


public class UIManager : Singleton<UIManager>
{
    [Header("UI Elements")]
    public GameObject UIHUD;
    public GameObject UIMenu;
    public GameObject UIDebug;
    public GameObject UIExpressionSelection;

    private InputActionAsset _inputActions;

    private void Start()
    {
        _inputActions = InputManager.Instance.GetInputAction();
        EnableListeners();
        InitializeUI();
    }

    private void EnableListeners()
    {
        // Both listener methods do nothing when InputManager supplied no asset.
        if (_inputActions == null) return;

        _inputActions["Chat"].performed += OnChatPerformed;
        _inputActions["Menu"].performed += ToggleMenu;
        _inputActions["Debug"].performed += ToggleDebug;
        // started fires on press and canceled on release, so the selector is open only while the
        // key is held.
        _inputActions["Expression"].started += OpenExpressionSelection;
        _inputActions["Expression"].canceled += CloseExpressionSelection;
    }

    private void DisableListeners()
    {
        if (_inputActions == null) return;

        _inputActions["Chat"].performed -= OnChatPerformed;
        _inputActions["Menu"].performed -= ToggleMenu;
        _inputActions["Debug"].performed -= ToggleDebug;
        _inputActions["Expression"].started -= OpenExpressionSelection;
        _inputActions["Expression"].canceled -= CloseExpressionSelection;
    }

    private void OpenExpressionSelection(InputAction.CallbackContext context)
    {
        UIExpressionSelection.SetActive(true);
    }

    private void CloseExpressionSelection(InputAction.CallbackContext context)
    {
        UIExpressionSelection.SetActive(false);
    }

    private void OnChatPerformed(InputAction.CallbackContext context)
    {
        SingletonNetwork<ChatHandler>.Instance.ToggleChatInput();
    }

    // UI Methods

    private void InitializeUI()
    {
        UIMenu.SetActive(false);
        UIDebug.SetActive(false);
        UIHUD.SetActive(true);
    }

    private void ToggleMenu(InputAction.CallbackContext context)
    {
        ToggleMenu();
    }

    public void ToggleMenu()
    {
        UIMenu.SetActive(!UIMenu.activeSelf);
    }

    private void ToggleDebug(InputAction.CallbackContext context)
    {
        UIDebug.SetActive(!UIDebug.activeSelf);
    }

    protected override void OnDestroy()
    {
        // Unsubscribes before the base class clears Instance, so the input asset keeps no handlers
        // pointing at this destroyed object.
        DisableListeners();
        base.OnDestroy();
    }

    public void Activate()
    {
        EnableListeners();
        UIHUD.SetActive(true);
    }

    public void Deactivate()
    {
        DisableListeners();
        UIHUD.SetActive(false);
        UIMenu.SetActive(false);
        UIDebug.SetActive(false);
    }

    public void Quit()
    {
        GameManager.Instance.Exit();
    }
}
