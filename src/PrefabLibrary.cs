/*
 * Maps weapon ids to prefabs, and prefabs back to ids, using each prefab's position in the
 * WeaponPrefabs array of the assigned data asset.
 */
using UnityEngine;

public class PrefabLibrary : Singleton<PrefabLibrary>
{
    public PrefabLibraryData Data;

    public GameObject GetWeaponPrefabById(int weaponId)
    {
        if (weaponId < 0 || weaponId >= Data.WeaponPrefabs.Length)
        {
            Debug.LogError($"Invalid weaponId: {weaponId}");
            return null;
        }
        return Data.WeaponPrefabs[weaponId];
    }

    public int GetWeaponIdByPrefab(GameObject weaponPrefab)
    {
        for (int i = 0; i < Data.WeaponPrefabs.Length; i++)
        {
            if (Data.WeaponPrefabs[i] == weaponPrefab)
            {
                return i;
            }
        }
        // A prefab not in the array gives -1. Reordering the array changes every weapon's id.
        Debug.LogError($"Weapon prefab not found in library: {weaponPrefab.name}");
        return -1;
    }
}
