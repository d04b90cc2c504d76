/*
 * Runs networked chat. Closing the input panel sends the text along three RPCs: the sender trims
 * and caps it, the state authority checks it again and prefixes the sender's username, then
 * broadcasts the line to every peer, each keeping its own rolling list. Opening and closing also
 * tell all peers to start or end the player's chat expression.
 */
using System;
using System.Collections.Generic;
using Fusion;
using TMPro;
using UnityEngine;

public class ChatHandler : SingletonNetwork<ChatHandler>
{
    [Header("References")]
    [SerializeField] private GameObject _inputPanel;
    [SerializeField] private TMP_InputField _inputField;
    [SerializeField] private GameObject _messagePanel;
    [SerializeField] private TextMeshProUGUI _messageDisplay;

    private readonly List<string> _chatMessages = new List<string>();
    private const int MaxMessages = 25;
    private const int MaxMessageLength = 256;

    public void ToggleChatInput()
    {
        // Returns early until the network object is spawned and valid, since both branches below
        // send RPCs.
        if (Object == null || !Object.IsValid)
            return;

        if (!NetPlayers.Instance.IsLocalPlayerAuthenticated())
        {
            FloatingMessageManager.Instance.CreateMessage("You need to be logged in to use chat.");
            return;
        }

        // Activate chat input
        if (!_inputPanel.activeSelf)
        {
            RPC_StartChatExpression(NetPlayers.Instance.GetLocalPlayer());

            // Disable player controls
            NetInputManager.Instance.IsInputEnabled = false;

            _inputPanel.SetActive(true);
            _inputField.Select();
            _inputField.ActivateInputField();
        }
        // Send chat message and deactivate chat inputs
        else
        {
            // The text is read and sent before the panel is hidden; empty text sends nothing but
            // still restores input and ends the expression.
            SendChatMessage();

            _inputPanel.SetActive(false);
            NetInputManager.Instance.IsInputEnabled = true;

            RPC_EndChatExpression(NetPlayers.Instance.GetLocalPlayer());
        }
    }

     // RPCs
    #region Expressions
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_StartChatExpression(Player player)
    {
        if (player == null)
            return;

        player.Entity.EntityExpression.StartChat();
    }

    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_EndChatExpression(Player player)
    {
        if (player == null)
            return;

        player.Entity.EntityExpression.EndChat();
    }
    #endregion

    #region Chatting
    private void SendChatMessage()
    {
        string msg = _inputField.text.Trim();
        _inputField.text = string.Empty;

        if (string.IsNullOrWhiteSpace(msg))
            return;

        // A 300-character message is cut to its first 256 characters.
        msg = msg.Length > MaxMessageLength ? msg.Substring(0, MaxMessageLength) : msg;

        RPC_SendChatMessage(msg);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_SendChatMessage(string message, RpcInfo info = default)
    {
        // Any peer may call this RPC directly, so the authority repeats the trim, the emptiness
        // check and the 256-character cap instead of relying on SendChatMessage.
        message = message.Trim();
        if (string.IsNullOrWhiteSpace(message))
            return;

        // The name is the sender's own player's, looked up here and not taken from the sender.
        Player sender = NetPlayers.Instance.GetPlayerEntity(info.Source);
        string username = sender != null ? sender.PlayerData.Username.ToString() : "Unknown";

        message = message.Length > MaxMessageLength ? message.Substring(0, MaxMessageLength) : message;
        string formattedMessage = $"[{username}]:  {message}";

        Debug.Log($"[CHAT] {formattedMessage}");

        // Broadcast to all clients
        RPC_BroadcastChatMessage(formattedMessage);
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_BroadcastChatMessage(string message)
    {
        // One line is added per call, so removing a single oldest entry keeps the list at 25: the
        // 26th message drops the first.
        _chatMessages.Add(message);

        // Trim old messages to stay within limit
        if (_chatMessages.Count > MaxMessages)
            _chatMessages.RemoveAt(0);

        _messageDisplay.text = string.Join("\n", _chatMessages);
    }
    #endregion
}
