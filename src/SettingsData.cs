/*
 * An asset holding two display options: smooth camera follow and an always-on entity display.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SettingsData", menuName = "Scriptable Objects/SettingsData")]
public class SettingsData : ScriptableObject 
{ 
    public bool SmoothCameraFollow;
    public bool EntityDisplayAlwaysOn;
}
