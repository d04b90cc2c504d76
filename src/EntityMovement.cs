/*
 * Turns movement and dash requests into Rigidbody2D velocity and networked state flags. Move sets
 * a walking velocity from movementSpeed, times sprintMultiplier when sprinting. It does nothing
 * while a dash or knockback is active. StartDash records a dash direction and end tick, and
 * UpdateDash must run each tick to apply dashSpeed until that tick, when EndDash clears the state
 * and stops the body.
 */
using UnityEngine;

public class EntityMovement : MonoBehaviour
{
    private Entity _entity;
    private Rigidbody2D _rigidbody2D;

    public void Initialize(Entity entity, Rigidbody2D rigidbody2D)
    {
        _entity = entity;
        _rigidbody2D = rigidbody2D;
    }

    public void Move(Vector2 direction)
    {
        // Validate references
        if (_entity == null || _rigidbody2D == null) return;
        
        // Can't move while dashing or knocked back
        if (_entity.NetworkedState.isDashing || _entity.NetworkedState.isKnockedBack) return; 
        
        // Handle no input
        if (direction == Vector2.zero)
        {
            _entity.SetMoving(false);
            // Zero input stops the body instantly; there is no deceleration.
            _rigidbody2D.linearVelocity = Vector2.zero;
            return;
        }

        // Get movement direction and speed
        _entity.SetMovementDirection(direction);
        _entity.SetMoving(true);
        
        float currentSpeed = CalculateCurrentSpeed();

        // Normalizing keeps diagonal input from moving faster. Example: movementSpeed 5 with
        // sprint active and multiplier 1.5 gives 7.5 in any direction.
        _rigidbody2D.linearVelocity = direction.normalized * currentSpeed;
    }

    private float CalculateCurrentSpeed()
    {
        // Sprint speed needs both isSprintEnabled and isSprintHeld; holding sprint alone is not
        // enough.
        float currentSpeed = _entity.NetworkedStats.movementSpeed;
        // Sprint multiplier if sprinting
        if (_entity.NetworkedState.isSprintEnabled && _entity.NetworkedState.isSprintHeld)
            currentSpeed *= _entity.NetworkedStats.sprintMultiplier;
        return currentSpeed;
    }

    public void DashToMoveDirection()
    {
        StartDash(_entity.NetworkedState.movementDirection);
    }

    public void DashToLookDirection()
    {
        StartDash(_entity.NetworkedState.lookDirection);
    }

    public void StartDash(Vector2 direction)
    {
        // Validate state
        if (_entity.NetworkedState.isDashing || _entity.NetworkedState.isKnockedBack) return;
        if (direction == Vector2.zero) return;

        // Calculate dash duration and end time
        int dashDurationTicks = Mathf.RoundToInt(_entity.NetworkedStats.dashDuration / _entity.Runner.DeltaTime);
        int dashEndTick = (int)_entity.Runner.Tick + dashDurationTicks;

        // Set dash state
        Vector2 normalizedDir = direction.normalized;
        _entity.ModifyState((ref EntityData.NetworkState s) =>
        {
            s.isDashing = true;
            s.dashDirection = normalizedDir;
            s.isMoving = true;
            s.dashEndTick = dashEndTick;
            // The collider flag is raised for the whole dash and lowered again in EndDash.
            s.colliderDisabled = true;
        });
    }

    public void UpdateDash()
    {
        if (!_entity.NetworkedState.isDashing) return;

        // Check if dash should end
        if (_entity.Runner.Tick >= _entity.NetworkedState.dashEndTick)
        {
            EndDash();
            return;
        }

        // dashDirection was normalized in StartDash, so dashSpeed is the actual speed in units per
        // second.
        _rigidbody2D.linearVelocity = _entity.NetworkedStats.dashSpeed * _entity.NetworkedState.dashDirection;
    }

    private void EndDash()
    {
        _entity.ModifyState((ref EntityData.NetworkState s) =>
        {
            s.isDashing = false;
            s.dashEndTick = 0;
            s.dashDirection = Vector2.zero;
            s.colliderDisabled = false;
            s.isMoving = false;
        });

        _rigidbody2D.linearVelocity = Vector2.zero;
    }
}
