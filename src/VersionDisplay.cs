/*
 * Writes "v" plus the application version into the assigned text on Awake.
 */
using UnityEngine;
using TMPro;

public class VersionDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _versionText;

    private void Awake()
    {
        if (_versionText != null)
        {
            _versionText.text = "v" + Application.version;
        }
    }
}
