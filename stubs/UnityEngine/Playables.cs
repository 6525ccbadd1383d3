// Stand-in for UnityEngine.Playables and UnityEngine.Timeline: a PlayableDirector keeps its play state and its
// time, which runs with the game time from Play until its duration (which the host sets); it plays no clips,
// so no ITimeControl clip calls a script: a test plays that part and calls the same method. Also
// UnityEngine.Rendering.SortingGroup, which keeps its order.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }

    public class PlayableAsset : ScriptableObject { public virtual double duration { get { return 0; } } }

    public struct Playable
    {
        internal PlayableDirector director;
        public static Playable Null { get { return new Playable(); } }
        public bool IsValid() { return director != null; }
        public void SetSpeed(double speed) { if (director != null) director.speed = speed; }
        public double GetSpeed() { return director == null ? 0 : director.speed; }
        public double GetTime() { return director == null ? 0 : director.time; }
        public double GetDuration() { return director == null ? 0 : director.duration; }
    }

    public struct PlayableGraph
    {
        internal PlayableDirector director;
        public bool IsValid() { return director != null && director.state == PlayState.Playing; }
        public bool IsDone() { return director == null || director.time >= director.duration; }
        public bool IsPlaying() { return IsValid() && !IsDone(); }
        public Playable GetRootPlayable(int index) { return new Playable { director = director }; }
        public int GetRootPlayableCount() { return 1; }
        public void Evaluate() { }
    }

    public class PlayableDirector : Behaviour
    {
        private double storedTime;
        private float playStart;
        public double speed = 1;
        public PlayState state { get; private set; } = PlayState.Paused;
        public double duration { get; set; }
        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public bool playOnAwake { get; set; }
        public double initialTime { get; set; }
        public PlayableGraph playableGraph { get { return new PlayableGraph { director = this }; } }
        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;
        public event Action<PlayableDirector> paused;

        public double time
        {
            get
            {
                if (state != PlayState.Playing) return storedTime;
                double t = storedTime + (Time.time - playStart) * speed;
                return Math.Min(t, duration);
            }
            set { storedTime = value; playStart = Time.time; }
        }

        public void Play() { storedTime = state == PlayState.Playing ? time : storedTime; playStart = Time.time; state = PlayState.Playing; played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Pause() { storedTime = time; state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { playStart = Time.time; state = PlayState.Playing; }
        public void Stop() { storedTime = 0; state = PlayState.Paused; stopped?.Invoke(this); }
        public void Evaluate() { }
        public void RebuildGraph() { }
        public void SetGenericBinding(Object key, Object value) { }
    }
}

namespace UnityEngine.Timeline
{
    /// <summary>Implemented by scripts that a Timeline control clip drives.</summary>
    public interface ITimeControl
    {
        void SetTime(double time);
        void OnControlTimeStart();
        void OnControlTimeStop();
    }
    public class TimelineAsset : Playables.PlayableAsset { }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
    }
}
