// Stand-in for the Unity engine's WWW: file:// URLs are read for real at once; any other request is kept in
// WWW.requests for a test to read and fails as on a machine with no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // Stand-in record of every request that was not a file:// read, in order.
        public static readonly List<WWW> requests = new List<WWW>();

        public string url { get; }
        public byte[] postData { get; }
        public Dictionary<string, string> requestHeaders { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public bool isDone => true;
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public override bool keepWaiting => false;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            this.postData = postData;
            requestHeaders = headers ?? new Dictionary<string, string>();
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring(7));
                if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
                return;
            }
            requests.Add(this);
            error = "Cannot resolve destination host";
        }

        public void Dispose() { }
    }
}
