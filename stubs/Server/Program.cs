// Stand-in for the game server's start: serves on 127.0.0.1, on the port given as the first
// argument, else the setting GAME_SERVER_PORT, else 1930.
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "1930";
        var server = new GameServer(int.Parse(port));
        server.Start();
        Console.WriteLine("game server stand-in listening on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }
}
