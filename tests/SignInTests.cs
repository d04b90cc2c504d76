using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class SignInTests
{
    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static readonly HttpClient Http = new HttpClient();

    private static async Task<JsonElement> Get(string url) => JsonDocument.Parse(await Http.GetStringAsync(url)).RootElement;

    [Fact]
    public async Task StatusIsPendingUntilApprovedThenOkWithASignedTokenAndExpiresUnapproved()
    {
        int port = FreePort();
        using var server = new SignInServer(port, MiniTokenValidatorTests.Secret, TimeSpan.FromSeconds(1));
        server.Start();
        string api = $"http://127.0.0.1:{port}/api/external-auth";

        var init = JsonDocument.Parse(await (await Http.PostAsync(api + "/init", new StringContent("{\"clientId\":\"arena\"}"))).Content.ReadAsStringAsync()).RootElement;
        string token = init.GetProperty("token").GetString();
        Assert.Equal("pending", (await Get(api + "/status?token=" + token)).GetProperty("status").GetString());

        await Http.GetStringAsync(init.GetProperty("authUrl").GetString() + "&user=alice");
        var ok = await Get(api + "/status?token=" + token);
        Assert.Equal("ok", ok.GetProperty("status").GetString());
        Assert.True(MiniTokenValidator.Validate(ok.GetProperty("token").GetString(), MiniTokenValidatorTests.Secret, out string userId));
        Assert.Equal("alice", userId);

        string unapproved = JsonDocument.Parse(await (await Http.PostAsync(api + "/init", new StringContent("{}"))).Content.ReadAsStringAsync()).RootElement.GetProperty("token").GetString();
        await Task.Delay(1200);
        Assert.Equal("expired", (await Get(api + "/status?token=" + unapproved)).GetProperty("status").GetString());
        Assert.Equal("expired", (await Get(api + "/status?token=unknown")).GetProperty("status").GetString());
    }

    [Fact]
    public async Task BrowserLoginStoresTheTokenOrFailsWhenExpired()
    {
        int port = FreePort();
        using var server = new SignInServer(port, MiniTokenValidatorTests.Secret, TimeSpan.FromSeconds(1.5));
        server.Start();
        Environment.SetEnvironmentVariable("ARENA_AUTH_URL", $"http://127.0.0.1:{port}");
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-prefs"));
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(printed));
        try
        {
            var auth = new AuthService();
            Task<string> login = Task.Run(() => auth.LoginAsync("arena"));
            SpinWait.SpinUntil(() => printed.ToString().Contains("/login?token="), 5000);
            string url = printed.ToString().Split("Open in a browser: ")[1].Split('\n')[0].Trim();
            await Http.GetStringAsync(url + "&user=bob");
            string token = await login;
            Assert.Equal(token, auth.GetToken());
            Assert.True(MiniTokenValidator.Validate(token, MiniTokenValidatorTests.Secret, out string userId));
            Assert.Equal("bob", userId);

            var expired = await Assert.ThrowsAsync<Exception>(() => auth.LoginAsync("arena"));
            Assert.Equal("Login expired.", expired.Message);
            Assert.Equal(token, auth.GetToken());
        }
        finally
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("ARENA_AUTH_URL", null);
        }
    }
}
