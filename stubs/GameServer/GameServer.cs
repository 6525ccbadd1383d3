/*
 * Stands in for the game's server (api.game-server.example / sandbox.game-server.example) and for
 * the asset bundle host (resources.example). This file is the HTTP and protocol plumbing; the API
 * handlers are in GameServerApi.cs and the master data in master.json beside the program.
 *
 * Protocol, as src/ServerConnectionHandler.cs speaks it: the client POSTs a form
 * (application/x-www-form-urlencoded) with user_id, time, version, os and json to /{api}. json is
 * EncryptUtility's AES Base64 text; key: the player's secret (InitEncryptKey for user/create), IV:
 * CalcMd5Str(user_id + time + version, 16). The answer is three lines: result code ("1"), msg,
 * and the answer's json encrypted with the same key and IV CalcMd5Str(user_id + msg, 16). Errors
 * are HTTP statuses (400 bad request, 401 unknown user or wrong token, 423 duplicated, 503
 * maintenance), which the client turns into result codes.
 *
 * Settings: port (first command-line argument, else env GAMESERVER_PORT, else 5080),
 * GAMESERVER_MAINTENANCE=1 (answer 503 to everything), GAMESERVER_BUNDLES (folder served at
 * GET /Asset/1_0_0/and/{file}).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace LORBEVIA.Server
{
    /// <summary>
    /// ゲームサーバーのスタンドイン
    /// </summary>
    public partial class GameServer
    {
        public const int DefaultPort = 5080;
        public const string BundlePath = "Asset/1_0_0/and/";

        private HttpListener listener;
        private Thread thread;
        private int nextUserId = 1;

        /// <summary>
        /// 待ち受けポート(Start後)
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// 待ち受けURL。例 "http://127.0.0.1:5080/"
        /// </summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>
        /// trueの間は全リクエストにHTTP 503(メンテナンス)を返す
        /// </summary>
        public bool Maintenance { get; set; }

        /// <summary>
        /// スペシャルモード用アセットバンドルのフォルダ(nullなら全て404)
        /// </summary>
        public string BundleFolder { get; set; }

        /// <summary>
        /// マスターデータ
        /// </summary>
        public GameServerMaster Master { get; private set; }

        /// <summary>
        /// プレイヤー(user_idがキー)。触る時はSyncRootでlockすること
        /// </summary>
        public Dictionary<string, GameServerPlayer> Players { get; private set; }

        /// <summary>
        /// リクエスト処理とテストが共有するロック
        /// </summary>
        public object SyncRoot { get; private set; }

        /// <summary>
        /// 現在時刻(テストで差し替え可)
        /// </summary>
        public Func<DateTime> Now { get; set; }

        /// <summary>
        /// ガチャ等の乱数(テストでシード指定可)
        /// </summary>
        public Random Random { get; set; }

        /// <summary>
        /// masterPathがnullなら実行ファイルの隣のmaster.jsonを読む
        /// </summary>
        public GameServer(string masterPath = null)
        {
            if (masterPath == null)
            {
                masterPath = Path.Combine(AppContext.BaseDirectory, "master.json");
            }
            Master = GameServerMaster.Load(masterPath);
            Players = new Dictionary<string, GameServerPlayer>();
            SyncRoot = new object();
            Now = () => DateTime.Now;
            Random = new Random();
            Maintenance = Environment.GetEnvironmentVariable("GAMESERVER_MAINTENANCE") == "1";
            BundleFolder = Environment.GetEnvironmentVariable("GAMESERVER_BUNDLES");
        }

        /// <summary>
        /// ポート: 第1引数、無ければ環境変数GAMESERVER_PORT、無ければ5080
        /// </summary>
        public static int PortFromSettings(string[] args)
        {
            int port;
            if (args != null && args.Length > 0 && int.TryParse(args[0], out port))
            {
                return port;
            }
            if (int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_PORT"), out port))
            {
                return port;
            }
            return DefaultPort;
        }

        /// <summary>
        /// 127.0.0.1:portで待ち受けを開始する。portが0なら空きポートを選ぶ(Portで分かる)
        /// </summary>
        public void Start(int port)
        {
            if (listener != null)
            {
                throw new InvalidOperationException("GameServer already started.");
            }
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Name = "GameServer";
            thread.Start();
        }

        /// <summary>
        /// 待ち受けを終了する
        /// </summary>
        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            thread.Join(5000);
            listener = null;
            thread = null;
        }

        /// <summary>
        /// user_idのプレイヤー(いなければnull)
        /// </summary>
        public GameServerPlayer FindPlayer(string userId)
        {
            lock (SyncRoot)
            {
                GameServerPlayer player;
                if (userId != null && Players.TryGetValue(userId, out player))
                {
                    return player;
                }
                return null;
            }
        }

        private void Loop()
        {
            var current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    // Close()で待ちが解ける
                    break;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("GameServer error: " + e);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');
            string userId = string.Empty;
            int status;
            byte[] body;

            if (Maintenance)
            {
                status = 503;
                body = Encoding.UTF8.GetBytes("maintenance");
            }
            else if (request.HttpMethod == "GET" && path.StartsWith(BundlePath, StringComparison.Ordinal))
            {
                body = ReadBundle(path.Substring(BundlePath.Length));
                status = body != null ? 200 : 404;
                if (body == null)
                {
                    body = new byte[0];
                }
            }
            else if (request.HttpMethod == "POST")
            {
                string text;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                Dictionary<string, string> form = ParseForm(text);
                form.TryGetValue("user_id", out userId);
                string answer;
                lock (SyncRoot)
                {
                    status = Process(path, form, out answer);
                }
                body = Encoding.UTF8.GetBytes(answer);
            }
            else
            {
                status = 404;
                body = new byte[0];
            }

            Console.WriteLine(string.Format("{0:HH:mm:ss} {1} /{2} user={3} -> {4}",
                DateTime.Now, request.HttpMethod, path, userId, status));

            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = status == 200 && request.HttpMethod == "GET" ? "application/octet-stream" : "text/plain; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private byte[] ReadBundle(string name)
        {
            if (string.IsNullOrEmpty(BundleFolder) || string.IsNullOrEmpty(name)
                || name.Contains("/") || name.Contains("\\") || name.Contains(".."))
            {
                return null;
            }
            string file = Path.Combine(BundleFolder, name);
            if (!File.Exists(file))
            {
                return null;
            }
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// application/x-www-form-urlencoded を辞書にする
        /// </summary>
        public static Dictionary<string, string> ParseForm(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Decode(key)] = Decode(value);
            }
            return form;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>
        /// 1リクエストを処理してHTTPステータスと本文を返す
        /// </summary>
        private int Process(string api, Dictionary<string, string> form, out string answer)
        {
            answer = string.Empty;
            string userId, time, version, encrypted;
            if (!form.TryGetValue("user_id", out userId) || !form.TryGetValue("time", out time)
                || !form.TryGetValue("version", out version) || !form.TryGetValue("json", out encrypted))
            {
                return 400;
            }
            // Base64に空白は無い。'+'を空白として送るクライアントへの備え
            encrypted = encrypted.Replace(' ', '+');

            if (!IsKnownApi(api))
            {
                return 404;
            }

            GameServerPlayer player = null;
            string key;
            if (api == "user/create")
            {
                key = EncryptUtility.InitEncryptKey;
            }
            else
            {
                player = FindPlayer(userId);
                if (player == null)
                {
                    return 401;
                }
                key = player.Secret;
            }

            string json;
            string iv = EncryptUtility.CalcMd5Str(userId + time + version, 16);
            if (!EncryptUtility.DecryptAesBase64(encrypted, key, iv, out json) || string.IsNullOrEmpty(json))
            {
                return 400;
            }

            object result;
            try
            {
                if (player != null && api != "user/login")
                {
                    var token = JsonConvert.DeserializeObject<TokenOnly>(json);
                    if (token == null || string.IsNullOrEmpty(player.AccessToken) || token.access_token != player.AccessToken)
                    {
                        return 401;
                    }
                }
                result = CallApi(api, player, json);
            }
            catch (ApiException e)
            {
                return e.Status;
            }
            catch (JsonException)
            {
                return 400;
            }

            string msg = new DateTimeOffset(Now()).ToUnixTimeMilliseconds().ToString();
            string answerJson = JsonConvert.SerializeObject(result);
            string encryptedAnswer;
            EncryptUtility.EncryptAesBase64(answerJson, key, EncryptUtility.CalcMd5Str(userId + msg, 16), out encryptedAnswer);
            answer = "1\n" + msg + "\n" + encryptedAnswer;
            return 200;
        }

        private class TokenOnly
        {
            public string access_token = string.Empty;
        }

        /// <summary>
        /// ハンドラが投げるとそのHTTPステータスで答える
        /// </summary>
        public class ApiException : Exception
        {
            public int Status { get; private set; }

            public ApiException(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        private static T Parse<T>(string json) where T : class
        {
            T data = JsonConvert.DeserializeObject<T>(json);
            if (data == null)
            {
                throw new ApiException(400, "empty request");
            }
            return data;
        }

        private string NewUserId()
        {
            while (Players.ContainsKey(nextUserId.ToString()))
            {
                nextUserId++;
            }
            return (nextUserId++).ToString();
        }

        private string RandomString(int length)
        {
            const string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var sb = new StringBuilder(length);
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                var buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(buffer);
                    sb.Append(chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 日時の文字列(ローカル時刻、オフセット無し。クライアントがDateTime.Parseする)
        /// </summary>
        public static string FormatTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
