/*
 * Wraps the Adfurikun rewarded video. Update waits until the SDK's AdfurikunMovieRewardUtility
 * instance exists, then wires its start, finish, failure and close events and initializes it,
 * once. Play stores one start, finish and close callback for that showing, starts a fresh log and
 * plays the ad. Each SDK event logs a line and fires the matching stored callback at most once.
 * All zones map to the same ad id.
 */
using System.Text;

namespace LORBEVIA
{
    public class MovieReward : SingletonMonoBehaviour<MovieReward>
    {

        public enum Zone
        {
            Battle,
            Gacha,
        }

        public delegate void OnAdStartCallback();
        public delegate void OnAdFinishCallback(string adId);
        public delegate void OnAdCloseCallback();

        OnAdStartCallback onStart;
        OnAdFinishCallback onFinish;
        OnAdCloseCallback onClose;

        public const string adId = "YOUR_ADFURIKUN_APP_ID";

        AdfurikunMovieRewardUtility rewardInstance;
        StringBuilder logBuilder;

        void Update()
        {
            // rewardInstance is set only here, so Play works only after an Update has found the
            // SDK instance.
            if (rewardInstance == null)
            {
                rewardInstance = AdfurikunMovieRewardUtility.instance;
                if (rewardInstance != null)
                {
                    rewardInstance.onStartPlaying = OnStartPlaying;
                    rewardInstance.onFinishPlaying = OnFinishPlaying;
                    rewardInstance.onFailedPlaying = OnFailedPlaying;
                    rewardInstance.onCloseAd = OnCloseAd;
                    rewardInstance.initializeMovieReward(GetAdId(Zone.Gacha));
                }
            }
        }
        public void Finish()
        {
            AdfurikunMovieRewardUtility.instance.disposeResource();
        }

        string GetAdId(Zone zone)
        {
            return adId;
        }

        void OnStartPlaying(string appId, string adnetworkKey)
        {
            AddLog("#OnStartPlaying " + appId);
            InvokeStartCallback();
        }

        void OnFinishPlaying(string appId, string adnetworkKey)
        {
            AddLog("#OnFinishPlaying " + appId);
            InvokeFinishCallback(appId);
        }

        void OnFailedPlaying(string appId, string adnetworkKey)
        {
            AddLog("#OnFailedPlaying " + appId);
            // A failure reports finish with an empty id and then close, so callers get both calls
            // even without playback.
            InvokeFinishCallback(string.Empty);
            InvokeCloseCallback();
        }

        void OnCloseAd(string appId, string adnetworkKey)
        {
            AddLog("#OnCloseAd " + appId);
            InvokeCloseCallback();
        }

        void InvokeStartCallback()
        {
            if (onStart != null)
            {
                onStart();
                // Cleared after use, so a repeated SDK event cannot fire the same callback twice.
                onStart = null;
            }
        }

        void InvokeFinishCallback(string adId)
        {
            if (onFinish != null)
            {
                onFinish(adId);
                onFinish = null;
            }
        }

        void InvokeCloseCallback()
        {
            if (onClose != null)
            {
                onClose();
                onClose = null;
            }
        }

        void AddLog(string log)
        {
            // logBuilder stays null until the first Play, so events before that are not logged.
            if (logBuilder != null)
            {
                logBuilder.Append(log + "\n");
            }
        }

        public bool IsReady(Zone zone)
        {
            return AdfurikunMovieRewardUtility.instance.isPreparedMovieReward(GetAdId(zone));
        }

        public void Play(Zone zone, OnAdStartCallback startCallback, OnAdFinishCallback finishCallback, OnAdCloseCallback closeCallback)
        {
            //コールバックをキャッシュ
            onStart = startCallback;
            onFinish = finishCallback;
            onClose = closeCallback;

            // Each Play starts a new log, so GetLog returns only the lines since the latest Play.
            logBuilder = new StringBuilder(256);

            rewardInstance.playMovieReward(GetAdId(zone));
        }

        public string GetLog()
        {
            if (logBuilder != null)
            {
                return logBuilder.ToString();
            }
            return string.Empty;
        }
    }
}
