using System;
using Calrorio.DataConnection.LocalDb;
using Calrorio.DataConnection.Model;
using Calrorio.Server;
using Xunit;

namespace Calrorio.Tests.Helpers
{
    /// <summary>An engine test against the server stand-in (one server per test run, CALRORIO_API_BASE pointed at it), the app started.</summary>
    public abstract class ServerTest : EngineTest
    {
        static readonly Lazy<StandInServer> server = new Lazy<StandInServer>(() => StandInServer.Start(0, StandInServer.DefaultDataFolder));
        public static StandInServer Server => server.Value;
        readonly string baseBefore = Environment.GetEnvironmentVariable("CALRORIO_API_BASE");
        protected static IUserProvider Users => DatabaseTables.userProvider;

        protected ServerTest()
        {
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", Server.BaseUrl + "api/");
            Start();
        }

        public override void Dispose()
        {
            base.Dispose();
            Process.Restart();
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", baseBefore);
        }

        /// <summary>Starts the app's tables as a new process would, as the app joins them.</summary>
        protected static void Start()
        {
            Process.Restart();
            DatabaseTables.Initialize();
        }

        /// <summary>Runs a user-table call until its callback answers, and gives the state with its code.</summary>
        protected static (T state, long? code) Answer<T>(Action<Action<T, long?>> call) where T : struct
        {
            (T, long?)? got = null;
            call((state, code) => got = (state, code));
            Pump(() => got != null);
            return got.Value;
        }

        protected static string NewName() => Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>Registers a fresh parent through the user table and logs it in, as the app does; gives its e-mail.</summary>
        protected static string RegisterAndLogIn(string password = "secret1")
        {
            string email = NewName() + "@home.example";
            Assert.Equal((RegisteredState.Registered, null), Answer<RegisteredState>(cb => Users.RegisterAdult(new Adult { type = "Adult", username = email, name = "Pat" }, password, cb)));
            Assert.Equal((LoginState.LoggedIn, null), Answer<LoginState>(cb => Users.Login(cb, email, password)));
            return email;
        }
    }
}
