/*
 * Asset holding the prefabs the game spawns; a weapon's index in WeaponPrefabs serves as its id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PrefabLibraryData", menuName = "Scriptable Objects/PrefabLibraryData", order = 1)]
public class PrefabLibraryData : ScriptableObject
{
    public GameObject[] WeaponPrefabs;
    public GameObject WeaponOnGroundPrefab;
    public GameObject DamagePopupPrefab;
}
