// Stand-in for Best HTTP (not the original code): requests really go over HTTP through a shared HttpClient;
// the callback runs on the player loop thread (Engine.Post) with the request's final State and the response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    /// <summary>
    /// Best HTTP also has a Queued state; here Send moves a request straight from Initial to
    /// Processing.
    /// </summary>
    public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public string DataAsText { get; internal set; }
    }

    public class HTTPRequest
    {
        static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("ConnectTimeout");

        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            // Connects with the connect timeout of the request that opens the connection.
            ConnectCallback = async (ctx, token) =>
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
                if (ctx.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out var timeout)) cts.CancelAfter(timeout);
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                try
                {
                    await socket.ConnectAsync(ctx.DnsEndPoint, cts.Token);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new TimeoutException("connect timed out");
                }
                catch { socket.Dispose(); throw; }
            }
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        List<KeyValuePair<string, string>> fields;

        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            method = methodType;
            this.callback = callback;
        }

        public void AddField(string fieldName, string value) =>
            (fields ??= new List<KeyValuePair<string, string>>()).Add(new KeyValuePair<string, string>(fieldName, value));

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            _ = Run();
            return this;
        }

        static int resets; // answers to requests sent before an Engine.Reset are dropped
        static HTTPRequest() => Engine.OnReset += () => resets++;

        async Task Run()
        {
            int sentAt = resets;
            HTTPRequestStates state;
            HTTPResponse response = null;
            using var cts = new CancellationTokenSource(Timeout);
            try
            {
                using var msg = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
                msg.Options.Set(ConnectTimeoutKey, ConnectTimeout);
                if (RawData != null) msg.Content = new ByteArrayContent(RawData);
                else if (fields != null) msg.Content = new FormUrlEncodedContent(fields);
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var res = await Client.SendAsync(msg, cts.Token);
                var data = await res.Content.ReadAsByteArrayAsync(cts.Token);
                response = new HTTPResponse { StatusCode = (int)res.StatusCode, Message = res.ReasonPhrase, DataAsText = Encoding.UTF8.GetString(data) };
                state = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException) when (cts.IsCancellationRequested) { state = HTTPRequestStates.TimedOut; }
            catch (HttpRequestException e) when (e.InnerException is TimeoutException) { state = HTTPRequestStates.ConnectionTimedOut; }
            catch (Exception e)
            {
                // Best HTTP keeps a failure in the request's Exception property; here the error is
                // only logged, and the callback gets a null response.
                Debug.Log("HTTPRequest " + uri + ": " + e.Message);
                state = HTTPRequestStates.Error;
            }
            Engine.Post(() =>
            {
                if (sentAt != resets) return;
                State = state;
                callback?.Invoke(this, response);
            });
        }
    }
}
