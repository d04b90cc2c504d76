/*
 * Turns an Entity's networked state into visuals each time Entity renders: it sets the animator's
 * moving flag and move speed and turns both foot mount points to match the horizontal direction of
 * travel. Entity calls Initialize in Awake, before any update.
 */
using UnityEngine;

public class EntityAnimator : MonoBehaviour
{
    private Entity _entity;
    private Animator _animator;
    private Transform _backFootMountPoint;
    private Transform _frontFootMountPoint;
    
    public void Initialize(Entity entity, Animator animator, Transform backFootMountPoint, Transform frontFootMountPoint)
    {
        _entity = entity;
        _animator = animator;
        _backFootMountPoint = backFootMountPoint;
        _frontFootMountPoint = frontFootMountPoint;
    }

    public void UpdateAnimatorParameters()
    {
        // The update is skipped until Initialize has supplied an entity and an animator.
        if (_entity == null || _animator == null) return;
        
        UpdateFootRotations();
        UpdateMovementAnimation();
    }

    private void UpdateFootRotations()
    {
        var moveDir = GetMovementOrDashDirection();
        
        // A zero x component changes neither branch, so the feet keep their last facing.
        if (moveDir.x > 0)
        {
            SetFootRotation(Quaternion.identity);
        }
        else if (moveDir.x < 0)
        {
            // A 180° turn about Y mirrors the feet to face left.
            SetFootRotation(Quaternion.Euler(0, 180, 0));
        }
    }
    
    private void SetFootRotation(Quaternion rotation)
    {
        if (_backFootMountPoint != null)
        {
            _backFootMountPoint.rotation = rotation;
        }
        
        if (_frontFootMountPoint != null)
        {
            _frontFootMountPoint.rotation = rotation;
        }
    }

    private void UpdateMovementAnimation()
    {
        var state = _entity.NetworkedState;
        var stats = _entity.NetworkedStats;
        
        _animator.SetBool("IsMoving", state.isMoving);
        
        // A dash uses dashSpeed. Otherwise, with movementSpeed 4 and sprintMultiplier 1.5, walking
        // gives 4 and sprinting gives 6.
        float moveSpeed = state.isDashing ? stats.dashSpeed : CalculateMoveAnimationSpeed(state, stats);
        
        _animator.SetFloat("MoveSpeed", moveSpeed);
    }

    private float CalculateMoveAnimationSpeed(EntityData.NetworkState state, EntityData.NetworkStats stats)
    {
        // Base speed from movement speed stat
        float baseSpeed = stats.movementSpeed;
        
        // Sprint speed needs sprint to be both enabled and held.
        if (state.isSprintEnabled && state.isSprintHeld)
        {
            // Sprinting - scale by the sprint multiplier
            return baseSpeed * stats.sprintMultiplier;
        }
        else
        {
            // Walking - use the base speed
            return baseSpeed;
        }
    }
    
    /// <summary>
    /// During a dash the feet follow the dash direction, not the movement input.
    /// </summary>
    private Vector2 GetMovementOrDashDirection()
    {
        if (!_entity.NetworkedState.isDashing)
            return _entity.NetworkedState.movementDirection;
        else
            return _entity.NetworkedState.dashDirection;
    }
}
