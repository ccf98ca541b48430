using System;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Calrorio.Server;
using Xunit;

namespace Calrorio.Tests.Helpers
{
    /// <summary>An engine test against the server stand-in: one server per test run, CALRORIO_API_BASE pointed at it.</summary>
    public abstract class ServerTest : EngineTest
    {
        static readonly Lazy<StandInServer> server = new Lazy<StandInServer>(() => StandInServer.Start(0, StandInServer.DefaultDataFolder));
        public static StandInServer Server => server.Value;
        readonly string baseBefore = Environment.GetEnvironmentVariable("CALRORIO_API_BASE");

        protected ServerTest()
        {
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", Server.BaseUrl + "api/");
            EndpointProvider.AccountEndpoint.SetTokens(null, null);
        }

        public override void Dispose()
        {
            EndpointProvider.AccountEndpoint.SetTokens(null, null);
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", baseBefore);
            base.Dispose();
        }

        /// <summary>Runs a client call until its callback arrives; an error callback fails the test.</summary>
        protected static T Get<T>(Action<Action<T>, ErrorMessage> call)
        {
            bool done = false; T got = default; string error = null;
            call(value => { got = value; done = true; }, (m, code) => error = $"{code}: {m}");
            Pump(() => done || error != null);
            Assert.Null(error);
            return got;
        }

        protected static (User user, Child[] children) Account(Action<Action<User, Child[]>, ErrorMessage> call) =>
            Get<(User, Child[])>((ok, fail) => call((u, c) => ok((u, c)), fail));

        protected static void Do(Action<Action, ErrorMessage> call) => Get<bool>((ok, fail) => call(() => ok(true), fail));

        /// <summary>Runs a client call that must fail, and gives its error code.</summary>
        protected static ErrorCode Fails(Action<ErrorMessage> call)
        {
            ErrorCode? code = null;
            call((m, c) => code = c);
            Pump(() => code != null);
            return code.Value;
        }

        /// <summary>Registers a fresh parent (logged in with its token) and gives it with its e-mail.</summary>
        protected static (User adult, string email) RegisterAdult(string password = "secret1")
        {
            string email = Guid.NewGuid().ToString("N") + "@home.example";
            var user = Account((ok, fail) => EndpointProvider.AccountEndpoint.RegisterAdult(ok, fail, new Adult { type = "Adult", username = email, name = "Pat" }, password)).user;
            return (user, email);
        }
    }
}
