using System;
using System.IO;
using Calrorio.DataConnection.Presenter;
using Calrorio.Server;
using UnityEngine;
using UnityStub;

namespace Calrorio.Start
{
    /// <summary>
    /// Starts the app as Unity would, against the server stand-in started in this process (or the
    /// back end at CALRORIO_API_BASE when that is set), and prints the first screen it opens.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            StandInServer server = null;
            if (Environment.GetEnvironmentVariable("CALRORIO_API_BASE") == null)
            {
                server = StandInServer.Start(0, StandInServer.DefaultDataFolder);
                Environment.SetEnvironmentVariable("CALRORIO_API_BASE", server.BaseUrl + "api/");
            }
            Application.persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "calrorio-start");

            Scenes.Start();
            bool opened = Host.RunUntil(() => Host.LoadedScenes.Contains("app") && PresenterNavigator.GetActivePresenterScreen() is PresenterScreen s && s.name != "FirstScreen", 60);
            Console.WriteLine(opened
                ? "first screen: " + PresenterNavigator.GetActivePresenterScreen().name
                : "the app did not reach its first screen (scenes loaded: " + string.Join(", ", Host.LoadedScenes) + ")");
            Host.Quit();
            server?.Dispose();
            return opened ? 0 : 1;
        }
    }
}
