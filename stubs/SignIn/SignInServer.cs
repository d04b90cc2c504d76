// Stand-in for the sign-in service: POST /api/external-auth/init gives a login request and the page
// that approves it; the page, opened with &user=NAME, approves the login as NAME; GET
// /api/external-auth/status answers pending, ok with a login token signed with the secret, or
// expired once the set time has passed unapproved.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class SignInServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly ConcurrentDictionary<string, (DateTime created, string user)> _requests = new ConcurrentDictionary<string, (DateTime, string)>();
    private readonly string _secret;
    private readonly TimeSpan _expiry;
    private readonly string _baseUrl;

    public SignInServer(int port, string base64Secret, TimeSpan expiry)
    {
        _baseUrl = $"http://127.0.0.1:{port}";
        _secret = base64Secret;
        _expiry = expiry;
        _listener.Prefixes.Add(_baseUrl + "/");
    }

    public void Start()
    {
        _listener.Start();
        new Thread(() =>
        {
            while (_listener.IsListening)
            {
                try
                {
                    Handle(_listener.GetContext());
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }
        }) { IsBackground = true }.Start();
    }

    private void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string token = context.Request.QueryString["token"] ?? string.Empty;
        if (context.Request.HttpMethod == "POST" && path == "/api/external-auth/init")
        {
            string requestToken = Guid.NewGuid().ToString("N");
            _requests[requestToken] = (DateTime.UtcNow, null);
            Reply(context, 200, Json(new { token = requestToken, authUrl = $"{_baseUrl}/login?token={requestToken}" }));
        }
        else if (path == "/api/external-auth/status")
        {
            Reply(context, 200, Json(Status(token)));
        }
        else if (path == "/login" && _requests.TryGetValue(token, out var request) && DateTime.UtcNow - request.created <= _expiry)
        {
            string user = context.Request.QueryString["user"];
            if (string.IsNullOrEmpty(user))
            {
                Reply(context, 200, "Add &user=NAME to this address to sign in as NAME.\n");
                return;
            }
            _requests[token] = (request.created, user);
            Console.WriteLine($"Login approved as {user}");
            Reply(context, 200, $"Signed in as {user}. You can go back to the game.\n");
        }
        else
        {
            Reply(context, 404, "Not found or expired.\n");
        }
    }

    private object Status(string token)
    {
        if (!_requests.TryGetValue(token, out var request))
            return new { status = "expired" };
        if (request.user != null)
        {
            _requests.TryRemove(token, out _);
            return new { status = "ok", token = LoginToken.Create(request.user, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), _secret) };
        }
        if (DateTime.UtcNow - request.created > _expiry)
        {
            _requests.TryRemove(token, out _);
            return new { status = "expired" };
        }
        return new { status = "pending" };
    }

    private static string Json(object value) => JsonSerializer.Serialize(value);

    private static void Reply(HttpListenerContext context, int status, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = body.StartsWith("{") ? "application/json" : "text/plain";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    public void Dispose()
    {
        _listener.Close();
    }
}
