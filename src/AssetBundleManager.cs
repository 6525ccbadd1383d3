/*
 * Downloads a fixed list of asset bundles and keeps only those that carry a signature asset; from
 * each kept bundle it saves the raw bytes of an embedded text asset as a file in persistent
 * storage. Later, a saved file is read back, decrypted with salt and password from a Resources
 * config, turned into a bundle in memory, and one asset is taken out of it. StartLoadAll only sets
 * a request flag, and Update starts the LoadAssetBundles coroutine on the next frame; callers
 * follow its progress through IsLoadDone and LoadStatus. LoadAssetAsync returns a handle at once,
 * and the LoadAsset coroutine fills it in. Any failure in LoadAsset deletes every saved file, so
 * the next load downloads the whole set again.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace LORBEVIA
{
    /// <summary>
    ///   <para>アセットバンドル管理クラス</para>
    /// </summary>
    public class AssetBundleManager : SingletonMonoBehaviour
        <AssetBundleManager>
    {
        /// <summary>アセットバンドルリソースの相対パス</summary>
        private static readonly string[,] ASSET_BUNDLE_RESOURCES =
        {
            {"bgm", "001"},
            {"bgm", "005"},
            {"bgm", "019"}
        };


        /// <summary>アセットバンドルの総サイズ [MB]</summary>
        public const int TOTAL_FILESIZE_MB = 9;



        /// <summary>アセットバンドルのサーバーホスト</summary>
        private const string SERVER_PATH =
            "https://resources.example/Asset/1_0_0/and/";


        /// <summary>アセットバンドルのバージョン</summary>
        private const string VERSION_STR = "_170401";


        /// <summary>
        /// State machine for the download pass. It starts as Nothing. StartLoadAll sets
        /// LoadRequest, Update switches it to Loading and starts the coroutine, and the coroutine
        /// ends in Success, ErrorDownload or ErrorCopy.
        /// </summary>
        private LoadState loadState;


        /// <summary>
        /// Holds the bundles created by LoadAsset, keyed by base name such as "001". StartLoadAll
        /// swaps it for an empty dictionary.
        /// </summary>
        private Dictionary
            <string, AssetBundle> cachedAssetBundles =
            new Dictionary<string, AssetBundle>();


        /// アセットバンドル用暗号化サイン
        public const string CRYPTO_SIGN = "____cryptosign____";


        //==============================================

        /// <summary>更新</summary>
        private void Update()
        {
            // The state moves to Loading before the coroutine starts, which keeps later frames
            // from starting a second pass.
            if (loadState == LoadState.LoadRequest)
            {
                loadState = LoadState.Loading;
                StartCoroutine(LoadAssetBundles());
            }
        }


        /// <summary>ロード処理開始</summary>
        public void StartLoadAll()
        {
            cachedAssetBundles = new Dictionary<string, AssetBundle>();
            // This only flags the request; downloading begins in the next Update. Poll IsLoadDone
            // or LoadStatus instead of expecting progress right away.
            loadState = LoadState.LoadRequest;
        }


        /// <summary>ダウンロード済みか</summary>
        /// <returns>全てのファイルがダウンロード済みの場合に true</returns>
        public bool IsDownloaded()
        {
            // アセットファイルのチェック
            for (int i = 0; i < ASSET_BUNDLE_RESOURCES.GetLength(0); i++)
            {
                // Only the file's presence is checked. One missing file is enough to return false,
                // and an empty table would return true.
                if (File.Exists(
                        GetLocalAssetBundleFileName(
                            ASSET_BUNDLE_RESOURCES[i, 1])) == false)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>ロード完了か</summary>
        /// <returns>ロード完了なら true</returns>
        public bool IsLoadDone()
        {
            // Nothing counts as done, so this is already true before StartLoadAll is ever called.
            // To tell Success from the two error states, read LoadStatus.
            return loadState == LoadState.Nothing
                   || loadState == LoadState.Success
                   || loadState == LoadState.ErrorDownload
                   || loadState == LoadState.ErrorCopy;
        }


        /// <summary>
        /// アセットバンドル ロード状態管理 非同期読み込み用クラス
        /// </summary>

        public class AssetLoadState
        {
            /// <summary>
            /// Set to true on success and on every failure path. On failure, asset stays null, so
            /// check asset once isDone is true.
            /// </summary>
            public bool isDone;
            public Object asset;
        }


        /// <summary>
        /// アセットバンドル定義のアセットを非同期で読み込む
        /// </summary>
        /// <param name="filename">読み込んだアセットの相対パス</param>
        /// <returns></returns>
        public AssetLoadState LoadAssetAsync(string filename)
        {
            // The coroutine runs up to its first yield before this method returns. The caller
            // polls isDone on the returned handle each frame.
            AssetLoadState loadState = new AssetLoadState();
            StartCoroutine(LoadAsset(filename, loadState));

            return loadState;
        }


        private class AsyncWriteRequest
        {
            public int result;
        }


        /// <summary>
        /// Carries the bytes from the background read task back to the coroutine. If the read
        /// throws, datas stays null.
        /// </summary>
        private class AsyncReadRequest
        {
            public byte[] datas;
        }


        /// <summary>アセットバンドルのロードコルーチン</summary>
        /// <returns></returns>
        private IEnumerator LoadAssetBundles()
        {
            bool isError = false;
            // Set when at least one bundle was fetched in this pass; that decides whether the
            // download cache is cleared at the end.
            bool isDownload = false;

            // Bundles are handled one at a time, in table order. A failure stops the loop, and the
            // bundles after it stay undownloaded until the next pass.
            for(int i = 0; i < ASSET_BUNDLE_RESOURCES.GetLength(0); ++i)
            {
                string localFileName =
                    GetLocalAssetBundleFileName(
                        ASSET_BUNDLE_RESOURCES[i, 1]);

                // 既にファイルあり.
                if(System.IO.File.Exists(localFileName) == true)
                {
                    // An existing local file is never downloaded again; only RemoveLocalFile
                    // forces a fresh copy.
                    continue;
                }

                // The URL comes from the table row. For row {"bgm","001"} it is SERVER_PATH +
                // "001" + VERSION_STR.
                using( UnityWebRequest uwr =
                      UnityWebRequest.GetAssetBundle(
                        this.GetServerFilePath(
                            ASSET_BUNDLE_RESOURCES[i, 0],
                            ASSET_BUNDLE_RESOURCES[i, 1])))
                {
                        yield return uwr.SendWebRequest();

                        // A transport failure or an HTTP error status ends the whole pass with
                        // ErrorDownload.
                        if(uwr.isNetworkError || uwr.isHttpError)
                        {
                            Utility.DebugLog("## Load Failed AssetBundle : " + this.GetServerFilePath(ASSET_BUNDLE_RESOURCES[i, 0], ASSET_BUNDLE_RESOURCES[i, 1]));

                            this.loadState =
                                AssetBundleManager.LoadState.ErrorDownload;

                            Debug.Log(uwr.error);
                            uwr.Dispose();
                            break;
                        }

                    Utility.DebugLog("## Load AssetBundle : " + ASSET_BUNDLE_RESOURCES[i,0] + ASSET_BUNDLE_RESOURCES[i,1]);

                    // ダウンロードした事を記録.
                    isDownload = true;

                    // ダウンロードしたアセットバンドルを取得.
                    AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(uwr);

                    // 暗号化されたデータかチェック
                    if(bundle.Contains(CRYPTO_SIGN + bundle.name))
                    {
                        // A bundle counts as signed when it holds an asset named CRYPTO_SIGN
                        // followed by the bundle's own name. Only signed bundles get their payload
                        // written to the local file.
                        Utility.DebugLog("## Signed : " + bundle.name);

                        // ファイル書き出し
                        yield return StartCoroutine(
                        this.CopyAssetBundleFile(
                            bundle,
                            GetLocalAssetBundleFileName(
                                ASSET_BUNDLE_RESOURCES[i, 1])));

                    }
                    else
                    {
                        // Nothing is written for an unsigned bundle, yet the pass goes on and can
                        // still end in Success; IsDownloaded stays false for that file, and the
                        // bundle is unloaded, so the next pass fetches it again.
                        Utility.DebugLog("## Unsupported (Not signed) : "+ bundle.name);
                        bundle.Unload(true);
                    }

                    uwr.Dispose();
                }

                // CopyAssetBundleFile may have set ErrorDownload or ErrorCopy. Any state other
                // than Loading ends the pass here.
                if(loadState != LoadState.Loading)
                {
                    break;
                }
            }

            // もしサーバーからダウンロードしたら.
            if(isDownload == true)
            {
                // キャッシュクリア.
                Caching.ClearCache();
            }

            // 読み込みが完了したタイミングで loadState をリセット.
            if(loadState == LoadState.Loading)
            {
                // Only a pass with no error reaches Success. An error state set inside the loop
                // stays as it is.
                loadState = LoadState.Success;
            }
        }


        /// <summary>
        /// アセットバンドルの指定したアセットをファイルから非同期で読み込む
        /// </summary>
        /// <param name="resourceName">読み込んだアセットの相対パス</param>
        /// <param name="loadState">非同期用状態管理</param>
        /// <returns></returns>
        private IEnumerator LoadAsset(
                    string resourceName,
                    AssetLoadState loadState)
        {
            // assetBundlePath と assetName の取得
            string name = null;

            // resourceName is matched against dir + name, so "bgm001" resolves to name "001". If
            // nothing matches, name stays null.
            for (int i = 0; i < ASSET_BUNDLE_RESOURCES.GetLength(0); i++)
            {
                if (resourceName.Equals(
                    ASSET_BUNDLE_RESOURCES[i, 0]
                    + ASSET_BUNDLE_RESOURCES[i, 1]))
                {
                    name = ASSET_BUNDLE_RESOURCES[i, 1];
                    break;
                }
            }


            // Filled by the background task. The coroutine reads it only after the task has
            // finished.
            AsyncReadRequest readReq = new AsyncReadRequest();

            // ローカルに保存していたファイルを読み込む.
            string localFileName = this.GetLocalAssetBundleFileName(name);

            // CODE:ダウンロードしたファイルを復号する
            var config = Resources.Load<AESConfig>("AESConfig");
            // Salt and password are read here on the main thread, because Resources.Load is a
            // Unity API; the worker task gets only plain strings.
            string salt = config.Salt;
            string pass = config.Password;

            // ロード
            System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
            {
                // Reading and decrypting the file run on a thread-pool thread, so frames keep
                // updating while the work is done.
                ReadFile(localFileName, readReq, salt, pass);
            });
            // IsCompleted is also true for a faulted task, so this loop ends on either outcome.
            while (!task.IsCompleted && !task.IsFaulted)
            {
                yield return null;
            }

            // 失敗.
            if (task.IsFaulted == true)
            {
                // A failure deletes every listed local file, not only this one, so the next
                // StartLoadAll downloads the full set again.
                RemoveLocalFile();

                // isDone is set while asset is left null; that is how the caller learns of the
                // failure.
                loadState.isDone = true;
                yield break;
            }

            // アセットバンドルを生成.
            AssetBundleCreateRequest assetBundleReq
                            = AssetBundle.LoadFromMemoryAsync(readReq.datas);
            // The request is polled each frame instead of being yielded directly; the wait is the
            // same.
            while (assetBundleReq.isDone == false)
            {
                yield return null;
            }

            // 失敗.
            if (assetBundleReq.assetBundle == null)
            {
                // A null bundle, for example from bytes that do not form a valid bundle, takes the
                // same path as a read failure.
                RemoveLocalFile();

                loadState.isDone = true;
                yield break;
            }

            AssetBundle assetBundle = assetBundleReq.assetBundle;

            // Stored by base name, so loading the same name a second time overwrites the entry.
            cachedAssetBundles[name] = assetBundle;

            // アセットバンドルから指定した名前に一致するアセットを抜き出す
            string assetName = this.GetAssetName(name);
            // The asset inside the bundle is named dir + name, which GetAssetName produces; "001"
            // becomes "bgm001".
            AssetBundleRequest request = assetBundle.LoadAssetAsync(assetName);
            yield return request;

            // アセットを取得できなかった場合
            if (request.asset == null)
            {
                RemoveLocalFile();
                assetBundle.Unload(true);

                loadState.isDone = true;
                yield break;
            }
            loadState.asset = request.asset;
            loadState.isDone = true;

            // Unload(false) frees the bundle's own data but leaves the loaded asset alive, so the
            // asset handed to the caller stays usable.
            assetBundle.Unload(false);
        }


        /// <summary>アセットバンドルのファイルをコピー</summary>
        /// <param name="bundle">コピーした AssetBundle</param>
        /// <param name="filename">ファイル名</param>
        /// <returns></returns>
        private IEnumerator CopyAssetBundleFile(
                                    AssetBundle bundle,
                                    string filename)
        {
            // A signed bundle is expected to hold a TextAsset named like the bundle itself, and
            // that asset's raw bytes are what gets saved.
            AssetBundleRequest req =
                bundle.LoadAssetAsync(bundle.name);

            // Each failure below goes through CopyFailed, which sets ErrorDownload and unloads the
            // bundle together with its loaded assets.
            if(req == null)
            {
                this.CopyFailed(
                    bundle,
                    AssetBundleManager.LoadState.ErrorDownload);
                yield break;
            }

            while (req.isDone == false)
            {
                yield return null;
            }

            if(req.asset == null)
            {
                this.CopyFailed(
                    bundle,
                    AssetBundleManager.LoadState.ErrorDownload);
                yield break;
            }

            // An asset that is not a TextAsset fails this cast and is treated as a download error.
            TextAsset textAsset = req.asset as TextAsset;

            if(textAsset == null)
            {
                this.CopyFailed(
                    bundle,
                    AssetBundleManager.LoadState.ErrorDownload);
                yield break;
            }

            // The bytes are read here on the main thread, so the worker task deals only with a
            // plain byte array.
            byte[] datas = textAsset.bytes;

            // コピー
            System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
            {
                // The bytes are written as they are, without decryption; LoadAsset decrypts them
                // when it reads them back.
                this.WriteFile(filename, datas);
            });
            while (!task.IsCompleted && !task.IsFaulted)
            {
                yield return null;
            }

            // 結果.
            Debug.LogFormat("### Result : {0} {1}",
            task.IsCompleted, task.IsFaulted);

            // Unload(true) also destroys the loaded TextAsset. By this point the write task has
            // already finished.
            bundle.Unload(true);

            if(task.IsFaulted == true)
            {
                // A write failure sets ErrorCopy. LoadAssetBundles sees it once this coroutine
                // returns and stops the pass.
                loadState = LoadState.ErrorCopy;
            }

        }


        /// <summary>AssetBundle コピー失敗</summary>
        /// <param name="assetbundle">コピーを試みた AssetBundle</param>
        /// <param name="state">失敗時の状態</param>
        private void CopyFailed(
                        AssetBundle assetbundle,
                        LoadState state)
        {
            this.loadState = state;
            assetbundle.Unload(true);
        }


        /// <summary>
        /// FileMode.Create overwrites any existing file, so a new download replaces the old copy.
        /// </summary>
        private void WriteFile(
                        string filename,
                        byte[] datas)
        {
            using(FileStream fs = new FileStream(
                                    filename,
                                    FileMode.Create,
                                    FileAccess.Write))
            {
                using (BinaryWriter w = new BinaryWriter(fs))
                {
                    w.Write(datas, 0, datas.Length);
                }
            }
        }


        /// <summary>
        /// Reads the whole file into memory and passes it to AESCryption.Decryption. Because of the
        /// (int) cast, files must be under 2 GB.
        /// </summary>
        private void ReadFile(
                        string filename,
                        AsyncReadRequest req,
                        string salt, string pass)
        {
            using (FileStream fs = new FileStream(
                                        filename,
                                        FileMode.Open,
                                        FileAccess.Read))
            {
                using (BinaryReader r = new BinaryReader(fs))
                {
                    byte[] datas = r.ReadBytes((int)fs.Length);
                    req.datas = AESCryption.Decryption(
                                    datas, salt, pass);
                }
            }
        }


        private void WriteFile(
                        string filename,
                        byte[] datas,
                        string salt, string pass)
        {
            byte[] decryption = AESCryption.Decryption(datas, salt, pass);

            using (FileStream fs = new FileStream(
                                        filename,
                                        FileMode.Create,
                                        FileAccess.Write))
            {
                using (BinaryWriter w = new BinaryWriter(fs))
                {
                    w.Write(decryption, 0, decryption.Length);
                }
            }
        }


        /// <summary>
        /// Reads the whole file and returns its bytes unchanged, without decryption.
        /// </summary>
        private void ReadFile(
                        string filename,
                        AsyncReadRequest req)
        {
            using (FileStream fs = new FileStream(
                                        filename,
                                        FileMode.Open,
                                        FileAccess.Read))
            {
                using (BinaryReader r = new BinaryReader(fs))
                {
                    req.datas = r.ReadBytes((int)fs.Length);
                }
            }
        }


        /// <summary>サーバーのアセットバンドルのパスを取得</summary>
        /// <param name="dir">アセットバンドルのディレクトリ</param>
        /// <param name="filename">アセットバンドルの相対パス</param>
        /// <returns>アセットバンドルのサーバーパス</returns>
        private string GetServerFilePath(
            string dir, string filename)
        {
            // Only filename and the version suffix are appended. For "bgm","001" the result is
            // SERVER_PATH + "001" + VERSION_STR.
            return AssetBundleManager.SERVER_PATH +
                      filename +
                      AssetBundleManager.VERSION_STR;
        }

        //==============================================

        public LoadState LoadStatus
        {
            get { return this.loadState; }
        }

        /// <summary>アセットバンドルのファイル名か</summary>
        /// <param name="dir">アセットバンドルのディレクトリ</param>
        /// <param name="filename">アセットバンドルのファイル名</param>
        /// <returns>アセットバンドルのファイル名なら true</returns>
        public bool IsAssetBundleResource(string dir, string filename)
        {
            // filename must already be in joined form, such as "bgm019"; dir is not used in the
            // match.
            for (int i = 0; i < ASSET_BUNDLE_RESOURCES.GetLength(0); i++)
            {
                if (filename.Equals(ASSET_BUNDLE_RESOURCES[i, 0]
                                  + ASSET_BUNDLE_RESOURCES[i, 1]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a base name to its asset name inside the bundle: "005" becomes "bgm005". A name not
        /// in the table comes back unchanged.
        /// </summary>
        public string GetAssetName(string name)
        {
            for (int i = 0; i < ASSET_BUNDLE_RESOURCES.GetLength(0); i++)
            {
                if (name.Equals(ASSET_BUNDLE_RESOURCES[i, 1]))
                {
                    return ASSET_BUNDLE_RESOURCES[i, 0] + name;
                }
            }

            return name;
        }


        /// <summary>ローカルの AssetBundle ファイル名を取得</summary>
        /// <param name="baseName">アセットバンドルの基幹名</param>
        /// <returns>ローカルの AssetBundle ファイル名</returns>
        private string GetLocalAssetBundleFileName(string baseName)
        {
            // Files sit directly in persistentDataPath under the base name only, for example
            // ".../001", so base names must be unique across directories.
            return Application.persistentDataPath + "/" + baseName;
        }


        /// <summary>ローカルのファイルを消す.</summary>
        private void RemoveLocalFile()
        {
            // Deletion errors are swallowed. File.Delete does nothing for a missing file, so a
            // partly downloaded set is cleared without complaint.
            try
            {
                for (int i = 0; i < ASSET_BUNDLE_RESOURCES.GetLength(0); i++)
                {
                    File.Delete(
                        this.GetLocalAssetBundleFileName(
                            ASSET_BUNDLE_RESOURCES[i, 1]));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>アセットバンドル ロード状態</summary>
        public enum LoadState
        {
            Nothing = 0,        // なにもしてない
            LoadRequest,        // ロード要求
            Loading,            // 読込み中
            Success,            // 読込み成功
            ErrorDownload,      // ダウンロード失敗
            ErrorCopy,          // コピー失敗
        };
    }
}
