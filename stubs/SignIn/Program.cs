// Stand-in for the sign-in service, as a program: `SignIn PORT` listens on 127.0.0.1:PORT and
// signs login tokens with the base64 secret in ARENA_TOKEN_SECRET; a login request expires after
// SIGNIN_EXPIRY_SECONDS unapproved (default 120).
using System;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        string secret = Environment.GetEnvironmentVariable("ARENA_TOKEN_SECRET");
        if (args.Length != 1 || !int.TryParse(args[0], out int port) || string.IsNullOrEmpty(secret))
        {
            Console.Error.WriteLine("Usage: ARENA_TOKEN_SECRET=<base64> SignIn <port>");
            return 2;
        }
        int.TryParse(Environment.GetEnvironmentVariable("SIGNIN_EXPIRY_SECONDS"), out int expiry);
        using var server = new SignInServer(port, secret, TimeSpan.FromSeconds(expiry > 0 ? expiry : 120));
        server.Start();
        Console.WriteLine($"Sign-in stand-in listening on http://127.0.0.1:{port}");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
