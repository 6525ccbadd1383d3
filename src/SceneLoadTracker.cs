/*
 * Times scene loads and tracks load progress for each scene. A load is meant to call StartLoad,
 * then BeforeActivation and AfterActivation around scene activation, then StopLoad, which writes a
 * one-line log and records the elapsed milliseconds under the scene name. WaitLoad is a coroutine
 * that drives an AsyncOperation and provides the callback points for those steps. Progress values
 * are kept in a separate dictionary keyed by scene name, and UpdateProgress always writes to the
 * scene given to the latest StartLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Text;

namespace LORBEVIA
{
    public class SceneLoadTracker
    {
        private int beforeActivationFrame = 0;
        private string currentSceneName = string.Empty;
        private System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        private System.Diagnostics.Stopwatch stopwatchActivation = new System.Diagnostics.Stopwatch();

        private StringBuilder stringBuilder = new StringBuilder();
        private StringBuilder stringBuilderActivation = new StringBuilder();

        private Dictionary<string, long> loadTimes = new Dictionary<string, long>();
        private Dictionary<string, float> progresses = new Dictionary<string, float>();

        /// <summary>
        /// 読み込みの進捗を通知し、有効化の直前と直後にコールバックして読み込み完了まで待つ
        /// </summary>
        public static System.Collections.IEnumerator WaitLoad(AsyncOperation op, System.Action beforeActivation, System.Action afterActivation, System.Action<float> onProgress)
        {
            // Holding activation back makes Unity stop reporting progress at 0.9, so the loop ends
            // there and beforeActivation runs before the scene goes live.
            op.allowSceneActivation = false;
            while (op.progress < 0.9f)
            {
                onProgress(op.progress);
                yield return null;
            }
            onProgress(op.progress);
            beforeActivation();
            op.allowSceneActivation = true;
            // Yielding the operation resumes the coroutine once activation completes, when
            // progress reaches 1.
            yield return op;
            afterActivation();
            onProgress(op.progress);
        }

        public void StartLoad(string sceneName)
        {
            currentSceneName = sceneName;
            // Clearing both builders means GetLog only ever shows the most recent load.
            stringBuilder.Length = 0;
            stringBuilderActivation.Length = 0;
            stopwatch.Reset();
            stopwatch.Start();
        }

        public void BeforeActivation()
        {
            beforeActivationFrame = Time.frameCount;
            stopwatchActivation.Reset();
            stopwatchActivation.Start();
        }

        public void AfterActivation()
        {
            stopwatchActivation.Stop();
            int currentFrame = Time.frameCount;
            // Counts the frames between the two calls, e.g. frameCount 120 before and 123 after
            // gives 3.
            int frame = currentFrame - beforeActivationFrame;
            stringBuilderActivation.AppendFormat("(BeforeActivation: {0} ms, {1} frame)", stopwatchActivation.ElapsedMilliseconds, frame);
        }

        public void StopLoad()
        {
            stopwatch.Stop();
            // The activation text is empty if AfterActivation was not called during this load.
            stringBuilder.AppendFormat("LoadScene: '{0}', {1} ms {2}", currentSceneName, stopwatch.ElapsedMilliseconds, stringBuilderActivation.ToString());

            UpdateLoadTime(currentSceneName, stopwatch.ElapsedMilliseconds);
        }

        public string GetLog()
        {
            return stringBuilder.ToString();
        }

        public void UpdateLoadTime(string sceneName, long time)
        {
            if(!loadTimes.ContainsKey(sceneName)) {
                loadTimes.Add(sceneName, 0);
            }

            loadTimes[sceneName] = time;
        }

        public long GetLoadTime(string sceneName)
        {
            if(loadTimes.ContainsKey(sceneName)) {
                return loadTimes[sceneName];
            }

            // -1 marks a scene with no recorded time, since a stopwatch reading is never negative.
            return -1;
        }

        public void ClearLoadTimes()
        {
            loadTimes.Clear();
        }

        public void InitProgress(string sceneName)
        {
            if(!progresses.ContainsKey(sceneName)) {
                progresses.Add(sceneName, 0f);
            }
        }

        public void UpdateProgress(float progress)
        {
            if(!progresses.ContainsKey(currentSceneName)) {
                progresses.Add(currentSceneName, 0f);
            }

            progresses[currentSceneName] = progress;
        }

        public float GetProgress(string sceneName)
        {
            if(progresses.ContainsKey(sceneName)) {
                return progresses[sceneName];
            }

            return 0f;
        }

        public float GetTotalProgress()
        {
            if(progresses.Count <= 0) {
                return 0f;
            }

            float total = 0f;

            foreach(float progress in progresses.Values) {
                total += progress;
            }

            // Plain average over every tracked scene, e.g. 1.0, 0.5 and 0 give 0.5; scenes added
            // by InitProgress count as 0 until they are updated.
            return total / progresses.Count;
        }

        public void ClearProgresses()
        {
            progresses.Clear();
        }
    }
}
