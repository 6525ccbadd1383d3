/*
 * Entry point that makes sure the Google Play expansion file is present before the game starts.
 * Start asks CheckAndStartDownload for a state. If the file is already present, the GameStart
 * scene loads at once; if it is downloading, a coroutine takes over. On an error the game stays in
 * this scene, since Finish loads a scene only on success.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// エントリーポイントとしての Obbダウンロード保障クラス
/// OBBダウンロード確認のみを担当する
/// </summary>
public class ObbDownloader : MonoBehaviour
{

    // ゲームスタートのシーン名
    private const string START_SCENE = "GameStart";

    private enum State
    {
        AlreadyDownloaded,
        Downloading,
        Error,
    }

    void Start()
    {
        var state = CheckAndStartDownload();
        switch (state)
        {
            case State.AlreadyDownloaded:
                Finish(true);
                break;
            case State.Downloading:
                break;
            case State.Error:
                Finish(false);
                break;
            default:
                Finish(false);
                break;
        }
    }

    private void Finish(bool isSuccess)
    {
        if (isSuccess)
        {
            SceneManager.LoadScene(START_SCENE);
        }
    }

    /// <summary>
    /// すでにOBB存在している場合は「すでにダウンロード済み」、
    /// 無い場合は 外部ストレージの確認をして「ダウンロード開始」か「エラー」
    /// </summary>
    /// <returns>ステータス</returns>
    private State CheckAndStartDownload()
    {
        string exPath = GooglePlayDownloader.GetExpansionFilePath();

        // 外部ストレージが見当たらないので不可
        if (string.IsNullOrEmpty(exPath))
        {
            Debug.LogError("External storage is not available!");
            return State.Error;
        }

        string mainPath = GooglePlayDownloader.GetMainOBBPath(exPath);

        //ダウンロード済みか調べる
        if (string.IsNullOrEmpty(mainPath))
        {
            StartCoroutine(CheckDownloadCoroutine(exPath));
            return State.Downloading;
        }
        else
        {
            //すでにダウンロード済み
            return State.AlreadyDownloaded;
        }
    }

    private IEnumerator CheckDownloadCoroutine(string exPath)
    {
        GooglePlayDownloader.FetchOBB();

        //ダウンロードが終わるまで待つ
        string mainPath = null;
        // Polls every half second until the main path is no longer null; there is no time limit.
        do
        {
            mainPath = GooglePlayDownloader.GetMainOBBPath(exPath);
            yield return new WaitForSeconds(0.5f);
        } while (mainPath == null);

        //キャッシュから読み込む
        WWW www = WWW.LoadFromCacheOrDownload("file://" + mainPath, 0);//バージョンは常に「0」指定
        yield return www;

        //読み込みが正常でエラーが無いか
        Finish(string.IsNullOrEmpty(www.error));
    }

}
