/*
 * Forwards trigger entries from this object's 2D collider to the Weapon found on it or a parent.
 */
using UnityEngine;

public class WeaponColliderHandler : MonoBehaviour
{
    private Weapon _weapon;

    private void Awake()
    {
        _weapon = GetComponentInParent<Weapon>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        _weapon.OnCollision(collision);
    }
}
