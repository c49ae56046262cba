// Stand-in for Unity's engine (UnityEngine): WWW and WWWForm. Fetches the real URL (file:// or a
// loopback server) on a worker thread; isDone turns true when the answer is in.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly NameValueCollection fields = new NameValueCollection();
        public void AddField(string fieldName, string value) { fields.Add(fieldName, value); }
        public void AddField(string fieldName, int i) { fields.Add(fieldName, i.ToString()); }
    }

    public sealed class WWW : IDisposable
    {
        volatile bool done;
        byte[] data;
        string err;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() =>
            {
                try
                {
                    using (var wc = new WebClient())
                        data = form == null ? wc.DownloadData(url) : wc.UploadValues(url, "POST", form.fields);
                }
                catch (WebException e)
                {
                    var r = e.Response as HttpWebResponse;
                    err = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
                }
                catch (Exception e) { err = e.Message; }
                done = true;
            });
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads again, unlike
        /// Unity.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
        /// <summary>
        /// Always a blank 2x2 texture, whatever was downloaded; Unity decodes the image from the
        /// data.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(2, 2) { name = url ?? "" }; } }
        public AssetBundle assetBundle { get { return done && data != null ? new AssetBundle() : null; } }
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
