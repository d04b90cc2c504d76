/*
 * Checks the browser login in AuthService against a local SignInServer. The login must store and
 * return a token signed with the shared secret, and a second login that nobody completes must
 * expire without replacing the stored token. FreePort is also used by the server tests to pick a
 * port for their sign-in server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class SignInTests
{
    internal static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port; the listener is stopped again so that
        // the sign-in server can bind to that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static readonly HttpClient Http = new HttpClient();

    [Fact]
    public async Task BrowserLoginStoresTheTokenOrFailsWhenExpired()
    {
        int port = FreePort();
        // Logins on this server live 1.5 seconds, which is what lets the second login expire
        // quickly.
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
            // LoginAsync waits for the browser step, so it runs on a worker thread while the test
            // completes that step.
            Task<string> login = Task.Run(() => auth.LoginAsync("arena"));
            // Polls for up to five seconds for the printed login URL.
            SpinWait.SpinUntil(() => printed.ToString().Contains("/login?token="), 5000);
            string url = printed.ToString().Split("Open in a browser: ")[1].Split('\n')[0].Trim();
            // Fetching the URL with a user parameter completes the login, the way a browser would.
            await Http.GetStringAsync(url + "&user=bob");
            string token = await login;
            Assert.Equal(token, auth.GetToken());
            Assert.True(MiniTokenValidator.Validate(token, MiniTokenValidatorTests.Secret, out string userId));
            Assert.Equal("bob", userId);

            // Nobody opens the second login's URL, so after the 1.5-second lifetime it fails with
            // "Login expired." and the earlier token stays stored.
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
