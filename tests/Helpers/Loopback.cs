using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Calrorio.Tests.Helpers
{
    /// <summary>A tiny HTTP listener on loopback that records what arrives and answers with the handler's status and body.</summary>
    public sealed class Loopback : IDisposable
    {
        public record Received(string Method, string Path, string Body, WebHeaderCollection Headers);
        readonly HttpListener listener = new HttpListener();
        public readonly List<Received> Requests = new List<Received>();
        public string BaseUrl { get; }

        public Loopback(Func<Received, (int status, string body)> handler)
        {
            int port = FreePort();
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Closing the listener makes GetContextAsync throw, and the task returns
                    // there.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    var r = new Received(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body, (WebHeaderCollection)ctx.Request.Headers);
                    lock (Requests) Requests.Add(r);
                    var (status, answer) = handler(r);
                    ctx.Response.StatusCode = status;
                    // A null body from the handler is sent as an empty response.
                    var bytes = Encoding.UTF8.GetBytes(answer ?? "");
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is read and then released for the
        /// HttpListener.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() => listener.Close();
    }
}
