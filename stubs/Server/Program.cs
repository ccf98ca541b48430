// Stands in for the app's back-end servers: runs the stand-in alone (`dotnet run --project stubs/Server`).
using System;

namespace Calrorio.Server
{
    public static class Program
    {
        public static void Main()
        {
            using var server = StandInServer.Start(StandInServer.PortSetting, StandInServer.DefaultDataFolder);
            Console.WriteLine($"Server stand-in on {server.BaseUrl} (Ctrl+C stops it)");
            server.WaitForShutdown();
        }
    }
}
