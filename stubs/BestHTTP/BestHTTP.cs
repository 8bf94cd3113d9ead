// Stand-in for BestHTTP: HTTPRequest posts its WWWForm for real with HttpClient (registered with the
// engine as in-flight work) and calls back on the main thread through the frame loop (Engine.Post).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods { Post }

    public enum HTTPRequestStates { Initial, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public sealed class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string DataAsText { get; internal set; }
    }

    public sealed class HTTPRequest
    {
        static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();
        readonly OnRequestFinishedDelegate callback;
        WWWForm form;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri; this.callback = callback;
        }

        public Uri Uri { get; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public void SetFields(WWWForm wwwForm) => form = wwwForm;

        static HttpClient Client(TimeSpan connectTimeout)
        {
            lock (clients)
            {
                if (!clients.TryGetValue(connectTimeout, out HttpClient c))
                    clients[connectTimeout] = c = new HttpClient(new SocketsHttpHandler { ConnectTimeout = connectTimeout, UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                return c;
            }
        }

        public HTTPRequest Send()
        {
            Engine.BeginAsync();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                using var cts = new CancellationTokenSource(Timeout);
                try
                {
                    // Every request goes out as a POST, because the methodType passed to the
                    // constructor is never stored; BestHTTP instead sends with the method it is
                    // given.
                    var msg = new HttpRequestMessage(HttpMethod.Post, Uri);
                    if (form != null)
                    {
                        msg.Content = new ByteArrayContent(form.data);
                        msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(form.headers["Content-Type"]);
                    }
                    using HttpResponseMessage r = await Client(ConnectTimeout).SendAsync(msg, cts.Token);
                    response = new HTTPResponse { StatusCode = (int)r.StatusCode, DataAsText = await r.Content.ReadAsStringAsync(cts.Token) };
                    State = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    bool connectTimeout = false;
                    for (Exception x = e; x != null; x = x.InnerException) connectTimeout |= x is TimeoutException;
                    State = cts.IsCancellationRequested ? HTTPRequestStates.TimedOut
                        : connectTimeout ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
                }
                Engine.Post(() => callback?.Invoke(this, response));
                Engine.EndAsync();
            });
            return this;
        }
    }
}
