/*
 * A networked player drives its Entity from input during the fixed network tick. It keeps its
 * login state, name and PvP flag in networked structs that only the state authority writes.
 * Usernames are exchanged by RPC: the server asks the owner to show the setup UI, and the owner
 * submits a name. The server stores the name as pending, and its next FixedUpdateNetwork replies
 * with success and applies it. Trigger contacts with area boundaries update PvP status and, on the
 * owner, the area announcement.
 */
using System;
using Fusion;
using UnityEngine;

public class Player : NetworkBehaviour
{
    /// <summary>
    /// Buttons from the last processed tick. Comparing against them makes each action fire only on
    /// the press, not on every tick the button is held.
    /// </summary>
    [Networked] private NetworkButtons PreviousButtons { get; set; }
    [Networked][UnitySerializeField] public PlayerData PlayerData { get; set; }
    [Networked][UnitySerializeField] public PlayerState PlayerState { get; set; }
    
    public Entity Entity { get; private set; }
    
    // Pending server/state updates (set on server, sent to owner later)
    private string _pendingUsername;
    private bool _sendUsernameSuccess;
    
    public void SetIsAuthenticated(bool isAuthenticated)
    {
        if (!HasStateAuthority)
        {
            Debug.LogWarning("Only server can set IsAuthenticated");
            return;
        }
        
        // The struct property returns a copy, so it is read, changed and assigned back. Writing a
        // field on the getter's result would change only that copy.
        PlayerState data = PlayerState;
        data.IsAuthenticated = isAuthenticated;
        PlayerState = data;
    }
    
    public void SetUsername(string username)
    {
        if (!HasStateAuthority)
        {
            Debug.LogWarning("Only server can set Username");
            return;
        }
        
        PlayerData data = PlayerData;
        data.Username = username;
        PlayerData = data;
    }
    
    public void SetIsPVP(bool isPVP)
    {
        if (!HasStateAuthority)
        {
            Debug.LogWarning("Only server can set PvP status");
            return;
        }
        
        PlayerState data = PlayerState;
        data.IsPVP = isPVP;
        PlayerState = data;
    }

    public void InitializePlayerData(string userId)
    {
        RPC_RequestUsernameSetup();
    }
    
    private void Awake()
    {
        Entity = GetComponent<Entity>();
    }

    public override void Spawned()
    {
        base.Spawned();
        // Players who are not authenticated get a default name built from their player id. For
        // example, id 3 gives Guest_3.
        if (HasStateAuthority && !PlayerState.IsAuthenticated)
        {
            SetUsername("Guest_" + Object.InputAuthority.PlayerId);
        }
        
        // Marks this object as simulated on this runner so its network tick runs here.
        Runner.SetIsSimulated(Object, true);
        if (Object.HasInputAuthority && Singleton<CameraFollow>.Instance)
        {
            Singleton<CameraFollow>.Instance.SetTarget(this.transform);
        }
    }

    public override void FixedUpdateNetwork()
    {
        // Unless we are dead, we can process fixed inputs received from clients
        if (Entity.NetworkedState.isDying == false)
        {
            if (GetInput<NetInput>(out var playerInput))
                ProcessInput(playerInput);
        }
        
        // The submit RPC only stores the name; it is applied here during the tick. The flag is
        // cleared first so each submission is handled once.
        if (HasStateAuthority && _sendUsernameSuccess == true)
        {
            _sendUsernameSuccess = false;
            RPC_UsernameSubmissionResult(true, string.Empty);
            
            SetUsername(_pendingUsername);
            _pendingUsername = null;
        }

        base.FixedUpdateNetwork();
    }
    
    // Inputs are ran through the Fusion's fixed update loop here.
    // Validate all input if you want to drive Entity from player inputs!
    private void ProcessInput(NetInput input)
    {
        // The look input is a world point, and subtracting this player's position turns it into a
        // unit direction. If the point equals the position, the result is the zero vector.
        Entity.SetLookDirection((input.LookDirection - (Vector2)transform.position).normalized);
        // Sprint hold follows the button state on every tick, unlike the press-triggered actions
        // below.
        Entity.SetSprintHeld(input.Buttons.IsSet(InputButton.Sprint));
        
        if (input.Buttons.IsSet(InputButton.SprintToggle))
            if (PreviousButtons.IsSet(InputButton.SprintToggle) == false)
                Entity.SetSprintEnabled(true);

        if (input.Buttons.IsSet(InputButton.DashToMoveDirection))
            if (PreviousButtons.IsSet(InputButton.DashToMoveDirection) == false)
                Entity.DashToMoveDirection();
        
        if (input.Buttons.IsSet(InputButton.DashToLookDirection))
            if (PreviousButtons.IsSet(InputButton.DashToLookDirection) == false)
                Entity.DashToLookDirection();
        
        if (input.Buttons.IsSet(InputButton.Attack))
            if (PreviousButtons.IsSet(InputButton.Attack) == false)
                Entity.Attack();
        
        if (input.Buttons.IsSet(InputButton.WeaponPickup))
            if (PreviousButtons.IsSet(InputButton.WeaponPickup) == false)
                Entity.WeaponPickup();

        // Movement is applied on every tick. PreviousButtons is saved last so the next tick
        // compares against this tick's input.
        Entity.Move(input.MoveDirection);
        PreviousButtons = input.Buttons;
    }
    
    public override void Despawned(NetworkRunner runner, bool hasState)
    {
        if (Object.HasInputAuthority && Singleton<CameraFollow>.Instance != null)
            Singleton<CameraFollow>.Instance.SetTarget(null);
        
        base.Despawned(runner, hasState);
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        CheckNewArea(other);
    }

    private void CheckNewArea(Collider2D boundaryCollider)
    {
        // Proxies of other players ignore boundary contacts.
        if (!HasInputAuthority && !HasStateAuthority)
            return;
        
        var areaManager = AreaManager.Instance;
        if (areaManager == null)
            return;
        
        if (areaManager.IsAreaBoundary(boundaryCollider) == false)
            return;
        
        // Only the input authority (owner) should handle UI announcements
        if (HasInputAuthority)
            areaManager.OnBoundaryEntered(boundaryCollider);
        
        // PvP is set from the touched boundary's area on every contact, without the different-area
        // check used for announcements. SetIsPVP writes only on the state authority and logs a
        // warning elsewhere.
        SetIsPVP(areaManager.IsPVPArea(boundaryCollider));
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    private void RPC_ShowKickMessage(string reason)
    {
        Debug.LogError($"[Player] Kicked from server: {reason}");
        if (SetUsernameUI.Instance != null)
        {
            SetUsernameUI.Instance.SetStatus($"Disconnected: {reason}", Color.red);
        }
    }
    
    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    public void RPC_RequestUsernameSetup()
    {
        if (SetUsernameUI.Instance != null)
        {
            SetUsernameUI.Instance.Show();
        }
        else
        {
            Debug.LogWarning("[Player] SetUsername.Instance is null, cannot show username setup UI");
        }
    }
    
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_SubmitUsername(string username, RpcInfo info = default)
    {
        if (HasStateAuthority)
        {
            // Only records the name; FixedUpdateNetwork applies it and sends the result to the
            // owner.
            _pendingUsername = username;
            _sendUsernameSuccess = true;
        }
    }
    
    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    public void RPC_UsernameSubmissionResult(bool success, string error)
    {
        if (SetUsernameUI.Instance != null)
        {
            SetUsernameUI.Instance.OnSubmissionResult(success, error);
        }
        else
        {
            Debug.LogWarning("[Player] SetUsername.Instance is null when receiving submission result");
        }
    }
}
