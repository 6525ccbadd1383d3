// Stand-in for UnityEngine.Networking (UnityWebRequest, WWWForm, download handlers), WWW and AssetBundle.
// Requests are handed on to HttpClient. The setting UNITY_HOST_MAP ("host=127.0.0.1:port,host2=...") maps each
// host name that the code names to a server on this machine (plain http), so no line of the scripts changes
// for it. An AssetBundle here is a plain format of this stand-in: a zip whose entries are the bundle's assets
// (each read as a TextAsset of the entry's bytes, named without extension); the zip's comment is the bundle's
// name, else the download's file name. As in Unity, a bundle can't be loaded while one of the same name is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }
        public AssetBundle assetBundle { get { return bytes == null ? null : AssetBundle.FromBytes(bytes, Path.GetFileName(url)); } }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring("file://".Length));
                else bytes = Networking.UnityWebRequest.Client.GetByteArrayAsync(Networking.UnityWebRequest.MapUrl(url)).GetAwaiter().GetResult();
            }
            catch (Exception e) { error = e.Message; }
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        private Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>();
        private readonly List<Object> loaded = new List<Object>();
        private static readonly List<AssetBundle> live = new List<AssetBundle>();
        internal static void ResetAll() { live.Clear(); }

        internal static AssetBundle FromBytes(byte[] data, string fallbackName)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    var b = new AssetBundle { name = string.IsNullOrEmpty(zip.Comment) ? fallbackName : zip.Comment };
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        using (var s = e.Open()) using (var m = new MemoryStream()) { s.CopyTo(m); b.assets[Path.GetFileNameWithoutExtension(e.FullName)] = m.ToArray(); }
                    }
                    if (live.Exists(o => o.name == b.name))
                    {
                        Debug.LogError("The AssetBundle '" + b.name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                        return null;
                    }
                    live.Add(b);
                    return b;
                }
            }
            catch (InvalidDataException) { return null; }
        }

        public bool Contains(string name) { return assets.ContainsKey(name); }
        public string[] GetAllAssetNames() { return assets.Keys.ToArray(); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (!assets.TryGetValue(name, out var data) || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            var t = new TextAsset(data) { name = name };
            loaded.Add(t);
            return t;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            r.Complete();
            return r;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in loaded) o.destroyed = true;
            assets = new Dictionary<string, byte[]>();
            destroyed = true;
            live.Remove(this);
        }
        public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : FromBytes(binary, ""); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var r = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
            r.Complete();
            return r;
        }
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), Path.GetFileName(path)) : null; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }
    }
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytesValue;
        public byte[] data { get { return bytesValue; } }
        public string text { get { return bytesValue == null ? "" : System.Text.Encoding.UTF8.GetString(bytesValue); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal string fileName;
        private AssetBundle bundle;
        public AssetBundle assetBundle { get { if (bundle == null && bytesValue != null) bundle = AssetBundle.FromBytes(bytesValue, fileName); return bundle; } }
        public static AssetBundle GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle; }
    }

    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        /// <summary>How long one frame waits in real time for an answer.</summary>
        public static TimeSpan RealTimeLimit = TimeSpan.FromSeconds(10);
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public Result result { get { return !isDone ? Result.InProgress : isNetworkError ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success; } }
        public int timeout { get; set; }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return (ulong)(downloadHandler?.data?.Length ?? 0); } }
        private WWWForm form;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET); }
        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, kHttpVerbPOST) { form = formData }; }
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0); }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle { fileName = Path.GetFileName(new Uri(uri).AbsolutePath) } };
        }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // https://host/path becomes http://127.0.0.1:port/path for a host named in UNITY_HOST_MAP.
        public static string MapUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            if (string.IsNullOrEmpty(map)) return url;
            var uri = new Uri(url);
            foreach (string pair in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2 && kv[0].Trim() == uri.Host) return "http://" + kv[1].Trim() + uri.PathAndQuery;
            }
            return url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var msg = new HttpRequestMessage(method == kHttpVerbPOST ? HttpMethod.Post : HttpMethod.Get, MapUrl(url));
            if (form != null) msg.Content = new FormUrlEncodedContent(form.fields);
            foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task<HttpResponseMessage> task = Client.SendAsync(msg);
            // The answer is applied on the main thread in the frame loop, as Unity does. Frames here take no real
            // time, so the next frame waits (up to RealTimeLimit) for the answer, as a device's frames would pass.
            Action poll = null;
            poll = () =>
            {
                task.ContinueWith(t => { }).Wait(RealTimeLimit);
                if (!task.IsCompleted) return;
                HostPlayer.frameActions.Remove(poll);
                try
                {
                    HttpResponseMessage resp = task.GetAwaiter().GetResult();
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.bytesValue = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.InnerException?.Message ?? e.Message;
                    downloadHandler.bytesValue = new byte[0];
                }
                downloadHandler.isDone = true;
                isDone = true;
                op.Complete();
            };
            HostPlayer.frameActions.Add(poll);
            return op;
        }

        public void Abort() { }
        public void Dispose() { }
    }
}
