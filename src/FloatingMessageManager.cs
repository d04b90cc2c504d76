/*
 * Spawns the FloatingMessage prefab as a child of the mount point and sets its text; the prefab
 * must carry a FloatingMessage component.
 */
using UnityEngine;

public class FloatingMessageManager : Singleton<FloatingMessageManager>
{
    [Header("References")]
    public GameObject FloatingMessagePrefab;
    public Transform FloatingMessageMountPoint;

    public void CreateMessage(string message)
    {
        var floatingMessage = GameObject.Instantiate(FloatingMessagePrefab, FloatingMessageMountPoint);
        floatingMessage.GetComponent<FloatingMessage>().Initialize(message);
    }
}
