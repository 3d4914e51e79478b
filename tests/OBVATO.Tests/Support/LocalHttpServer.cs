/*
 * Runs a small HTTP server on the loopback address for tests. The constructor picks a free port,
 * then starts an HttpListener on it and a background thread that serves one request at a time.
 * Each request is copied into a Call, added to Calls under a lock, and answered with the status
 * code and JSON text the handler returns. Dispose stops the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OBVATO.Tests.Support
{
    /// <summary>
    /// Test helper: an HTTP server on 127.0.0.1 (a free port) that records each request and
    /// answers it with the status and JSON body that the test's handler returns.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        /// <summary>
        /// One recorded request: its method, its path without the query, its body text and a copy
        /// of its headers.
        /// </summary>
        public class Call
        {
            public string Method;
            public string Path;
            public string Body;
            public WebHeaderCollection Headers;
        }

        private readonly HttpListener m_listener = new HttpListener();
        private readonly Func<Call, Tuple<int, string>> m_handler;
        private readonly Thread m_thread;

        public LocalHttpServer(Func<Call, Tuple<int, string>> handler)
        {
            m_handler = handler;
            // Binding a TcpListener to port 0 lets the system pick an unused port; the listener is
            // stopped at once so the HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            // As a background thread, the server does not keep the test process alive.
            m_thread = new Thread(Serve) { IsBackground = true };
            m_thread.Start();
        }

        public string Url { get; private set; }

        public List<Call> Calls { get; } = new List<Call>();

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request arrives; once Dispose stops the listener
                    // the call throws, and the thread returns.
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                Call call = new Call
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Headers = new WebHeaderCollection(),
                };
                // The headers are copied into a new collection, so the Call keeps them after the
                // response is closed.
                foreach (string name in context.Request.Headers.AllKeys)
                    call.Headers[name] = context.Request.Headers[name];
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    call.Body = reader.ReadToEnd();
                // The test thread reads Calls while this thread adds to it, so each add takes a
                // lock on the list.
                lock (Calls)
                    Calls.Add(call);

                Tuple<int, string> answer = m_handler(call);
                // A null body from the handler is sent as an empty body with length 0.
                byte[] body = Encoding.UTF8.GetBytes(answer.Item2 ?? "");
                context.Response.StatusCode = answer.Item1;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Stop();
            m_listener.Close();
        }
    }
}
