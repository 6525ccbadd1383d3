// Stand-ins for three plug-ins. AdfurikunMovieRewardUtility (a rewarded-ad service): prepared once initialized;
// playing reports start, finish and close with the app id over the next frames. GooglePlayDownloader (a
// device's expansion files): paths from the settings OBB_EXPANSION_PATH and OBB_MAIN_PATH; FetchOBB only
// records the request. TypefaceAnimator (a text animation): raises onComplete after its delay and duration.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
    public static AdfurikunMovieRewardUtility instance { get; private set; }
    public Action<string, string> onStartPlaying;
    public Action<string, string> onFinishPlaying;
    public Action<string, string> onFailedPlaying;
    public Action<string, string> onCloseAd;
    private string preparedId;
    private int playFrame = -1;
    private string playingId;
    private const string AdNetworkKey = "stand-in";

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    public void initializeMovieReward(string appId) { preparedId = appId; }
    public bool isPreparedMovieReward(string appId) { return preparedId != null && preparedId == appId && playingId == null; }
    public void playMovieReward(string appId)
    {
        if (!isPreparedMovieReward(appId)) { onFailedPlaying?.Invoke(appId, AdNetworkKey); return; }
        playingId = appId;
        playFrame = 0;
    }
    public void disposeResource() { preparedId = null; }

    void Update()
    {
        if (playingId == null) return;
        playFrame++;
        string id = playingId;
        if (playFrame == 1) onStartPlaying?.Invoke(id, AdNetworkKey);
        else if (playFrame == 2) onFinishPlaying?.Invoke(id, AdNetworkKey);
        else if (playFrame == 3) { playingId = null; onCloseAd?.Invoke(id, AdNetworkKey); }
    }
}

public static class GooglePlayDownloader
{
    /// <summary>How many times FetchOBB was asked.</summary>
    public static int FetchRequests;
    public static string GetExpansionFilePath() { return Environment.GetEnvironmentVariable("OBB_EXPANSION_PATH"); }
    public static string GetMainOBBPath(string expansionFilePath)
    {
        string main = Environment.GetEnvironmentVariable("OBB_MAIN_PATH");
        if (string.IsNullOrEmpty(expansionFilePath) || string.IsNullOrEmpty(main)) return null;
        string path = Path.Combine(expansionFilePath, main);
        return File.Exists(path) ? path : null;
    }
    public static void FetchOBB() { FetchRequests++; }
}

public class TypefaceAnimator : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public bool playOnAwake = true;
    public UnityEvent onComplete = new UnityEvent();
    private float elapsed;
    private bool playing;

    void OnEnable() { if (playOnAwake) Play(); }
    public void Play() { elapsed = 0; playing = true; }
    public void Stop() { playing = false; }
    void Update()
    {
        if (!playing) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay + duration) return;
        playing = false;
        onComplete.Invoke();
    }
}
