/*
 * Signs a player in through a browser handshake with an auth server and keeps the resulting token
 * in PlayerPrefs under one key. LoginAsync posts the client id to the init endpoint and opens the
 * returned authUrl in the system browser. It then polls the status endpoint with the init token
 * once a second until the server reports "ok" or "expired". On "ok" the status token is saved and
 * returned, and HasToken, GetToken and ClearToken work on that same saved value.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class AuthService
{
    private readonly HttpClient _http = new();
    /// <summary>
    /// Read on every access, so a change to the environment variable applies to the next request;
    /// the fallback is used only while the variable is unset.
    /// </summary>
    private static string BaseUrl => Environment.GetEnvironmentVariable("ARENA_AUTH_URL") ?? "https://arena-auth.example";
    private const string TokenKey = "arena_token";

    [Serializable]
    public class InitResponse
    {
        public string token;
        public string authUrl;
    }

    [Serializable]
    public class StatusResponse
    {
        public string status;
        public string token;
    }

    public bool HasToken()
    {
        return PlayerPrefs.HasKey(TokenKey);
    }

    public string GetToken()
    {
        return PlayerPrefs.GetString(TokenKey, "");
    }

    public void ClearToken()
    {
        PlayerPrefs.DeleteKey(TokenKey);
    }

    public async Task<string> LoginAsync(string clientId = "arena")
    {
        // INIT
        var content = new StringContent(
            "{\"clientId\":\"" + clientId + "\"}",
            Encoding.UTF8,
            "application/json");

        var initRes = await _http.PostAsync(BaseUrl + "/api/external-auth/init", content);
        var initJson = await initRes.Content.ReadAsStringAsync();
        var init = JsonUtility.FromJson<InitResponse>(initJson);

        // Open browser
        Application.OpenURL(init.authUrl);

        // Poll status
        while (true)
        {
            var statusJson = await _http.GetStringAsync(
                BaseUrl + "/api/external-auth/status?token=" + init.token);

            var status = JsonUtility.FromJson<StatusResponse>(statusJson);

            if (status.status == "ok")
            {
                PlayerPrefs.SetString(TokenKey, status.token);
                PlayerPrefs.Save();
                return status.token;
            }

            if (status.status == "expired")
                throw new Exception("Login expired.");

            await Task.Delay(1000);
        }
    }
}
