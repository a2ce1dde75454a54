// Stand-in for the BestHTTP plug-in: a real HTTP request over HttpClient on another thread, answered on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public class HTTPRequest
    {
        public Uri Uri { get; }
        public byte[] RawData;
        public TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        // The response is null when the request fails or times out (60 s in all).
        public void Send() => Task.Run(Fetch).ContinueWith(t => Player.Post(() => callback(this, t.IsCompletedSuccessfully ? t.Result : null)));

        async Task<HTTPResponse> Fetch()
        {
            using var client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = TimeSpan.FromSeconds(60) };
            // Unlike BestHTTP, which sends to the request's Uri, this stub sends to
            // ServerAddress.Map(Uri), while Uri keeps the caller's address.
            using var msg = new HttpRequestMessage(method == HTTPMethods.Get ? HttpMethod.Get : HttpMethod.Post, ServerAddress.Map(Uri));
            if (RawData != null) msg.Content = new ByteArrayContent(RawData);
            foreach (var h in headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var resp = await client.SendAsync(msg);
            return new HTTPResponse(await resp.Content.ReadAsStringAsync());
        }
    }

    public class HTTPResponse
    {
        public string DataAsText { get; }

        internal HTTPResponse(string text) { DataAsText = text; }
    }
}
