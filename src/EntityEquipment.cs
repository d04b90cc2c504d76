/*
 * Keeps an entity's visible weapon in step with the networked weapon ID and handles pickups.
 * SetWeapon only writes the ID into the networked equipment struct. UpdateWeapon, polled
 * elsewhere, notices a changed ID and spawns the matching PrefabLibrary prefab under the mount
 * point. On the state authority it also replaces the entity's stats with the weapon's, keeping the
 * current health and stamina fractions. WeaponPickup finds the nearest WeaponOnGround within
 * pickupRange and sends it through RPC_WeaponPickup, and ExecuteWeaponPickup on the authority
 * passes it to the weapon's Pickup.
 */
using UnityEngine;

public class EntityEquipment : MonoBehaviour
{
    private Entity _entity;
    /// <summary>
    /// The -1 sentinel lets the first UpdateWeapon after Initialize spawn a weapon even when the ID
    /// is 0.
    /// </summary>
    private int _lastWeaponID = -1;
    
    private Transform _weaponMountPoint;
    private Weapon _currentWeapon;
    public Weapon CurrentWeapon => _currentWeapon;

    public void Initialize(Entity entity, Transform weaponMountPoint)
    {
        _entity = entity;
        _weaponMountPoint = weaponMountPoint;
        
        _lastWeaponID = -1;
    }

    public void SetWeapon(int weaponID)
    {
        if (_entity == null) return;
        
        // Set the weapon ID
        var equipment = _entity.NetworkedEquipment;
        // NetworkedEquipment is a struct, so a copy is edited and then assigned back; changing a
        // field on the property result would not be stored.
        equipment.weaponID = weaponID;
        _entity.NetworkedEquipment = equipment;
    }

    public void UpdateWeapon()
    {
        if (_entity == null || _weaponMountPoint == null) return;
        
        int currentWeaponID = _entity.NetworkedEquipment.weaponID;

        if (_lastWeaponID == currentWeaponID) return;

        // The ID is recorded before the prefab checks, so a missing or invalid prefab is not
        // retried until the ID changes again, and the previous weapon stays mounted.
        _lastWeaponID = currentWeaponID;

        // Find the prefab with this weaponID
        GameObject weaponPrefab = Singleton<PrefabLibrary>.Instance?.GetWeaponPrefabById(currentWeaponID);
        if (weaponPrefab == null) return;

        // Validate that the prefab has a Weapon component and WeaponData
        Weapon weaponComponent = weaponPrefab.GetComponent<Weapon>();
        if (weaponComponent == null || weaponComponent.WeaponData == null) return;
        
        // Clear existing weapons
        ClearWeaponMount();

        // Instantiate the selected prefab
        GameObject weaponObj = Object.Instantiate(weaponPrefab, _weaponMountPoint);
        weaponObj.transform.localPosition = Vector3.zero;
        weaponObj.transform.localRotation = Quaternion.identity;
        
        // Set the reference to the new weapon
        _currentWeapon = weaponObj.GetComponent<Weapon>();
        
        // Update entity stats based on new weapon
        if (_entity.HasStateAuthority)
        {
            UpdateStatsForWeapon();
        }
    }

    private void ClearWeaponMount()
    {
        // Destroying children while iterating works because Unity destroys objects only after the
        // current update, not immediately.
        foreach (Transform child in _weaponMountPoint)
        {
            Object.Destroy(child.gameObject);
        }
    }

    private void UpdateStatsForWeapon()
    {
        // Ensure we have a weapon and its data
        if (_currentWeapon == null || _currentWeapon.WeaponData == null) return;
        
        var stats = _entity.NetworkedStats;
        var weaponStats = _currentWeapon.WeaponData.entityStats;

        // Keeps health and stamina as fractions. Example: 50/100 health with a new healthMax of
        // 200 gives 100. A max of zero counts as full.
        float healthPercent = stats.healthMax > 0 ? stats.healthCurrent / stats.healthMax : 1.0f;
        float staminaPercent = stats.staminaMax > 0 ? stats.staminaCurrent / stats.staminaMax : 1.0f;

        // Apply weapon stats while preserving current health/stamina percentages
        weaponStats.healthCurrent = weaponStats.healthMax * healthPercent;
        weaponStats.staminaCurrent = weaponStats.staminaMax * staminaPercent;

        // The whole stats struct comes from the weapon data, so speed, regeneration and costs all
        // change with the weapon, not just the maximums.
        _entity.NetworkedStats = weaponStats;
    }

    public void WeaponPickup()
    {
        WeaponOnGround nearest = FindClosestWeapon();
        if (nearest == null) return;

        _entity.RPC_WeaponPickup(nearest);
    }

    private WeaponOnGround FindClosestWeapon()
    {
        float radius = _entity.NetworkedConstants.pickupRange;
        Vector2 position = _entity.transform.position;

        Collider2D[] hits = Physics2D.OverlapCircleAll(position, radius);

        WeaponOnGround closest = null;
        float closestSqr = float.MaxValue;

        foreach (Collider2D collider in hits)
        {
            if (collider == null) continue;
            
            // Get the parent WeaponOnGround component
            WeaponOnGround weapon = collider.GetComponentInParent<WeaponOnGround>();
            if (weapon == null) continue;

            // Squared distances avoid square roots. A weapon with several colliders is simply
            // compared more than once.
            float sqr = (weapon.transform.position.V2() - position).sqrMagnitude;
            if (sqr < closestSqr)
            {
                closestSqr = sqr;
                closest = weapon;
            }
        }

        return closest;
    }

    public void ExecuteWeaponPickup(WeaponOnGround weapon)
    {
        if (!_entity.HasStateAuthority) return;

        weapon.Pickup(_entity.Object.InputAuthority, this);
    }
}
