/*
 * Gathers local Input System actions every frame into one NetInput and hands it to Fusion when the
 * runner polls for input. BeforeUpdate merges each frame into the accumulated value: it keeps the
 * strongest move vector, ORs held and pressed buttons, and reuses the last world-space aim point
 * taken while the pointer was off UI. OnInput normalizes the move direction, sends the value and
 * flags it for reset. The next BeforeUpdate then clears it before reading new input, so presses
 * made between two ticks are kept until they are sent.
 */
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

/// <summary>
/// Manages network input by converting local input actions into NetInput data for Fusion networking.
/// Implements INetworkRunnerCallbacks handling the OnInput event.
/// </summary>
public class NetInputManager : SingletonSimulation<NetInputManager>, IBeforeUpdate, INetworkRunnerCallbacks
{
    public bool IsInputEnabled { get; set; } = true;
    private InputActionAsset _inputActions;

    private NetInput _accumulatedInput;
    private bool _resetInput;

    private Vector3 _lastLookDirection;

    private void Start()
    {
        // The actions come from InputManager at Start; until then BeforeUpdate returns early
        // because the asset is null.
        _inputActions = InputManager.Instance.GetInputAction();
    }

    void IBeforeUpdate.BeforeUpdate()
    {
        // The reset waits for the first frame after a send, so input read in that frame begins a
        // fresh accumulation.
        if (_resetInput)
        {
            _accumulatedInput = default;
            _resetInput = false;
        }

        // The clear above runs even while input is disabled, so presses that were already sent are
        // not sent again.
        if (!IsInputEnabled || _inputActions == null)
            return;

        // Move direction
        var moveDirection = _inputActions["Move"].ReadValue<Vector2>();
        // Keeping the largest magnitude lets a full push between ticks outweigh a later smaller
        // one; for example, (1,0) followed by (0.2,0) sends (1,0).
        if (moveDirection.magnitude > _accumulatedInput.MoveDirection.magnitude)
        {
            _accumulatedInput.MoveDirection = moveDirection;
        }

        var look = _inputActions["Look"].ReadValue<Vector2>();
        if (!IsPointerOverUI())
        {
            // Look is read as a screen position and projected into world space at a depth equal to
            // the camera's distance from z 0.
            Vector3 aim = look;
            aim.z = Mathf.Abs(Camera.main.transform.position.z);
            _lastLookDirection = Camera.main.ScreenToWorldPoint(aim);
        }

        // Look direction (cache until pointer leaves UI)
        _accumulatedInput.LookDirection = _lastLookDirection;

        var buttons = _accumulatedInput.Buttons;
        // Sprint is a held state, ORed across frames so one held frame within the tick counts.
        // SprintToggle and the buttons below are single presses that stay set until sent.
        buttons.Set(InputButton.Sprint, buttons.IsSet(InputButton.Sprint) || _inputActions["Sprint"].IsPressed());

        if (_inputActions["Sprint"].WasPressedThisFrame())
            buttons.Set(InputButton.SprintToggle, true);

        if (_inputActions["DashToMoveDirection"].WasPressedThisFrame())
            buttons.Set(InputButton.DashToMoveDirection, true);

        if (_inputActions["DashToLookDirection"].WasPressedThisFrame())
            buttons.Set(InputButton.DashToLookDirection, true);

        if (_inputActions["Attack"].WasPressedThisFrame())
        {
            // Block attacking when pointing at UI with the mouse.
            if (!IsAttackBlockedByUI())
                buttons.Set(InputButton.Attack, true);
        }

        if (_inputActions["WeaponPickup"].WasPressedThisFrame())
            buttons.Set(InputButton.WeaponPickup, true);

        _accumulatedInput.Buttons = buttons;
    }

    private bool IsPointerOverUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    private bool IsAttackBlockedByUI()
    {
        var activeControl = _inputActions["Attack"].activeControl;

        // If the attack is triggered from a mouse, block when pointing over UI.
        if (activeControl?.device is Mouse)
            return IsPointerOverUI();

        return false;
    }


    void INetworkRunnerCallbacks.OnInput(NetworkRunner runner, NetworkInput input)
    {
        // The 0.01 threshold skips normalizing a near-zero vector. Longer vectors are scaled to
        // length 1, so (0.6,0) is sent as (1,0) and analog strength is not sent.
        if (_accumulatedInput.MoveDirection.magnitude > 0.01f)
        {
            _accumulatedInput.MoveDirection = _accumulatedInput.MoveDirection.normalized;
        }

        input.Set(_accumulatedInput);
        _resetInput = true;
    }

    /// <summary>
    /// These callbacks are required by the interface and do nothing here.
    /// </summary>
    void INetworkRunnerCallbacks.OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player) { }
    void INetworkRunnerCallbacks.OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player) { }
    void INetworkRunnerCallbacks.OnPlayerJoined(NetworkRunner runner, PlayerRef player) { }
    void INetworkRunnerCallbacks.OnPlayerLeft(NetworkRunner runner, PlayerRef player) { }
    void INetworkRunnerCallbacks.OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) { }
    void INetworkRunnerCallbacks.OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason) { }
    void INetworkRunnerCallbacks.OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
    void INetworkRunnerCallbacks.OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason) { }
    void INetworkRunnerCallbacks.OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
    void INetworkRunnerCallbacks.OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, System.ArraySegment<byte> data) { }
    void INetworkRunnerCallbacks.OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress) { }
    void INetworkRunnerCallbacks.OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
    void INetworkRunnerCallbacks.OnConnectedToServer(NetworkRunner runner) { }
    void INetworkRunnerCallbacks.OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
    void INetworkRunnerCallbacks.OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
    void INetworkRunnerCallbacks.OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
    void INetworkRunnerCallbacks.OnSceneLoadDone(NetworkRunner runner) { }
    void INetworkRunnerCallbacks.OnSceneLoadStart(NetworkRunner runner) { }
}
