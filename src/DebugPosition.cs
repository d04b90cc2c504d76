/*
 * Shows the local player's entity x and y position to two decimals, refreshed every refreshRate
 * seconds of unscaled time. The player's transform is looked up through NetPlayers in Start and,
 * if the entity is not there yet, looked up again at refresh time until it is found.
 */
using Fusion;
using UnityEngine;
using TMPro;

public class DebugPosition : MonoBehaviour
{
    public TextMeshProUGUI positionText;
    public float refreshRate = 0.2f;

    private Transform playerTransform;
    private NetworkRunner runner;
    private NetPlayers netPlayers;
    private PlayerRef localPlayer;
    private float timer;

    private void Start()
    {
        runner = SingletonPersistent<NetSystem>.Instance != null ? SingletonPersistent<NetSystem>.Instance.Runner : null;
        netPlayers = SingletonNetwork<NetPlayers>.Instance;

        localPlayer = runner.IsRunning ? runner.LocalPlayer : default;
        timer = 0f;

        playerTransform = GetPlayerTransform();
    }

    private Transform GetPlayerTransform()
    {
        // Returns null while NetPlayers has no entity for the local player.
        var playerEntity = netPlayers.GetPlayerEntity(localPlayer);
        return playerEntity != null ? playerEntity.transform : null;
    }

    private void Update()
    {
        timer += Time.unscaledDeltaTime;

        if (timer >= refreshRate)
        {
            if (playerTransform == null)
            {
                playerTransform = GetPlayerTransform();
                // The timer is left running, so after the first window this lookup repeats every
                // frame until the entity appears.
                return;
            }

            timer = 0f;
            UpdatePositionDisplay();
        }
    }

    private void UpdatePositionDisplay()
    {
        if (positionText == null) return;

        Vector3 position = playerTransform.position;
        // z is omitted; e.g. (3.14159, -2) shows "3.14, -2.00".
        positionText.text = $"{position.x:F2}, {position.y:F2}";
    }
}
