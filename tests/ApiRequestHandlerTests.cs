/*
 * Tests the API request layer against a local Loopback server whose handler returns a status and a
 * body for every request. Each test points CALRORIO_API_BASE at that server with WithBase and
 * calls an endpoint from EndpointProvider. It then pumps frames until a success or error callback
 * sets a local, and checks both the parsed result and the one request the server recorded.
 */
using System;
using System.Linq;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Calrorio.Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Calrorio.Tests
{
    using Book = Calrorio.DataConnection.Model.Book; // with 004 referenced, a bare Book is the reader
    public class ApiRequestHandlerTests : EngineTest
    {
        /// <summary>
        /// The previous value is restored in finally, so a failing assertion inside the test still
        /// leaves the variable as it was. The "api/" suffix is why every recorded path below starts
        /// with /api/.
        /// </summary>
        static void WithBase(Loopback server, Action test)
        {
            var before = Environment.GetEnvironmentVariable("CALRORIO_API_BASE");
            Environment.SetEnvironmentVariable("CALRORIO_API_BASE", server.BaseUrl + "api/");
            try { test(); }
            finally { Environment.SetEnvironmentVariable("CALRORIO_API_BASE", before); }
        }

        [Fact]
        public void ListEnvelopeIsUnwrappedAndRequestCarriesMethodPathAndHeaders()
        {
            using var server = new Loopback(r => (200, "{\"result\":{\"list\":[{\"id\":\"b1\",\"title\":\"Owl\"}]}}"));
            new GameObject("api").AddComponent<APIRequestHandler>();
            WithBase(server, () =>
            {
                Book[] books = null;
                EndpointProvider.BooksEndpoint.GetItems((list, lang) => books = list, (m, c) => throw new Exception(m), Calrorio.DataConnection.Translations.Lang.en);
                Pump(() => books != null);
                Assert.Equal("Owl", books.Single().title);
                // The response JSON has no terms field, so this checks that parsing yields an
                // empty terms collection for the book.
                Assert.Empty(books[0].terms);
                var request = server.Requests.Single();
                Assert.Equal("GET", request.Method);
                Assert.Equal("/api/mobile/books", request.Path);
                Assert.Equal("application/json", request.Headers["Accept"]);
            });
        }

        [Fact]
        public void PutSendsJsonBodyWithBearerToken()
        {
            using var server = new Loopback(r => (200, "{\"result\":{\"id\":\"u1\",\"type\":\"parent\",\"name\":\"Ana\"}}"));
            WithBase(server, () =>
            {
                var account = EndpointProvider.AccountEndpoint;
                account.SetTokens("tok", "ref");
                User saved = null;
                account.SaveMe(u => saved = u, (m, c) => throw new Exception(m), new User { id = "u1", name = "Ana" }, "newpass", "oldpass");
                Pump(() => saved != null);
                // A user whose type is "parent" comes back as an Adult, not a plain User.
                Assert.IsType<Adult>(saved);
                var request = server.Requests.Single();
                Assert.Equal("PUT", request.Method);
                Assert.Equal("/api/mobile/me", request.Path);
                Assert.Equal("Bearer tok", request.Headers["Authorization"]);
                Assert.Contains("\"oldPassword\":\"oldpass\"", request.Body);
                // Clears the tokens again so later tests don't send this bearer token.
                account.SetTokens(null, null);
            });
        }

        [Fact]
        public void ClientErrorsMapToErrorCodesAndServerErrorsAreRetried()
        {
            using var conflict = new Loopback(r => (409, "{\"message\":\"taken\"}"));
            WithBase(conflict, () =>
            {
                ErrorCode? code = null;
                EndpointProvider.AccountEndpoint.PasswordRecovery(() => { }, (m, c) => code = c, "a@b.c");
                Pump(() => code != null);
                Assert.Equal(ErrorCode.ConflictError, code);
                // The error code's numeric value is the HTTP status itself, 409.
                Assert.Equal(409, (int)code);
            });

            using var failing = new Loopback(r => (503, ""));
            WithBase(failing, () =>
            {
                ErrorCode? code = null;
                EndpointProvider.AccountEndpoint.DeleteChild(() => { }, (m, c) => code = c, "c1");
                Pump(() => code != null);
                // A 503 is retried: four DELETE requests in all, one first try and three more,
                // before the error callback gets wrongdatatype.
                Assert.Equal(4, failing.Requests.Count);
                Assert.All(failing.Requests, r => Assert.Equal("DELETE", r.Method));
                Assert.Equal(ErrorCode.wrongdatatype, code);
            });
        }
    }
}
