/*
 * Modal panel for choosing a username. Show blocks gameplay input and hides the HUD, and OnSubmit
 * trims and checks the name before sending it to the server through the local player entity's RPC.
 * OnSubmissionResult then reports the outcome: success hides the panel after a delay and restores
 * input and UI, while failure allows another try. Cancelling exits the game instead. A small state
 * field stops a submit or cancel from starting while another is in flight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SetUsernameUI : Singleton<SetUsernameUI>
{
    [SerializeField]
    private TextMeshProUGUI _statusText;

    [SerializeField]
    private TMP_InputField _usernameInputField;

    private enum SubmissionState
    {
        Idle,
        Submitting,
        Cancelling
    }

    /// <summary>
    /// Idle is the only state that accepts OnSubmit or OnCancel; every failing path sets it back.
    /// </summary>
    private SubmissionState _state = SubmissionState.Idle;

    /**
     * Overrides
     */

    protected override void OnAwake()
    {
        // Instance is already assigned when this runs, so the panel stays reachable while hidden
        // until Show activates it.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        Reset();
    }

    private void OnDisable()
    {
        _state = SubmissionState.Idle;
    }

    private void Reset()
    {
        _state = SubmissionState.Idle;
        _statusText.text = string.Empty;
        _usernameInputField.text = string.Empty;
    }

    /**
     * Public Methods
     */

    public void Show()
    {
        if (SingletonSimulation<NetInputManager>.Instance != null)
        {
            SingletonSimulation<NetInputManager>.Instance.IsInputEnabled = false;
        }

        if (Singleton<UIManager>.Instance != null)
        {
            Singleton<UIManager>.Instance.Deactivate();
        }

        gameObject.SetActive(true);
        Reset();
    }

    public void OnSubmit()
    {
        if (_state != SubmissionState.Idle)
        {
            return;
        }

        // Set first so that repeated clicks during the checks below return early.
        _state = SubmissionState.Submitting;

        string username = _usernameInputField.text.Trim();
        // Trim runs first, so input made only of spaces is rejected as empty.
        if (string.IsNullOrWhiteSpace(username))
        {
            SetStatus("Username cannot be empty!", Color.red);
            _state = SubmissionState.Idle; // Allow retry
            return;
        }

        SetStatus("Submitting...", Color.white);

        if (SingletonNetwork<NetPlayers>.Instance != null && SingletonNetwork<NetPlayers>.Instance.Runner != null)
        {
            var localPlayer = SingletonNetwork<NetPlayers>.Instance.Runner.LocalPlayer;
            var playerEntity = SingletonNetwork<NetPlayers>.Instance.GetPlayerEntity(localPlayer);

            // State stays Submitting until OnSubmissionResult arrives.
            if (playerEntity != null)
            {
                // Call RPC on server to submit username
                playerEntity.RPC_SubmitUsername(username);
            }
            else
            {
                SetStatus("Error: Player entity not found!", Color.red);
                _state = SubmissionState.Idle; // Allow retry
            }
        }
        else
        {
            SetStatus("Error: Network not ready!", Color.red);
            _state = SubmissionState.Idle; // Allow retry
        }
    }

    public void OnSubmissionResult(bool success, string error)
    {
        if (success)
        {
            // State is left as Submitting, so further submits are ignored during the 1.5 second
            // delay until Reset in Hide returns it to Idle.
            SetStatus("Username set successfully!", Color.green);
            // Hide UI after a short delay
            Invoke(nameof(Hide), 1.5f);
        }
        else
        {
            // Reset to idle on failure
            _state = SubmissionState.Idle;
            SetStatus(string.IsNullOrEmpty(error) ? "Unknown error occurred" : error, Color.red);
        }
    }

    public void OnCancel()
    {
        if (_state != SubmissionState.Idle)
        {
            return;
        }

        // No path leaves Cancelling here; only disabling or re-showing the panel resets it to
        // Idle.
        _state = SubmissionState.Cancelling;

        SetStatus("Disconnecting...", Color.yellow);

        // Disconnect from the game - the UI will be cleaned up when the game closes
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.Exit();
        }
    }

    /// <summary>
    /// Undoes Show: clears the fields, hides the panel, then re-enables the UIManager listeners and
    /// HUD and the network input.
    /// </summary>
    private void Hide()
    {
        Reset();
        gameObject.SetActive(false);

        if (Singleton<UIManager>.Instance != null)
        {
            Singleton<UIManager>.Instance.Activate();
        }

        if (SingletonSimulation<NetInputManager>.Instance != null)
        {
            SingletonSimulation<NetInputManager>.Instance.IsInputEnabled = true;
        }
    }

    public void SetStatus(string status, Color color)
    {
        _statusText.text = status;
        _statusText.color = color;
    }
}
