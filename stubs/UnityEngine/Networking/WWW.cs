// Stand-in for the Unity engine: background download of an http:// or file:// URL.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private byte[] result = new byte[0];
        private string failure;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        public bool isDone
        {
            get { return done; }
        }

        public byte[] bytes
        {
            get { return result; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(result); }
        }

        // Null on success.
        public string error
        {
            get { return failure; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        private async Task Fetch(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    result = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                }
                else
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri, cancel.Token))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            result = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        }
                        else
                        {
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }
    }
}
