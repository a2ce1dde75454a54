// Stand-in for Unity's WWW (a real HTTP GET with HttpClient on another thread; file URLs and paths are read
// from disk; the answer is handed to the main thread with Player.Post) and for the server-address mapping of
// UnityEngine.Networking (requests to any *.example host go to SERVER_URL).
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public static class ServerAddress
    {
        public static Uri Map(Uri uri)
        {
            if (!uri.IsAbsoluteUri || !uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase)) return uri;
            var server = new Uri(Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://127.0.0.1:5080");
            return new UriBuilder(uri) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient Client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string url;
        byte[] data;
        Texture2D tex;

        public bool isDone { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// Progress jumps from 0 to 1 only when the answer is posted; Unity's WWW reports fractions
        /// while downloading.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        byte[] bytes => data ?? new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public override bool keepWaiting => !isDone;

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            byte[] got = null;
            string err = null;
            try
            {
                var uri = ServerAddress.Map(new Uri(url));
                if (uri.IsFile) got = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                else
                {
                    using var answer = await Client.GetAsync(uri, cancel.Token);
                    got = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!answer.IsSuccessStatusCode) err = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            Player.Post(() =>
            {
                data = got;
                error = err;
                isDone = true;
            });
        }

        /// <summary>
        /// The 3D, streaming and audio-type arguments are ignored; the clip is named after the
        /// URL's file name.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) =>
            AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath));

        public void Dispose() => cancel.Cancel();
    }
}
