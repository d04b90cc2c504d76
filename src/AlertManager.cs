using System;
using UnityEngine;

public class AlertManager : Singleton<AlertManager>
{
    [Header("References")]
    public GameObject AlertPrefab;
    public Transform AlertMountPoint;

    /// <summary>
    /// Creates a new Alert on AlertMountPoint
    /// </summary>
    /// <param name="type">Enum of AlertType</param>
    /// <param name="message">String of the message to be overlayed onto the Alert</param>
    public void CreateAlert(AlertType type, string message, Action onConfirm = null)
    {
        // The prefab must carry an Alert component, or GetComponent returns null and Initialize
        // throws a NullReferenceException.
        GameObject clone = Instantiate(AlertPrefab, AlertMountPoint);
        Alert alert = clone.GetComponent<Alert>();
        alert.Initialize(type, message, onConfirm);
    }
}
