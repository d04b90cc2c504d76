/*
 * Drives a held weapon for its parent Entity. Each frame it mirrors the weapon to face the owner's
 * networked look direction. AttackCoroutine aims and animates one swing, then holds for the
 * cooldown. OnCollision applies damage and knockback to an entity struck by the hitbox, but only
 * where the owner has state authority and, between two players, only when both have PVP on.
 */
using Fusion;
using System.Collections;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [Header("Weapon Configuration")]
    public WeaponData WeaponData;

    [Header("Components")]
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Collider2D _hitbox;

    [Header("References")]
    public SpriteRenderer Skin;

    private Entity _owner;

    private void Awake()
    {
        // The hitbox starts off, so trigger contacts register only between EnableHitBox and
        // DisableHitBox calls.
        DisableHitBox();
        _owner = GetComponentInParent<Entity>();
    }

    private void Update()
    {
        WeaponToLookDirection();
    }

    private void WeaponToLookDirection()
    {
        if (_owner == null || _owner.Object == null || !_owner.Object.IsValid)
        {
            return;
        }

        // While attacking, the aim set by AttackCoroutine is left in place.
        if (_owner.NetworkedState.isAttacking)
        {
            return;
        }

        var lookDirection = _owner.NetworkedState.lookDirection;

        if (lookDirection.x < 0)
        {
            // A 180 degree turn about Y mirrors the sprite; an x of exactly 0 keeps the last
            // facing.
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else if (lookDirection.x > 0)
        {
            transform.rotation = Quaternion.identity;
        }
    }

    public void EnableHitBox()
    {
        _hitbox.enabled = true;
    }

    public void DisableHitBox()
    {
        _hitbox.enabled = false;
    }

    public IEnumerator AttackCoroutine(Vector2 direction)
    {
        WeaponToLookDirection();

        // Set rotation based on direction
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Replaces the whole rotation, e.g. a direction of (0, 1) gives 90 degrees.
        transform.rotation = Quaternion.Euler(0f, 0f, angle);


        _animator.SetTrigger("Attack");
        _animator.SetFloat("AttackSpeed", WeaponData.stats.AttackSpeed);

        // Wait for a bit (the weapon hit duration)
        yield return new WaitForSeconds(1 / WeaponData.stats.AttackSpeed);

        // Cooldown before next attack is allowed
        transform.rotation = Quaternion.identity;
        // The two waits add up to AttackCooldown: with AttackSpeed 2 and AttackCooldown 1.2, the
        // swing waits 0.5 seconds and this wait 0.7.
        yield return new WaitForSeconds(WeaponData.stats.AttackCooldown - (1 / WeaponData.stats.AttackSpeed));
    }

    public void OnCollision(Collider2D collider)
    {
        // Authority can change during a rpc call
        if (!_owner.HasStateAuthority)
        {
            return;
        }

        var otherEntity = collider.GetComponentInParent<Entity>();

        if (otherEntity == null)
        {
            return;
        }

        var ownerPlayer = _owner.GetComponent<Player>();
        var otherPlayer = otherEntity.GetComponent<Player>();
        // The PVP check applies only between two players; a player and a non-player entity hit
        // each other regardless of PVP flags.
        if (ownerPlayer != null && otherPlayer != null)
        {
            if (!ownerPlayer.PlayerState.IsPVP || !otherPlayer.PlayerState.IsPVP)
            {
                return;
            }
        }

        float damage = Random.Range(WeaponData.stats.DamageRange.x, WeaponData.stats.DamageRange.y);
        bool isCrit = Random.value < WeaponData.stats.CritChance;
        // A crit happens when Random.value is below CritChance, and the result is truncated, e.g.
        // 7.6 times 1.5 gives 11.
        otherEntity.TakeDamage((int)(isCrit ? damage * WeaponData.stats.CritMultiplier : damage), isCrit, _owner);
        otherEntity.Knockback((otherEntity.transform.position - transform.position).normalized * WeaponData.stats.KnockbackForce);
    }
}
