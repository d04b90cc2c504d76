/*
 * Shows the local player's round-trip time in milliseconds. It polls NetPlayers every refreshRate
 * seconds of unscaled time and updates the label only when the rounded value changes. The local
 * player is resolved once in Start from the persistent NetSystem runner, so a runner that is not
 * yet running leaves the display idle.
 */
using Fusion;
using UnityEngine;
using TMPro;
using System.Text;

public class DebugPing : MonoBehaviour
{
    public TextMeshProUGUI pingText;
    public float refreshRate = 2f;

    private int lastPingMs = -1;
    private NetworkRunner runner;
    private NetPlayers netPlayers;
    private PlayerRef localPlayer;
    private float timer;
    private StringBuilder stringBuilder = new StringBuilder(8);
    private const string MS_SUFFIX = "ms";

    void Start()
    {
        runner = SingletonPersistent<NetSystem>.Instance != null ? SingletonPersistent<NetSystem>.Instance.Runner : null;
        netPlayers = SingletonNetwork<NetPlayers>.Instance;
        localPlayer = runner != null && runner.IsRunning ? runner.LocalPlayer : default;
        timer = 0f;

        UpdatePingDisplay(-1);
    }

    void Update()
    {
        // With no local player the timer never advances, and the "-1ms" set in Start stays shown.
        if (localPlayer == PlayerRef.None) return;

        timer += Time.unscaledDeltaTime;

        if (timer >= refreshRate)
        {
            double rtt = netPlayers.GetPlayerPing(localPlayer);

            // A value of -1 passes through unchanged; otherwise seconds become milliseconds, e.g.
            // 0.0456 rounds to 46.
            int currentPingMs = rtt != -1 ? Mathf.RoundToInt((float)(rtt * 1000)) : -1;
            if (currentPingMs != lastPingMs)
            {
                lastPingMs = currentPingMs;
                UpdatePingDisplay(currentPingMs);
            }

            timer = 0f;
        }
    }

    private void UpdatePingDisplay(int pingMs)
    {
        if (pingText == null) return;

        stringBuilder.Clear();
        stringBuilder.Append(pingMs);
        stringBuilder.Append(MS_SUFFIX);
        pingText.text = stringBuilder.ToString();
    }
}
