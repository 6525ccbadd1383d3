/*
 * Small helpers shared by the game's scripts: logging that reaches UnityEngine.Debug in debug builds
 * only (DebugLogAssertion logs and never throws, so every caller goes on), the current Unix time and
 * its conversion back, the platform code sent to the server as "os", a null-or-empty check for lists,
 * a depth-first search for a named descendant, and a lookup of a loaded component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public static class Utility
    {
        public static void DebugLog(object message)
        {
            if (Debug.isDebugBuild) { Debug.Log(message); }
        }

        public static void DebugLogWarning(object message)
        {
            if (Debug.isDebugBuild) { Debug.LogWarning(message); }
        }

        public static void DebugLogError(object message)
        {
            if (Debug.isDebugBuild) { Debug.LogError(message); }
        }

        public static void DebugLogAssertion(object message)
        {
            if (Debug.isDebugBuild) { Debug.LogAssertion(message); }
        }

        public static void DebugLogFormat(string format, params object[] args)
        {
            if (Debug.isDebugBuild) { Debug.LogFormat(format, args); }
        }

        /// <summary>現在のUNIX時間(UTC、秒)</summary>
        public static long GetNowUnixTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>UNIX時間(秒)をDateTimeに変換</summary>
        public static DateTime UnixTimeTOSystemTime(int unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
        }

        /// <summary>サーバーへ送るOSの種別</summary>
        public static string GetOSString()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.OSXPlayer:
                    return "ios";
                default:
                    return "and";
            }
        }

        public static bool IsNullOrEmpty<T>(List<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>子孫から名前の一致する最初のTransformを深さ優先で探す</summary>
        public static Transform FindDeepChild(Transform root, string name, bool includeSelf)
        {
            if (includeSelf && root.name == name)
            {
                return root;
            }
            foreach (Transform child in root)
            {
                if (child.name == name)
                {
                    return child;
                }
                Transform found = FindDeepChild(child, name, false);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>読み込まれているTのインスタンス、無ければnull</summary>
        public static T FindComponent<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
