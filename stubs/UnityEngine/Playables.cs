// Stand-in for UnityEngine.Playables and UnityEngine.Timeline: a PlayableDirector plays its playableAsset, a
// TimelineAsset of control clips, as Unity's Timeline does, over the frames (HostPlayer calls Advance after the
// coroutines): its time runs with the game time at its speed; a clip calls OnControlTimeStart on the ITimeControl
// scripts of its source GameObject when the time reaches its start, SetTime (the clip's local time) each frame
// while it runs, and OnControlTimeStop when the time passes its end (or is set outside it) or the director stops.
// At the asset's duration the wrap mode (extrapolationMode) stops the director (None), holds it (Hold) or starts
// over (Loop). playOnAwake (false unless the host sets it) plays it whenever it is enabled. Also
// UnityEngine.Rendering.SortingGroup, which keeps its order.
//
// How the host builds a Timeline (Unity's asset has tracks of clips whose ControlPlayableAsset names its
// sourceGameObject by an exposed reference that each director resolves):
//     var timeline = Inspector.Asset<TimelineAsset>("Attack");
//     timeline.clips.Add(new TimelineClip { start = 0, duration = 0.5, displayName = "Hit" });    // the control clips
//     director.playableAsset = timeline;
//     director.SetReferenceValue("Hit", hitObject);    // the clip's displayName is its exposed name
// The bindings are the director's, so a copied director (Instantiate) drives the copies of its objects. A Timeline
// with no clips lasts its fixedDuration.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine
{
    /// <summary>The name of an exposed reference that a director resolves (SetReferenceValue).</summary>
    public struct PropertyName
    {
        internal string name;
        public PropertyName(string name) { this.name = name; }
        public static implicit operator PropertyName(string name) { return new PropertyName(name); }
    }
}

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

    public class PlayableDirector : Behaviour, IFramePlayed
    {
        [Serializable]
        private class Binding
        {
            public string name;
            public Object value;
        }

        [SerializeField] private PlayableAsset asset;
        [SerializeField] private bool playOnAwakeValue;
        [SerializeField] private DirectorWrapMode wrapMode = DirectorWrapMode.None;
        [SerializeField] private List<Binding> references = new List<Binding>();
        private readonly List<TimelineClip> running = new List<TimelineClip>();
        private int plays;    // counts Play and Stop, so a clip that stops the director ends the frame's turn
        public double speed = 1;
        public PlayState state { get; private set; } = PlayState.Paused;
        public double duration { get { return asset == null ? 0 : asset.duration; } }
        public PlayableAsset playableAsset { get { return asset; } set { asset = value; } }
        public DirectorWrapMode extrapolationMode { get { return wrapMode; } set { wrapMode = value; } }
        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
        public double initialTime { get; set; }
        public double time { get; set; }
        public PlayableGraph playableGraph { get { return new PlayableGraph { director = this }; } }
        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;
        public event Action<PlayableDirector> paused;

        public void Play() { plays++; state = PlayState.Playing; played?.Invoke(this); }
        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Pause() { state = PlayState.Paused; paused?.Invoke(this); }
        public void Resume() { state = PlayState.Playing; }
        public void Stop()
        {
            plays++;
            state = PlayState.Paused;
            time = initialTime;
            foreach (TimelineClip clip in running.ToArray()) StopClip(clip);
            stopped?.Invoke(this);
        }
        public void Evaluate() { }
        public void RebuildGraph() { }
        public void SetGenericBinding(Object key, Object value) { }
        public void SetReferenceValue(PropertyName id, Object value)
        {
            references.RemoveAll(r => r.name == id.name);
            references.Add(new Binding { name = id.name, value = value });
        }
        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            Binding binding = references.Find(r => r.name == id.name);
            idValid = binding != null;
            return binding?.value;
        }

        void IFramePlayed.Enable()
        {
            if (!playOnAwake) return;
            time = initialTime;
            Play();
        }

        void IFramePlayed.Advance()
        {
            if (state != PlayState.Playing) return;
            int play = plays;
            double from = time, to = from + Time.deltaTime * speed, end = duration;
            time = Math.Min(to, end);
            if (!Evaluate(from, time, play)) return;
            if (to < end) return;
            if (wrapMode == DirectorWrapMode.None) Stop();
            else if (wrapMode == DirectorWrapMode.Loop && end > 0)
            {
                foreach (TimelineClip clip in running.ToArray()) if (play == plays) StopClip(clip);
                time = (to - end) % end;
                if (play == plays) Evaluate(0, time, play);
            }
        }

        // Starts, sets and stops the clips that the time from..to meets; false once a script stopped or replayed the director.
        private bool Evaluate(double from, double to, int play)
        {
            var timeline = asset as TimelineAsset;
            if (timeline == null) return true;
            foreach (TimelineClip clip in timeline.clips.OrderBy(c => c.start).ToArray())
            {
                bool meets = clip.start <= to && clip.end > from || clip.start >= from && clip.start <= to;
                if (meets && !running.Contains(clip))
                {
                    running.Add(clip);
                    foreach (ITimeControl script in Scripts(clip)) script.OnControlTimeStart();
                    if (play != plays) return false;
                }
                if (meets)
                {
                    foreach (ITimeControl script in Scripts(clip)) script.SetTime(Math.Min(to, clip.end) - clip.start);
                    if (play != plays) return false;
                }
                if (meets ? to >= clip.end : running.Contains(clip))    // passed its end, or the time was set outside it
                {
                    StopClip(clip);
                    if (play != plays) return false;
                }
            }
            return true;
        }

        private void StopClip(TimelineClip clip)
        {
            if (!running.Remove(clip)) return;
            foreach (ITimeControl script in Scripts(clip)) script.OnControlTimeStop();
        }

        private ITimeControl[] Scripts(TimelineClip clip)
        {
            bool valid;
            var source = GetReferenceValue(clip.displayName, out valid) as GameObject;
            return source == null ? new ITimeControl[0] : source.GetComponents<ITimeControl>();
        }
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

    /// <summary>A control clip: from start for duration it drives the ITimeControl scripts of the object bound to displayName.</summary>
    public class TimelineClip
    {
        public double start { get; set; }
        public double duration { get; set; }
        public double end { get { return start + duration; } }
        public string displayName { get; set; }
    }

    public class TimelineAsset : Playables.PlayableAsset
    {
        public enum DurationMode { BasedOnClips, FixedLength }
        public readonly List<TimelineClip> clips = new List<TimelineClip>();    // the host's: Unity's tracks, as their control clips
        public DurationMode durationMode { get; set; }
        public double fixedDuration { get; set; }
        public override double duration
        {
            get { return durationMode == DurationMode.FixedLength || clips.Count == 0 ? fixedDuration : clips.Max(c => c.end); }
        }
    }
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
